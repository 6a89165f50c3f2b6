/*
 * Keeps a two-byte app status in a named shared-memory block, so one side can publish state and
 * another can watch it. The app side calls SetAppRuning, SetAppWorking, SetAppFree and
 * SetAppClosed, and each writes the whole local buffer. The monitor side re-reads the block before
 * answering AppIsRuning or AppIsWorking. A static lock serializes these calls inside one process.
 */
namespace RALTEVEX.Utility
{
    public class ProcessImp : IProcessApp, IProcessMonitor
    {
        /// <summary>
        /// Static, so all instances in this process share it. As a .NET monitor, it does not lock
        /// across processes.
        /// </summary>
        private static object lockObj = new object();

        /// <summary>
        /// 映射内存
        /// </summary>
        private readonly ShareMemery _shareMemery;
        /// <summary>
        /// Every instance opens this same name, so all of them see one block.
        /// </summary>
        private readonly string MemeryName = @"Global\FtWorkStationMappingObject";

        /// <summary>
        /// 共享内容
        /// 共2byte
        /// buf[0]为启动标志  0：未启动  1：启动
        /// buf[1]为运行状态  0：类库未运行  1：类库正在运行

        /// </summary>
        private byte[] _shareData = new byte[2];
        public ProcessImp()
        {
            _shareMemery = new ShareMemery();
            // The mapping size equals the buffer length, two bytes.
            _shareMemery.Init(MemeryName, _shareData.Length);
        }
        private void ReadData()
        {
            _shareMemery.Read(ref _shareData, 0, _shareData.Length);
        }

        private void WriteData()
        {
            _shareMemery.Write(_shareData, 0, _shareData.Length);
        }

        public void SetAppRuning()
        {
            lock (lockObj)
            {
                // Only byte 0 changes here. Byte 1 is written from this instance's last local
                // value and is not re-read from shared memory first.
                _shareData[0] = 1;
                WriteData();
            }
        }

        public void SetAppWorking()
        {
            lock (lockObj)
            {
                _shareData[0] = 1;
                _shareData[1] = 1;
                WriteData();
            }
        }

        public void SetAppFree()
        {
            lock (lockObj)
            {
                _shareData[0] = 1;
                _shareData[1] = 0;
                WriteData();
            }
        }

        /// <summary>
        /// 取应用程序是否运行
        /// <returns>0:app正在运行；1:app没有运行</returns>
        /// </summary>
        public int AppIsRuning()
        {
            lock (lockObj)
            {
                ReadData();

                // The result is inverted: 0 means running and 1 means not running.
                if (_shareData[0] == 1)
                    return 0;
                else
                    return 1;
            }
        }


        /// <summary>
        /// 取应用程序是否Working
        /// </summary>
        /// <returns>-2 表示app根本没有启动
        ///           1  表示app工作了
        ///          0   表示app没有工作
        ///          </returns>
        public int AppIsWorking()
        {
            lock (lockObj)
            {
                ReadData();

                // Byte 0 is checked first, so when the app is not started a leftover byte 1 is
                // ignored and -2 is returned.
                if (_shareData[0] == 1)
                {
                    if (_shareData[1] == 1)
                        return 1;
                    else
                        return 0;
                }
                else
                    return -2;
            }
        }

        public void SetAppClosed()
        {
            lock (lockObj)
            {
                // Zeroing both bytes makes AppIsRuning return 1 and AppIsWorking return -2.
                _shareData[0] = 0;
                _shareData[1] = 0;
                WriteData();
            }
        }
    }

    public interface IProcessApp
    {
        void SetAppRuning();
        void SetAppWorking();
        void SetAppFree();
        void SetAppClosed();
    }

    public interface IProcessMonitor
    {
        int AppIsRuning();
        int AppIsWorking();
        void SetAppClosed();
    }
}
