/*
 * Drives face enrolment and face verification for an account. consult_client_sdk.dll supplies the
 * camera and the server calls that store, compare, check and clear faces, and facedetect.dll
 * detects a face in a frame and saves a frame region as a JPEG. InitFace records the server
 * address, initializes both libraries and registers myCameraInitCallback for camera frames;
 * StartFaceGather or StartFaceComparison then set the static mode and account and start the camera
 * in a window. The callback drops frames that arrive within 500 ms of the last processed one, runs
 * detection, saves a picture and either stores it or compares it. Outcomes reach callers through
 * the faceOprateResult delegate, and all state is static and shared.
 */
using RALTEVEX.Log;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace RALTEVEX.ExtDpd.SDK
{
    public class FTFaceImp
    {
        #region 原生接口

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern Int32 ConsultSdkInit();

        [DllImport("consult_client_sdk.dll")]
        public static extern Int32 ConsultSdkUnit();

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 FaceCameraInit(CameraInitCallback callback, IntPtr userdata);

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 FaceCameraStart(IntPtr hwnd, Int32 w, Int32 h, IntPtr actual_w, IntPtr actual_h, Int32 frame, float scale, IntPtr left, IntPtr right, IntPtr top, IntPtr bottom);

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 FaceCameraStop();

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 FaceStore(string ip, Int32 port, string face_path, string acc);

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 FaceComparison(string ip, Int32 port, string face_path, string acc, IntPtr req_buff, Int32 req_buff_len, IntPtr rsp_buff, IntPtr rsp_buff_len);

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 FaceExist(string ip, Int32 port, string acc);

        [DllImport("consult_client_sdk.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 FaceClear(string ip, Int32 port, string acc);

        [DllImport("facedetect.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 FT_FACE_Init();

        [DllImport("facedetect.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 FT_FACE_UnInit();

        [DllImport("facedetect.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 FT_FACEDETECT(IntPtr faceBuff, Int32 size, Int32 type, Int32 width, Int32 height, FTRect detect_region);

        [DllImport("facedetect.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 YUV2RGB(IntPtr data, Int32 size, Int32 type, Int32 width, Int32 height, IntPtr rgbdata);

        [DllImport("facedetect.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern Int32 YUV_SAVE(IntPtr data, Int32 size, Int32 type, Int32 width, Int32 height, FTRect detect_region, string jpgname);

        /// <summary>
        /// Signature of the per-frame callback handed to FaceCameraInit; encodeType is later passed
        /// as the type argument of detection and saving.
        /// </summary>
        private delegate void CameraInitCallback(IntPtr buff, int len, int streamType, int encodeType, IntPtr pUser);

        /// <summary>
        /// Passed by value to FT_FACEDETECT and YUV_SAVE as the detection region; StartCamera fills
        /// the shared copy from the camera's output.
        /// </summary>
        public struct FTRect
        {
            public int left;
            public int right;
            public int top;
            public int bottom;
        }

        /// <summary>
        /// The integer value (None 0, FaceGather 1, FaceComparison 2) is what faceOprateResult
        /// receives as its first argument.
        /// </summary>
        enum FaceOpreateType
        {
            None,
            FaceGather,
            FaceComparison
        }

        /// <summary>
        /// Bundles one callback's arguments so that detection and saving can take a single
        /// parameter; buff is the native frame pointer itself.
        /// </summary>
        private class CameraCBData
        {
            public IntPtr buff = IntPtr.Zero;
            public Int32 len = 0;
            public Int32 streamType = 0;
            public Int32 encodeType = 0;
            public IntPtr pUser = IntPtr.Zero;
        }

        #endregion

        #region  定义变量

        /// <summary>
        /// Holding the delegate in a static field keeps it reachable for as long as native code may
        /// call it; a delegate held only during the FaceCameraInit call could be collected while
        /// frames still arrive.
        /// </summary>
        private static CameraInitCallback _cameraInitCallback = new CameraInitCallback(myCameraInitCallback);
        private static FaceOpreateType opreateType = FaceOpreateType.None;
        /// <summary>
        /// Requested frame size; StartCamera overwrites width and height with the size the camera
        /// reports, and detection and saving then use those values.
        /// </summary>
        private static Int32 width = 800;
        private static Int32 height = 600;
        private static Int32 frame = 5;
        private static float scale = 0.65f;
        /// <summary>
        /// Frames that arrive sooner than this many milliseconds after the last processed one are
        /// dropped by the callback.
        /// </summary>
        private static Int32 intervalMSec = 500; //每隔异步检测的时间
        /// <summary>
        /// InitFace empties this folder and SaveFacePicture creates it when it is missing, so
        /// pictures are kept only until the next InitFace.
        /// </summary>
        private static string strPath = AppDomain.CurrentDomain.BaseDirectory + "FacePics";
        private static string _ip;
        private static Int32 _port;
        private static string _acc;
        /// <summary>
        /// Set only when a comparison in the frame callback returns 1, and read by ReFaceComparison
        /// to compare the same picture again.
        /// </summary>
        private static string lastSucessFaceFileName = "";
        /// <summary>
        /// Starts at class load, so frames within 500 ms of that moment are also dropped.
        /// </summary>
        private static DateTime lastDetectTime = DateTime.Now;
        /// <summary>
        /// Set by StartFaceComparison and cleared when a comparison returns 1 or 5, after which
        /// frames are ignored until comparison starts again.
        /// </summary>
        private static bool isFaceComparisonBegin = false;

        /// <summary>
        /// Gates uploads in gather mode: InitFace, StartFaceGather and Stop clear it, and only
        /// StartGatherToServer sets it. It stays set after a successful store, so each later
        /// processed frame with a face is stored again until it is cleared.
        /// </summary>
        private static bool isFaceGatherStart = false;
        private static string _version;
        private static string _localIp;
        /// <summary>
        /// Detection region shared by StartCamera, FaceDetect and SaveFacePicture, holding whatever
        /// the last FaceCameraStart wrote back.
        /// </summary>
        private static FTRect _fTRect;

        /// <summary>
        /// 人脸录入和人脸比对对返回通知回调
        /// </summary>
        public static FaceOprateResultEvent faceOprateResult;

        #endregion

        #region 提供的方法

        /// <summary>
        /// 初始化并开启人脸数据的回传
        /// </summary>
        /// <returns></returns>
        public static int InitFace(string ip, Int32 port, string version, string localIp)
        {
            //删除导出的图片
            try
            {
                // Directory.GetFiles throws when FacePics does not exist yet; the empty catch lets
                // the first run continue, and SaveFacePicture creates the folder later.
                string[] filenames = Directory.GetFiles(strPath);
                if (filenames != null)
                {
                    foreach (string s in filenames)
                    {
                        File.Delete(s);
                    }
                }
            }
            catch { }

            // Uploads stay off until StartGatherToServer, even if a gather session was running
            // before re-initialization.
            isFaceGatherStart = false;
            _ip = ip;
            _port = port;
            _localIp = localIp;
            _version = version;
            // The return codes of both library initializations are discarded; only
            // FaceCameraInit's code reaches the caller.
            ConsultSdkInit();
            FT_FACE_Init();
            // Registers the static callback with a null user pointer; frames do real work only
            // after a Start method sets a mode.
            return FaceCameraInit(_cameraInitCallback, IntPtr.Zero);
        }

        /// <summary>
        /// 停止人脸数据传输并释放资源
        /// </summary>
        public static void UnInitFace()
        {
            // Stopping first clears the mode and stops the camera, so a frame that still arrives
            // while the libraries are torn down only logs.
            Stop();
            FT_FACE_UnInit();
            ConsultSdkUnit();
        }

        /// <summary>
        /// 判断人脸是否已存在
        /// </summary>
        /// <returns></returns>
        public static bool IsFaceExist(string acc)
        {
            // Maps the server code: 1 means the face exists, 2 (unknown account) and anything
            // above 100 (connection failure) throw, and every other code, such as 0 or 3, returns
            // false.
            Int32 result = FaceExist(_ip, _port, acc);
            if (result == 1)
            {
                return true;
            }
            else if (result == 2)
            {
                throw new Exception("系统不存在此账号");
            }
            else if (result > 100)
            {
                throw new Exception("连接人脸识别服务失败，请稍后再试");
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 开启人脸采集传输和本地显示
        /// </summary>
        /// <returns></returns>
        public static int StartFaceGather(IntPtr pWnd, string acc)
        {
            // Clearing the gate first means frames are shown but nothing is stored until
            // StartGatherToServer runs.
            isFaceGatherStart = false;
            // Removes any face already stored for the account before a new one is gathered; the
            // return code is ignored.
            FaceClear(_ip, _port, acc);
            // Mode and account are set before the camera starts, so the first frame callback
            // already sees them.
            opreateType = FaceOpreateType.FaceGather;
            _acc = acc;
            return StartCamera(pWnd);
        }

        /// <summary>
        /// 检测到有效人脸后开始传送到服务器
        /// </summary>
        public static int StartGatherToServer()
        {
            // Only sets the gate that the frame callback checks, and always returns 0.
            isFaceGatherStart = true;
            PelveNo.Instance.WriteLog("StartGatherToServer 执行成功");
            return 0;
        }

        /// <summary>
        /// 开启人脸比对采集和本地显示
        /// </summary>
        /// <returns></returns>
        public static int StartFaceComparison(IntPtr pWnd, string acc)
        {
            // Comparison then runs on every processed frame that contains a face, until one
            // returns 1 or 5.
            isFaceComparisonBegin = true;
            opreateType = FaceOpreateType.FaceComparison;
            _acc = acc;
            return StartCamera(pWnd);
        }

        /// <summary>
        /// 再次进行人脸比对
        /// </summary>
        public static bool ReFaceComparison(ref string strRspJson)
        {
            // Without an earlier comparison that returned 1 there is no picture to reuse, so it
            // fails without calling the server.
            if (string.IsNullOrEmpty(lastSucessFaceFileName))
            {
                PelveNo.Instance.WriteLog(string.Format("ReFaceComparison falid lastSucessFaceFileName:{0}", lastSucessFaceFileName));
                return false;
            }

            // Compares the kept picture against the current _acc; the file must still exist, and
            // InitFace empties the folder it lives in.
            Int32 iRet = FaceComparisonPrxy(_ip, _port, lastSucessFaceFileName, _acc, ref strRspJson);
            // Unlike the frame callback, a code of 5 counts as failure here, even though
            // strRspJson has been filled with the response.
            if (iRet == 1)
            {
                PelveNo.Instance.WriteLog(string.Format("ReFaceComparison success strRspJson:{0}", strRspJson));
                return true;
            }
            else
            {
                PelveNo.Instance.WriteLog(string.Format("ReFaceComparison faild iRet {0}", iRet));
                return false;
            }
        }

        /// <summary>
        /// 停止传送
        /// </summary>
        public static void Stop()
        {
            // With mode None, any frame delivered after this point only logs; the native camera is
            // stopped afterwards.
            isFaceGatherStart = false;
            opreateType = FaceOpreateType.None;
            FaceCameraStop();
        }

        #endregion

        #region 私有方法

        private static void myCameraInitCallback(IntPtr buff, int len, int streamType, int encodeType, IntPtr pUser)
        {
            //每隔500毫秒进行检测
            if (DateTime.Now.Subtract(lastDetectTime).TotalMilliseconds < intervalMSec)
            {
                return;
            }

            // Updated before detection, so a frame in which no face is found still uses up the 500
            // ms slot.
            lastDetectTime = DateTime.Now;

            CameraCBData cBData = new CameraCBData();
            cBData.buff = buff;
            cBData.len = len;
            cBData.streamType = streamType;
            cBData.encodeType = encodeType;
            cBData.pUser = pUser;

            if (opreateType == FaceOpreateType.FaceGather)
            {
                // In gather mode, frames are checked for a face only after StartGatherToServer.
                if (!isFaceGatherStart)
                {
                    return;
                }

                // FaceDetect reports a failed detection through faceOprateResult itself, so
                // nothing more is sent here.
                if (FaceDetect(cBData))
                {
                    string strFilePath = SaveFacePicture(cBData);
                    if (string.IsNullOrEmpty(strFilePath))
                    {
                        if (faceOprateResult != null)
                        {
                            faceOprateResult((int)opreateType, false, "保存本地图片失败");
                        }
                        PelveNo.Instance.WriteLog(string.Format("SaveFacePicture 文件：{0} 保存本地图片失败", strFilePath));
                        return;
                    }

                    // Stores the saved picture for _acc; 1 is success, and other codes are turned
                    // into messages below.
                    Int32 iRet = FaceStore(_ip, _port, strFilePath, _acc);
                    string strFaceErrorMsg = "";
                    if (iRet == 1)
                    {
                        if (faceOprateResult != null)
                        {
                            faceOprateResult((int)opreateType, true, "");
                        }
                        PelveNo.Instance.WriteLog(string.Format("FaceStore 文件：{0} 上传成功", strFilePath));
                    }
                    else
                    {
                        //获取人脸识别错误的中文名称
                        if (iRet == 0)
                        {
                            strFaceErrorMsg = "模型加载失败";
                        }
                        else if (iRet == 2)
                        {
                            strFaceErrorMsg = "路径不存在";
                        }
                        else if (iRet == 3)
                        {
                            strFaceErrorMsg = "无人脸";
                        }
                        else if (iRet == 4)
                        {
                            strFaceErrorMsg = "多张人脸请重新注册";
                        }
                        else if (iRet == 20)
                        {
                            strFaceErrorMsg = "太相似";
                        }
                        else if (iRet == 21)
                        {
                            strFaceErrorMsg = "不是同一人";
                        }
                        else if (iRet > 100)
                        {
                            strFaceErrorMsg = "连接人脸识别服务失败，请稍后再试";
                        }
                        else
                        {
                            // Codes without their own branch, such as 5, 22 or a negative value,
                            // get the generic internal-error message.
                            strFaceErrorMsg = "内部错误";
                        }

                        if (faceOprateResult != null)
                        {
                            faceOprateResult((int)opreateType, false, strFaceErrorMsg);
                        }
                    }
                }
            }
            else if (opreateType == FaceOpreateType.FaceComparison)
            {
                // Cleared after a successful comparison, so frames after the match are ignored.
                if (!isFaceComparisonBegin)
                {
                    return;
                }

                if (FaceDetect(cBData))
                {
                    //保存照片
                    string strFilePath = SaveFacePicture(cBData);
                    // Unlike gather mode, a failed save in comparison mode ends the frame without
                    // notifying faceOprateResult.
                    if (string.IsNullOrEmpty(strFilePath))
                    {
                        return;
                    }

                    string strRspJson = "";
                    // On codes 1 and 5 strRspJson receives the server's JSON; other codes leave it
                    // empty.
                    Int32 iRet = FaceComparisonPrxy(_ip, _port, strFilePath, _acc, ref strRspJson);
                    PelveNo.Instance.WriteLog(string.Format("FaceComparison 服务器返回值：{0}", iRet));
                    string strFaceErrorMsg = "";
                    if (iRet == 1)
                    {
                        // Stops further comparisons and keeps this picture for ReFaceComparison.
                        isFaceComparisonBegin = false;
                        lastSucessFaceFileName = strFilePath;
                        if (faceOprateResult != null)
                        {
                            faceOprateResult((int)opreateType, true, strRspJson);
                        }
                        PelveNo.Instance.WriteLog(string.Format("FaceComparison 文件：{0} 人脸比对成功; 返回json={1}", strFilePath, strRspJson));
                    }
                    else
                    {
                        //获取人脸识别错误的中文名称
                        if (iRet == 0)
                        {
                            strFaceErrorMsg = "模型加载失败";
                        }
                        else if (iRet == 2)
                        {
                            strFaceErrorMsg = "路径不存在";
                        }
                        else if (iRet == 3)
                        {
                            strFaceErrorMsg = "无人脸";
                        }
                        else if (iRet == 4)
                        {
                            strFaceErrorMsg = "比对失败";
                        }
                        else if (iRet == 5)
                        {
                            // Code 5 is reported as success with the response JSON and ends
                            // comparison like code 1, but lastSucessFaceFileName stays unchanged,
                            // and the return skips the failure notification below.
                            strFaceErrorMsg = "多于一张人脸且比对成功";
                            isFaceComparisonBegin = false;
                            if (faceOprateResult != null)
                            {
                                faceOprateResult((int)opreateType, true, strRspJson);
                            }
                            PelveNo.Instance.WriteLog(string.Format("FaceComparison 文件：{0} {1}", strFilePath, strFaceErrorMsg));
                            return;
                        }
                        else if (iRet > 100)
                        {
                            strFaceErrorMsg = "连接人脸识别服务失败，请稍后再试";
                        }
                        else
                        {
                            strFaceErrorMsg = "内部错误";
                        }

                        if (faceOprateResult != null)
                        {
                            faceOprateResult((int)opreateType, false, strFaceErrorMsg);
                        }
                    }
                }
            }
            else
            {
                // Reached when frames arrive before a Start method or after Stop.
                PelveNo.Instance.WriteLog("myCameraInitCallback 操作类型为 None");
            }
        }

        private static string SaveFacePicture(CameraCBData cBData)
        {
            IntPtr pRet = IntPtr.Zero;

            try
            {
                if (!Directory.Exists(strPath))
                {
                    Directory.CreateDirectory(strPath);
                }

                // A GUID in "N" format gives 32 hex digits, so each saved frame gets a new name
                // and earlier pictures are not overwritten.
                string strFileName = strPath + "\\" + Guid.NewGuid().ToString("N") + ".jpg";

                // Uses the frame size and region written back by StartCamera, with the frame's
                // encodeType as the format type.
                Int32 iRet = YUV_SAVE(cBData.buff, cBData.len, cBData.encodeType, width, height, _fTRect, strFileName);

                // Only 1 counts as saved; any other code or any exception yields null, which
                // callers treat as a failed save.
                if (iRet == 1)
                {
                    return strFileName;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (pRet != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pRet);
                }
            }
        }

        private static bool FaceDetect(CameraCBData cBData)
        {
            // iRet starts at 0, so an exception from the native call lands in the 0 branch and its
            // message is replaced by the parameter-error text.
            Int32 iRet = 0;
            string strMsg = "";
            try
            {
                iRet = FT_FACEDETECT(cBData.buff, cBData.len, cBData.encodeType, width, height, _fTRect);
            }
            catch (Exception ex)
            {
                strMsg = ex.Message;
            }

            if (iRet == 1)
            {
                return true;
            }
            else
            {
                // Codes 0, 2 and 4 have their own messages; 3 and every other code get the
                // internal-error text.
                if (iRet == 0)
                {
                    strMsg = "参数输入错误";
                }
                else if (iRet == 2)
                {
                    strMsg = "检测区域不对";
                }
                else if (iRet == 4)
                {
                    strMsg = "未检测到脸部";
                }
                else
                {
                    strMsg = "内部错误";
                }

                // Sent on every processed frame without a face, so subscribers can receive a
                // failure about every 500 ms while nobody is in view.
                if (faceOprateResult != null)
                {
                    faceOprateResult((int)opreateType, false, strMsg);
                }

                return false;
            }
        }

        private static Int32 StartCamera(IntPtr pWnd)
        {
            IntPtr pwidth = IntPtr.Zero;
            IntPtr pHeight = IntPtr.Zero;
            IntPtr pLeft = IntPtr.Zero;
            IntPtr pRight = IntPtr.Zero;
            IntPtr pTop = IntPtr.Zero;
            IntPtr pBottom = IntPtr.Zero;
            Int32 iRet = 0;

            try
            {
                // Each 4-byte buffer carries one Int32 in and the native value back out.
                pwidth = Marshal.AllocHGlobal(4);
                pHeight = Marshal.AllocHGlobal(4);
                Marshal.StructureToPtr(width, pwidth, true);
                Marshal.StructureToPtr(height, pHeight, true);

                pLeft = Marshal.AllocHGlobal(4);
                pRight = Marshal.AllocHGlobal(4);
                pTop = Marshal.AllocHGlobal(4);
                pBottom = Marshal.AllocHGlobal(4);
                Marshal.StructureToPtr(_fTRect.left, pLeft, true);
                Marshal.StructureToPtr(_fTRect.right, pRight, true);
                Marshal.StructureToPtr(_fTRect.top, pTop, true);
                Marshal.StructureToPtr(_fTRect.bottom, pBottom, true);

                // Width and height go in by value as the requested size, and also through pwidth
                // and pHeight, where the native side writes the actual size.
                iRet = FaceCameraStart(pWnd, width, height, pwidth, pHeight, frame, scale, pLeft, pRight, pTop, pBottom);
                // Reading back overwrites the static size and region, so the next StartCamera
                // requests the size reported by this one. Example: a request of 800x600 answered
                // with 640x480 makes detection, saving and later requests use 640x480.
                width = (Int32)Marshal.PtrToStructure(pwidth, typeof(Int32));
                height = (Int32)Marshal.PtrToStructure(pHeight, typeof(Int32));
                _fTRect.left = (Int32)Marshal.PtrToStructure(pLeft, typeof(Int32));
                _fTRect.right = (Int32)Marshal.PtrToStructure(pRight, typeof(Int32));
                _fTRect.top = (Int32)Marshal.PtrToStructure(pTop, typeof(Int32));
                _fTRect.bottom = (Int32)Marshal.PtrToStructure(pBottom, typeof(Int32));

                PelveNo.Instance.WriteLog(string.Format("StartCamera FaceCameraStart width={0} height={1} left={2} right={3} top={4} bottom={5}", width, height, _fTRect.left, _fTRect.right, _fTRect.top, _fTRect.bottom));
            }
            catch
            {
            }
            finally
            {
                // Each buffer allocated so far is freed here, whether FaceCameraStart returned or
                // an exception was swallowed; iRet stays 0 if the exception came before the call
                // returned.
                if (pwidth != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pwidth);
                }
                if (pHeight != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pHeight);
                }
                if (pLeft != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pLeft);
                }
                if (pRight != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pRight);
                }
                if (pTop != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pTop);
                }
                if (pBottom != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pBottom);
                }
            }

            return iRet;
        }

        /// <summary>
        /// 返回1--成功;0—加载模型失败;2—路径不存在path;3—无人脸;4—比对失败;5—多于一张人脸且比对成功;
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <param name="face_path"></param>
        /// <param name="acc"></param>
        /// <param name="strRspJson"></param>
        /// <returns></returns>
        private static Int32 FaceComparisonPrxy(string ip, Int32 port, string face_path, string acc, ref string strRspJson)
        {
            IntPtr pData = IntPtr.Zero;
            IntPtr pSize = IntPtr.Zero;
            IntPtr pReq = IntPtr.Zero;

            // Capacity of the response buffer; pSize carries it to the native side and brings back
            // the actual response length.
            Int32 iBufferLen = 1024;
            Int32 iRet = 0;

            try
            {
                pData = Marshal.AllocHGlobal(iBufferLen);
                pSize = Marshal.AllocHGlobal(4);
                Marshal.StructureToPtr(iBufferLen, pSize, true);

                // The request body is the JSON form of LoginDefineData, holding the version and
                // local IP given to InitFace.
                LoginDefineData data = new LoginDefineData();
                data.version = _version;
                data.ip = _localIp;
                string strReq = "";
                Common.Tools.JsonHelper.SaveObjectToString(data, ref strReq);
                // Removes NUL characters from the serialized text before it is encoded.
                strReq = strReq.Replace("\0", "");

                byte[] _data = Encoding.UTF8.GetBytes(strReq);
                int _dataLen = _data.Length;
                // The native call receives the request's byte count _dataLen explicitly.
                pReq = Marshal.AllocHGlobal(_dataLen + 1);
                Marshal.Copy(_data, 0, pReq, _dataLen);

                iRet = FaceComparison(ip, port, face_path, acc, pReq, _dataLen, pData, pSize);

                // The response is read only for codes 1 and 5; for other codes strRspJson keeps
                // the value the caller passed in.
                if (iRet == 1 || iRet == 5)
                {
                    // Example: if the native side writes 37 into pSize, 37 bytes are copied from
                    // pData and decoded as UTF-8.
                    iBufferLen = (Int32)Marshal.PtrToStructure(pSize, typeof(Int32));
                    byte[] bytes = new byte[iBufferLen];
                    Marshal.Copy(pData, bytes, 0, iBufferLen);
                    strRspJson = Encoding.UTF8.GetString(bytes);
                }
            }
            catch
            {
            }
            finally
            {
                // The three native buffers are freed whether the call succeeded or threw; an
                // exception leaves iRet at its last value, which is 0 if it came before
                // FaceComparison returned.
                if (pReq != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pReq);
                    pReq = IntPtr.Zero;
                }
                if (pSize != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pSize);
                    pSize = IntPtr.Zero;
                }
                if (pData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pData);
                    pData = IntPtr.Zero;
                }
            }

            return iRet;
        }

        #endregion
    }
}
