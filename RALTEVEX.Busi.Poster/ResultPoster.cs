/*
 * Packs an operation result, its error, data, sender and verify value into one ResultEventArgs,
 * then delivers that same object through the ResultCallback event, a Messenger broadcast tokened
 * by the type name, or both. The choice follows command posting: for strategy types, window type 0
 * raises only the event and other values only broadcast, and otherwise both run, event first. One
 * shared instance is created lazily and can be replaced.
 */
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.IocFactory;
using GalaSoft.MvvmLight.Messaging;
using System;
namespace RALTEVEX.Busi.Poster
{
    public  class ResultPoster
    {
        static object SyncRoot = new object();
        static ResultPoster instance;
        public static ResultPoster Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (instance == null)
                        System.Threading.Interlocked.CompareExchange(ref instance, new ResultPoster(), null);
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
        public event EventHandler<ResultEventArgs> ResultCallback;
        public void PostResult(OpCommandType type, bool result, Exception error, object data, object sender, object verify)
        {
            var args = new ResultEventArgs();
            args.type = type;
            args.result = result;
            args.error = error;
            args.data = data;
            args.sender = sender;
            // The verify argument is carried in the userdata field.
            args.userdata = verify;
            if (ConsultWndFactory.Instance.IsUseStrategy(type.ToString()))
            {
                var doctorType = DoctorDmn.Instance?.doctorType;
                if (ConsultWndFactory.Instance.GetWndType(BusinessDmn.Instance.busiType.ToString(), BusinessDmn.Instance.secBusinessType.ToString(), doctorType) == 0)
                {
                    this.ResultCallback?.Invoke(this, args);
                }
                else
                {
                    // Only recipients registered with this token string receive the args.
                    Messenger.Default.Send(args, type.ToString());
                }
              
            }
            else
            {
                this.ResultCallback?.Invoke(this, args);
                Messenger.Default.Send(args, type.ToString());
            }
        }
    }
}
