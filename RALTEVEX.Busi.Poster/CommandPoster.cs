/*
 * Delivers a command to listeners through the CommandCallback event, through a Messenger broadcast
 * tokened by the command type's name, or through both. If the factory says the type uses a
 * strategy, a window type of 0 raises only the event and any other value only broadcasts.
 * Otherwise the event is raised first, then the broadcast is sent. Callers reach it through one
 * shared instance that is created on first read and can be replaced.
 */
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using RALTEVEX.IocFactory;
using GalaSoft.MvvmLight.Messaging;
using System;

namespace RALTEVEX.Busi.Poster
{
    public  class CommandPoster
    {
        static object SyncRoot = new object();
        static CommandPoster instance;
        public static CommandPoster Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    // Creation happens under the lock, so this getter only ever makes one
                    // instance.
                    if (instance == null)
                        System.Threading.Interlocked.CompareExchange(ref instance, new CommandPoster(), null);
                }
                return instance;
            }
            set
            {
                lock (SyncRoot)
                {
                    instance = value;
                }
            }
        }
        public event EventHandler<ServerEventArgs> CommandCallback;

        public void PostCommand(CbCommandType type, object data = null)
        {

            if (ConsultWndFactory.Instance.IsUseStrategy(type.ToString()))
            {
                // A null DoctorDmn instance passes a null doctor type on to the factory.
                var doctorType = DoctorDmn.Instance?.doctorType;
                if (ConsultWndFactory.Instance.GetWndType(BusinessDmn.Instance.busiType.ToString(), BusinessDmn.Instance.secBusinessType.ToString(),doctorType) == 0)
                {
                    CommandCallImp(type, data);
                }
                else
                {
                    Messenger.Default.Send(data, type.ToString());
                }
            }
            else
            {
                CommandCallImp(type, data);
                Messenger.Default.Send(data, type.ToString());
            }
        }
        void CommandCallImp(CbCommandType type, object data = null)
        {
            if (this.CommandCallback != null)
            {
                ServerEventArgs e = new ServerEventArgs();
                e.type = type;
                e.data = data;
                this.CommandCallback(this, e);
            }
        }
    }
}
