/*
 * Drives a signal light over a serial port through one shared instance. InitLight opens the port
 * and sets bInit, which every other public method checks before doing anything. StartLightThread
 * runs OnLight on a worker thread that takes at most one request from lightQueue on each pass,
 * about every 500 ms, and writes a five-byte command. StartLight either tops the queue up to a
 * flash count or switches to continuous mode, and StopLight clears both. StopLightThread must run
 * before UnInitLight, because once bInit is false it returns without stopping the worker.
 */
using Common.Tools;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace BusinessModule
{
    public class LightSdk
    {
        private static LightSdk sdk;
        /// <summary>
        /// Pending flash requests, one entry of 1 per flash; read and written only under lightLock.
        /// </summary>
        private Queue<int> lightQueue = new Queue<int>();
        private Thread thLight;
        private AutoResetEvent lightEvent = new AutoResetEvent(false);
        private object lightLock = new object();
        private bool bLight = false;
        /// <summary>
        /// Continuous mode: while set, the worker flashes on every pass whatever the queue holds,
        /// and StartLight ignores new counts.
        /// </summary>
        private bool bAlways = false;
        private bool bInit = false;
        private SerialPort serialPort;

        public bool IsLighting => bAlways;

        /// <summary>
        /// Creates the instance on the first call and returns that same one afterwards.
        /// </summary>
        public static LightSdk GetInstance()
        {
            if (sdk == null)
            {
                sdk = new LightSdk();
            }
            
            return sdk;
        }

        private bool OpenPort()
        {
            try
            {
                //默认打开灯光提示的端口
                string port = "COM0";
                try
                {
                    // A failed config read leaves port at COM0, so it falls through to the same
                    // fallback as an explicit COM0 setting.
                    port = ConfigHelper.GetXmlConfig("DeviceConfig.xml", "LightPort");
                }
                catch
                {

                }
                if (port == "COM0")
                {
                    // With no ports at all, Last throws, and the catch below wraps that exception.
                    port = SerialPort.GetPortNames().Last();
                }
                serialPort = new SerialPort();
                serialPort.PortName = port;
                serialPort.BaudRate = 300;
                serialPort.Open();
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("打开灯光提示端口失败，有可能没有设备", ex);
            }
        }

        private bool ClosePort()
        {
            try
            {
                if (serialPort != null && serialPort.IsOpen)
                {
                    serialPort.Close();
                    serialPort.Dispose();
                    // Cleared so a later OpenPort builds a fresh SerialPort instead of touching
                    // the disposed one.
                    serialPort = null;
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("关闭灯光提示端口失败", ex);
            }
        }

        private bool LightOnce()
        {
            try
            {
                // Returns false without writing when the port is missing or closed; write errors
                // are logged and also give false, which OnLight ignores.
                if (serialPort != null && serialPort.IsOpen)
                {
                    byte[] commond = new byte[5];
                    commond[0] = 0x11;
                    commond[1] = 0x11;
                    commond[2] = 0x11;
                    commond[3] = 0x11;
                    commond[4] = 0x11;

                    serialPort.Write(commond, 0, 5);

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception error)
            {
                BusinessLog.GetLog().WriteLog("LightOnce 命令发送失败", error);
                return false;
            }
        }

        public void OnLight()
        {
            while (bLight)
            {
                try
                {
                    int num = 0;
                    lock (lightLock)
                    {
                        if (lightQueue.Count > 0)
                        {
                            num = lightQueue.Dequeue();
                        }
                    }
                    // num stays 0 when the queue is empty, so with continuous mode off the pass
                    // sends nothing and only waits.
                    if (num == 1 || bAlways)
                    {
                        LightOnce();
                    }
                    // The 500 ms wait is what spaces successive flashes apart.
                    lightEvent.WaitOne(500);
                }
                catch
                {

                }
            }
        }

        public bool InitLight()
        {
            try
            {
                if (!OpenPort())
                {
                    throw new Exception("打开端口失败");
                }
                bInit = true;
                return true;

            }
            catch (Exception ex)
            {
                BusinessLog.GetLog().WriteLog(ex.ToString());
                return false;
            }
        }

        public void UnInitLight()
        {
            try
            {
                bInit = false;
                if (!ClosePort()) { throw new Exception("关闭端口失败"); }
            }
            catch (Exception ex)
            {
                BusinessLog.GetLog().WriteLog(ex.ToString());
            }
        }


        public void StartLightThread()
        {
            try
            {
                if (!bInit) return;
                // A live worker is left running, so repeated calls never start a second thread.
                if (thLight == null || !thLight.IsAlive)
                {
                    bLight = true;
                    thLight = new Thread(OnLight);
                    thLight.Start();
                }
            }
            catch (Exception error)
            {
                throw new Exception("发送打开灯光提示命令失败", error);
            }
        }

        public void StopLightThread()
        {
            try
            {
                if (!bInit) return;
                bLight = false;
                // Setting the event ends the worker's current wait, so Join does not sit out up to
                // 500 ms.
                lightEvent.Set();
                if (thLight != null)
                {
                    thLight.Join();
                    thLight = null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("结束灯光线程失败", ex);
            }
        }

        /// <param name="times">响声次数，-1为循环响声</param>
        public void StartLight(int times = -1)
        {
            if (!bInit) return;
            lock (lightLock)
            {
                if (bAlways)
                {
                    return;
                }
                // Counted requests are dropped here because, once bAlways is set, the worker
                // flashes on every pass anyway.
                if (times == -1)
                {
                    bAlways = true;
                    lightQueue.Clear();
                }
                else
                {
                    // Tops the queue up to times rather than adding to it: with 2 queued and times
                    // 5, 3 are added for 5 in total; with 4 queued and times 3, num is -1, clamped
                    // to 0, so nothing is added. A times of 0 or below -1 also adds nothing.
                    int num = times;
                    if (lightQueue.Count > 0)
                    {
                        num = times - lightQueue.Count;
                    }
                    if (num < 0)
                    {
                        num = 0;
                    }
                    for (int i = 0; i < num; i++)
                    {
                        lightQueue.Enqueue(1);
                    }
                }
            }
        }

        public void StopLight()
        {
            if (!bInit) return;
            // Clearing under the worker's lock means no new counted flash is dequeued after this,
            // though one already dequeued may still be sent.
            lock (lightLock)
            {
                if (lightQueue.Count > 0)
                {
                    lightQueue.Clear();
                }
                if (bAlways)
                {
                    bAlways = false;
                }
            }
        }
    }
}
