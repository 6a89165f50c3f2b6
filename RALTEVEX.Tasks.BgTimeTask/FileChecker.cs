/*
 * Runs a background thread that, while the user is logged in, wakes about every eleven seconds. On
 * each such pass it refreshes reference data once per instance and then retries work left on disk
 * under the application base directory: recordings, prescription pictures, cached business JSON
 * records, videos, drug recommendation and partner caches, electronic prescription screenshots, PC
 * logs, evaluations and phone bindings. StartCheck loads configuration and starts the thread on
 * DoCheck, and StopCheck clears bCheck, wakes the wait and joins the thread. For most kinds, a
 * local file is deleted only after its upload and its web-service save both succeed. Failures are
 * remembered in errFileList so later passes skip them, and status flags and two callbacks report
 * video progress to other code.
 */
using BusinessModule;
using BusinessModule.WebService;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using RALTEVEX.Trade.OldWebService;
using RALTEVEX.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace RALTEVEX.Tasks.BgTimeTask
{
    public class FileChecker
    {
        /// <summary>
        /// Loop condition for DoCheck. StopCheck clears it, but the loop tests it only between
        /// passes, so a pass already running finishes first unless the thread is aborted.
        /// </summary>
        bool bCheck = true;

        /// <summary>
        /// Created and started once by StartCheck. A null value means the thread was never started,
        /// and IsWork reports false in that case.
        /// </summary>
        protected Thread thCheckThread;
        /// <summary>
        /// Serves as an interruptible one-second sleep in DoCheck. StopCheck sets it so a waiting
        /// loop wakes at once instead of sleeping out the second.
        /// </summary>
        AutoResetEvent autoEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set at the very start of DoItOnce, so the reference-data refresh runs at most once per
        /// FileChecker instance, even when every step of it fails.
        /// </summary>
        bool bDoItOnce = false;
        /// <summary>
        /// Holds two kinds of key: full file paths (recordings, videos, electronic prescription
        /// JSON) and business ids as strings (pictures and the JSON record folders). Only video
        /// entries are ever removed again, so any other failed item is skipped for the life of this
        /// instance and is tried again only by a new instance.
        /// </summary>
        List<string> errFileList = new List<string>();
        APPMWebService appm;
        /// <summary>
        /// When this is non-null, recordings, videos and screenshots go to object storage through
        /// OssSdk; when it is null, recordings and videos use FdfsSdk and screenshots are not
        /// uploaded at all.
        /// </summary>
        Common.Tools.OssFileServerConfig ossFileConfig;
        /// <summary>
        /// When this is non-null, every video except busiType 1001 goes to the centralized server
        /// through fdfs_upload_file_1 instead of object storage or FdfsSdk.
        /// </summary>
        Common.Tools.CentralizedServerConfig centralizedServerConfig;
        /// <summary>
        /// Loaded lazily at the top of DoCheck rather than in StartCheck. Only the FdfsSdk video
        /// branch reads it; recordings and pictures take their server address from NetConfig.xml
        /// instead.
        /// </summary>
        Common.Tools.FileServerConfig fileConfig;
        /// <summary>
        /// Time-of-day windows checked by IsUploadVideoTime. A null or empty list means videos may
        /// be uploaded at any time.
        /// </summary>
        List<Common.Tools.UploadVideoTimeConfig> uploadVideoTimes;

        /// <summary>
        /// Invoked from the per-file finally in the video loop, once for every video that reached
        /// the upload try, whether it succeeded, failed or was interrupted.
        /// </summary>
        public Action UploadOneVideoCall;
        /// <summary>
        /// Invoked from the finally after the video section on every pass that gets that far, even
        /// when talking or the time window skipped all videos.
        /// </summary>
        public Action UploadAllVideoCall;
        /// <summary>
        /// Reset to false at the top of each loop iteration and set true after the video section,
        /// so it is true only from the end of a pass's video section until the next wake-up.
        /// </summary>
        bool checkedVideo = false;
        /// <summary>
        /// True only while a single video is inside its upload try. Both finally blocks clear it.
        /// </summary>
        bool uploadingVideo = false;
        string currentVideoName = "";
        /// <summary>
        /// Counts failed video uploads or saves since the last success in the current pass. It is
        /// reset to 0 at the start of each video pass and after each success. An interrupted
        /// multipart upload (return 1) or an empty result path does not count.
        /// </summary>
        public int failedVideoContinuous = 0;
        public void StartCheck()
        {
            // Loads the web service singleton and configuration on every call, but it starts the
            // check thread only the first time. A second call refreshes ossFileConfig,
            // centralizedServerConfig and uploadVideoTimes in place while the existing thread
            // keeps running.
            UserLog.GetLog().WriteLog("FileChecker", "StartCheck");
            try
            {
                appm = APPMWebService.GetInstance();
                ossFileConfig = ConfigHelper.GetOssServerConfig();
                centralizedServerConfig = ConfigHelper.GetCentralizedServerConfig();
                uploadVideoTimes = ConfigHelper.GetUploadVideoTimes();

                if (ossFileConfig != null)
                {
                    // OssSdk is initialised only when object storage is configured. Without it,
                    // the OSS branches in DoCheck are never taken, because they all test
                    // ossFileConfig first.
                    OssSdk.GetInstance().Init(ossFileConfig.endingPoint, ossFileConfig.accessKeyId, ossFileConfig.accessKeySecret);
                }
                // Guards against a second thread. An exception before this point is caught and
                // logged below, and the thread stays unstarted, so IsWork keeps returning false.
                if (thCheckThread == null)
                {
                    thCheckThread = new Thread(DoCheck);
                    thCheckThread.Start();
                }
            }
            catch (Exception ex)
            {
                BusinessLog.GetLog().WriteLog("启动文件检测线程失败", ex);
            }
        }

        public bool IsWork()
        {
            // Reports false both before StartCheck and after the thread has ended or been aborted.
            if (thCheckThread != null)
            {
                return thCheckThread.IsAlive;
            }
            return false;
        }

        public void StopCheck()
        {
            // The order matters: the flag is cleared before the event is set, so a loop woken from
            // WaitOne skips its pass (iWait has not yet reached the threshold) and sees bCheck
            // false when it returns to the while test. If the thread was never started, the Join
            // on the null field throws and the catch below logs it.
            try
            {
                bCheck = false;
                autoEvent.Set();
                // Only a multipart upload in progress is stopped here. Other uploads and
                // web-service calls run on until the pass ends or the thread is aborted after the
                // one-second join.
                if (OssSdk.GetInstance().IsMultiPartUploading())
                {
                    OssSdk.GetInstance().StopMultiPartUploadFile();
                }
                // Waits at most one second. A pass that is still working after that is ended with
                // Abort.
                thCheckThread.Join(1000);
                if (thCheckThread.IsAlive)
                {
                    thCheckThread.Abort();
                }
                UserLog.GetLog().WriteLog("FileChecker", "StopCheck");
            }
            catch (Exception ex)
            {
                BusinessLog.GetLog().WriteLog("停止文件检测线程失败", ex);
            }
        }

        public bool IsUploadVideoTime()
        {
            // Returns true when no windows are configured, so an empty configuration means no
            // restriction.
            if (uploadVideoTimes == null || uploadVideoTimes.Count == 0)
            {
                return true;
            }
            // Formatting the current time as HH:mm:ss and parsing it back gives today's date at
            // the current time of day. Start and end are parsed the same way, so only the times of
            // day are compared.
            DateTime timeNow = Convert.ToDateTime(DateTime.Now.ToString("HH:mm:ss"));
            foreach (var item in uploadVideoTimes)
            {
                // Windows are half-open. For start 12:00:00 and end 14:00:00, a time of 13:30:00
                // matches but 14:00:00 does not. A window whose end is earlier than its start
                // matches no time. A value that fails to parse throws, which DoCheck's video
                // section catches and logs.
                if (timeNow >= Convert.ToDateTime(item.start) && timeNow < Convert.ToDateTime(item.end))
                {
                    return true;
                }
            }
            return false;
        }

        public int LocalVideoCount()
        {
            int num = 0;
            // GetFiles returns null when TempVideo is missing. Comparing i with the null Count is
            // then false, so the method returns 0.
            var fileList = GetFiles(AppDomain.CurrentDomain.BaseDirectory + "TempVideo", ".mp4");

            // Counting stops as soon as a talk starts, so the result can fall short of the real
            // number of files.
            for (int i = 0; i < fileList?.Count && !StatusInfoDmn.Instance.IsTalk(); i++)
            {
                string fileName = fileList[i];
                var index = fileList[i].LastIndexOf('\\');
                // Only names with at least three underscore-separated parts count. For
                // "2_123_clip.mp4" the parts are 2, 123 and clip.mp4, so the file counts. A bare
                // "123.mp4", which DoCheck has not yet renamed, does not count, and neither does a
                // file already marked failed.
                var vals = fileList[i].Substring(index + 1, fileList[i].Length - index - 1).Split('_');
                if (vals != null && vals.Length >= 3 && !errFileList.Contains(fileName))
                {
                    num++;
                }
            }
            return num;
        }

        public bool IsUploadedVideo()
        {
            // Mirrors checkedVideo; see that field for when it is true.
            return checkedVideo;
        }

        public bool UploadingVideo()
        {
            // Mirrors uploadingVideo, which is true only while one video is in its upload try.
            return uploadingVideo;
        }
        private string GetNewestTime(List<Diagnosis> diags)
        {
            // Stays empty for an empty list.
            string newTime = "";
            foreach (Diagnosis item in diags)
            {
                try
                {
                    // The first entry is taken without parsing. Each later entry replaces it only
                    // when its parsed updateTime is later, and entries whose comparison throws are
                    // skipped by the empty catch, leaving newTime as it was.
                    if (String.IsNullOrEmpty(newTime) || Convert.ToDateTime(item.updateTime) > Convert.ToDateTime(newTime))
                    {
                        newTime = item.updateTime;
                    }
                }
                catch
                {
                }
            }
            return newTime;
        }

        //获取所有基本诊断 
        void DoItOnce()
        {
            // Runs five steps in turn: merge basic diagnoses, refresh regional diagnoses, merge
            // restricted drugs, store mental info, and prune logs older than three months. Most
            // steps have their own catch, so one failing step does not stop the next. The
            // mental-info step has no catch, so an exception there reaches DoCheck's outer catch,
            // which skips log pruning and every upload for that pass; because the flag is already
            // set, the refresh is not attempted again.
            if (!bDoItOnce)
            {
                bDoItOnce = true;

                //1.0.基本诊断
                try
                {
                    //本地
                    List<Diagnosis> localDiags = systemDmn.Instance.diagnosis;
                    List<Diagnosis> diags = null;

                    // Always empty, so every call asks for the full list, and the removal pass
                    // below always runs. The return code is not checked; nothing changes unless a
                    // non-empty list comes back.
                    string strLastTime = "";
                    int iRet = appm.GetDiagnosises(strLastTime, out diags);

                    if (diags != null && diags.Count > 0)
                    {
                        // Diagnosis.UpdateByRemote returns true when the local entry matches the
                        // remote one, and the search stops there. An unmatched remote entry is
                        // appended, gets pinyin initials only if it has none, and always has its
                        // full spelling recomputed.
                        foreach (Diagnosis remote in diags)
                        {
                            bool bHas = false;
                            foreach (Diagnosis local in localDiags)
                            {
                                bHas = Diagnosis.UpdateByRemote(local, remote);
                                if (bHas)
                                {
                                    break;
                                }
                            }

                            if (!bHas)
                            {
                                if (String.IsNullOrEmpty(remote.pinyin))
                                {
                                    remote.pinyin = Common.Tools.PinyingHelper.GetInitials(remote.name);
                                }

                                remote.allspell = Common.Tools.PinyingHelper.GetAllSpell(remote.name);
                                localDiags.Add(remote);
                            }
                        }


                        // Because the fetch is full, any local entry whose id and code pair is
                        // missing from the remote list is removed. For local [A, B, C] with B gone
                        // remotely: at i = 1, B is removed, i drops to 0, and the loop's increment
                        // brings it back to 1, so C is checked next and not skipped.
                        if (string.IsNullOrEmpty(strLastTime))
                        {
                            for (int i = 0; i < localDiags.Count; i++)
                            {
                                bool bHas = false;
                                foreach (Diagnosis remote in diags)
                                {
                                    if (remote.id == localDiags[i].id && remote.code == localDiags[i].code)
                                    {
                                        bHas = true;
                                        break;
                                    }
                                }
                                if (!bHas)
                                {
                                    localDiags.RemoveAt(i);
                                    i--;
                                }
                            }
                        }

                        // A new list replaces the old one instead of being cleared, so a reader
                        // holding the previous list keeps a complete copy. Entries are Clone
                        // results of the merged list.
                        systemDmn.Instance.diagnosisSorted = new List<Diagnosis>();
                        foreach (var diag1 in localDiags)
                        {
                            systemDmn.Instance.diagnosisSorted.Add(diag1.Clone() as Diagnosis);
                        }
                        // Sorts by name length, shortest first. List.Sort is not stable, so names
                        // of equal length can end up in any order.
                        systemDmn.Instance.diagnosisSorted.Sort(delegate (Diagnosis d1, Diagnosis d2)
                        {
                            return d1.name.Length - d2.name.Length;
                        });

                        // Deletes the file and then rewrites it. If the save throws after the
                        // delete, the file stays missing until a later successful run writes it.
                        string strFileSaveDiagList = AppDomain.CurrentDomain.BaseDirectory + "diagnosis.json";
                        if (File.Exists(strFileSaveDiagList))
                        {
                            File.Delete(strFileSaveDiagList);
                        }
                        JsonHelper.SaveObjectToFile(strFileSaveDiagList, localDiags);
                    }
                }
                catch (Exception ex)
                {
                    BusinessLog.GetLog().WriteLog(ex.ToString());
                }
                //目录诊断
                GetAndUpdateLocalMIAreaDiagnosis();
                //限购药品
                try
                {
                    // The live restricted-drug list in systemDmn, merged in place by drugId. An
                    // existing entry only has its limitedNum updated.
                    List<RestrictedDrug> localRestrictedDrugs = systemDmn.Instance.restrictedDrugs;
                    List<RestrictedDrug> restrictedDrugs = null;

                    // The return code is ignored; the result is judged by the list that comes
                    // back.
                    int iRet = appm.GetDrugLimitNumber(ref restrictedDrugs);

                    if (restrictedDrugs != null && restrictedDrugs.Count > 0)
                    {

                        foreach (RestrictedDrug remote in restrictedDrugs)
                        {
                            bool bHas = false;
                            foreach (RestrictedDrug local in localRestrictedDrugs)
                            {
                                if (local.drugId == remote.drugId)
                                {
                                    if (local.limitedNum != remote.limitedNum)
                                    {
                                        local.limitedNum = remote.limitedNum;
                                    }
                                    bHas = true;
                                    break;
                                }
                            }

                            if (!bHas)
                            {
                                localRestrictedDrugs.Add(remote);
                            }
                        }
                    }

                    // Removes local drugs missing from the remote list. With an empty remote list
                    // every local entry is removed, and an empty list is saved. With a null remote
                    // list and a non-empty local list, the foreach raises, and the catch below
                    // ends this step before anything is saved.
                    for (int i = 0; i < localRestrictedDrugs.Count; i++)
                    {
                        bool bHas = false;
                        foreach (RestrictedDrug remote in restrictedDrugs)
                        {
                            if (remote.drugId == localRestrictedDrugs[i].drugId)
                            {
                                bHas = true;
                                break;
                            }
                        }
                        if (!bHas)
                        {
                            localRestrictedDrugs.RemoveAt(i);
                            i--;
                        }
                    }

                    // Deletes and then rewrites, as with diagnosis.json, so a failed save leaves
                    // no file.
                    String strSaveRestrictedDrugList = AppDomain.CurrentDomain.BaseDirectory + "restricteddrugs.json";
                    if (File.Exists(strSaveRestrictedDrugList))
                    {
                        File.Delete(strSaveRestrictedDrugList);
                    }
                    JsonHelper.SaveObjectToFile(strSaveRestrictedDrugList, localRestrictedDrugs);
                }
                catch (Exception ex)
                {
                    BusinessLog.GetLog().WriteLog(ex.ToString());
                }
                //其他配置，目前只有二级分类的精神症状，默认认为配置不会经常变化
                MentalInfo mentalInfo = null;
                // The stored mental info and its file are replaced only when the call returns 0
                // and yields an object. Otherwise the previous values stay.
                if (appm.GetMentalInfo(ref mentalInfo) == 0 && mentalInfo != null)
                {
                    systemDmn.Instance.mentalInfo = mentalInfo;

                    String strMentalInfo = AppDomain.CurrentDomain.BaseDirectory + "mentalinfo.json";
                    if (File.Exists(strMentalInfo))
                    {
                        File.Delete(strMentalInfo);
                    }

                    JsonHelper.SaveObjectToFile(strMentalInfo, mentalInfo);
                }

                //删除上次日志文件
                try
                {
                    // The cutoff is midnight at the start of the day three months back. For a run
                    // at 15:20, it is 00:00 on the same day of the month three months earlier;
                    // AddMonths moves to the last day of the month when that day does not exist.
                    DateTime historyDate = DateTime.Now.AddMonths(-3);
                    DateTime dtToTest = Convert.ToDateTime(historyDate.ToString("yyyy-MM-dd 00:00:00"));
                    //更新日志目录
                    List<string> combineDirectorys = GetDirectorys(AppDomain.CurrentDomain.BaseDirectory + @"UpdateLog");
                    if (combineDirectorys != null)
                    {
                        foreach (var item in combineDirectorys)
                        {
                            try
                            {
                                string[] arr = item.Replace(AppDomain.CurrentDomain.BaseDirectory + @"UpdateLog\", "").Split('\\');
                                if (arr.Length != 3)
                                {
                                    continue;
                                }
                                int year = Convert.ToInt32(arr[0]);
                                int month = Convert.ToInt32(arr[1]);
                                int day = Convert.ToInt32(arr[2]);
                                // Parts that are not numbers, or that form an invalid date, throw
                                // into the empty catch, so that folder is kept.
                                DateTime dt = new DateTime(year, month, day);
                                if (dt < dtToTest)
                                {
                                    // Deletes the whole day folder and everything in it.
                                    Directory.Delete(item, true);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Files in these folders are dated by name. A file whose name yields no
                    // eight-character date, or whose date fails to parse, is deleted whatever its
                    // age.
                    List<string> backLogName = new List<string>() { "BusinessLog", "CommandLog", "SdkLog", "UILog", "UserLog", "log", "RegulatorLog", "DataServiceLog" };

                    foreach (var logName in backLogName)
                    {
                        // An empty extension makes GetFiles return every file in the folder. A
                        // missing folder gives null, which is skipped.
                        List<string> files = GetFiles(AppDomain.CurrentDomain.BaseDirectory + logName, "");
                        if (files != null && files.Count > 0)
                        {
                            foreach (var item in files)
                            {
                                try
                                {
                                    string dateFromPath = "";
                                    if (logName == "log")
                                    {
                                        // In the log folder, a stem must be nine characters: one
                                        // leading character followed by yyyyMMdd. In every other
                                        // folder the whole stem must be yyyyMMdd.
                                        if (Path.GetFileNameWithoutExtension(item).Length == 9)
                                        {
                                            dateFromPath = Path.GetFileNameWithoutExtension(item).Substring(1, 8);
                                        }
                                    }
                                    else
                                    {
                                        dateFromPath = Path.GetFileNameWithoutExtension(item);
                                    }

                                    if (dateFromPath.Length != 8)
                                    {
                                        File.Delete(item);
                                        continue;
                                    }

                                    // For a stem of the form yyyyMMdd, the year is taken from
                                    // characters 0 to 3, the month from 4 and 5, and the day from
                                    // 6 and 7. The file is deleted only when that date is before
                                    // the cutoff.
                                    int year = Convert.ToInt32(dateFromPath.Substring(0, 4));
                                    int month = Convert.ToInt32(dateFromPath.Substring(4, 2));
                                    int day = Convert.ToInt32(dateFromPath.Substring(6, 2));
                                    DateTime dt = new DateTime(year, month, day);
                                    if (dt < dtToTest)
                                    {
                                        File.Delete(item);
                                    }
                                }
                                catch
                                {
                                    // A failed parse or a failed delete lands here, and the file
                                    // gets a second delete attempt whose failure is ignored.
                                    try
                                    {
                                        File.Delete(item);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                    }

                    //删除压缩文件
                    LogMananger.ClearHistoryLogFile();
                }
                catch (Exception ex)
                {
                    BusinessLog.GetLog().WriteLog(ex.ToString());
                }
            }
        }

        private void GetAndUpdateLocalMIAreaDiagnosis()
        {

            // Replaces the regional diagnosis dictionary with the server's copy. Each list has
            // missing pinyin filled in and is sorted by name length, shortest first. The
            // dictionary is then written to MIAreaDiagnosis.json.
            try
            {
                Dictionary<string, List<Diagnosis>> remoteMIAreaDiagDict = null;

                GetRegionDiagsParam param = new GetRegionDiagsParam();
                // An empty regionId asks for every region, keyed by region in the returned
                // dictionary.
                param.regionId = "";//获取所有地区的，默认传空

                // The return code is ignored. A null or empty dictionary leaves the in-memory
                // value unchanged, but the file below is still deleted and rewritten with that
                // result.
                int iRet = appm.GetRegionDiagList(param, ref remoteMIAreaDiagDict);

                // Holding systemDmn.MIAreaDiagLock makes the sorting, the dictionary swap and the
                // file write one step for any other code that locks the same object.
                lock (systemDmn.MIAreaDiagLock)
                {
                    if (remoteMIAreaDiagDict != null && remoteMIAreaDiagDict.Count > 0)
                    {
                        foreach (var item in remoteMIAreaDiagDict)
                        {
                            var diags = item.Value;
                            if (diags != null && remoteMIAreaDiagDict.Count > 0)
                            {
                                foreach (var diag in diags)
                                {
                                    GetDiagPinYin(diag);
                                }
                                // Same ordering as diagnosisSorted: shortest names first, with no
                                // fixed order among names of equal length.
                                diags.Sort(delegate (Diagnosis d1, Diagnosis d2)
                                {
                                    return d1.name.Length - d2.name.Length;
                                });
                            }
                        }
                        // The whole dictionary is swapped instead of being merged, so regions the
                        // server no longer returns disappear.
                        systemDmn.Instance.MIAreaDiagnosisDic = remoteMIAreaDiagDict;
                    }

                    string strFileSaveDiagList = AppDomain.CurrentDomain.BaseDirectory + "MIAreaDiagnosis.json";
                    if (File.Exists(strFileSaveDiagList))
                    {
                        File.Delete(strFileSaveDiagList);
                    }
                    JsonHelper.SaveObjectToFile(strFileSaveDiagList, remoteMIAreaDiagDict);
                }
            }
            catch (Exception ex)
            {
                BusinessLog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void GetDiagPinYin(Diagnosis remote)
        {
            // Unlike the merge in DoItOnce, this fills each spelling only when it is empty, so
            // values already supplied by the server are kept.
            if (String.IsNullOrEmpty(remote.pinyin))
            {
                remote.pinyin = Common.Tools.PinyingHelper.GetInitials(remote.name);
            }
            if (String.IsNullOrEmpty(remote.allspell))
            {
                remote.allspell = Common.Tools.PinyingHelper.GetAllSpell(remote.name);
            }
        }
        private string CombineOssUrl(string endingPoint, string bucketName, string key)
        {
            int index = endingPoint.IndexOf(':');
            return string.Format("{0}{1}.{2}/{3}", new object[]{
                endingPoint.Substring(0,index+3),
                bucketName ,
                endingPoint.Substring(index+3,endingPoint.Length-index-3),
                key});
        }
        public void DoCheck()
        {
            // Counts one-second waits. A pass runs when the count passes 10, so about every eleven
            // seconds plus the time the pass itself takes.
            int iWait = 0;

            if (fileConfig == null)
            {
                fileConfig = ConfigHelper.GetFileServerConfig();
            }

            while (bCheck)
            {
                try
                {
                    // Cleared before every wait, so IsUploadedVideo reads false from here until
                    // the next pass's video section has finished.
                    checkedVideo = false;

                    // Returns after one second, or at once when StopCheck sets the event.
                    autoEvent.WaitOne(1000);

                    iWait++;

                    if (iWait > 10)
                    {
                        iWait = 0;

                        // The counter is already reset, so a user who is not logged in is checked
                        // again only after another eleven waits.
                        if (!StatusInfoDmn.Instance.isLogin)
                        {
                            continue;
                        }

                        //业务相关数据
                        DoItOnce();

                        // Read again on every pass and used for recordings and pictures. A port
                        // that fails to convert throws into the outer catch, which skips the rest
                        // of the pass.
                        string strFileServerAddr = ConfigHelper.GetXmlConfig("NetConfig.xml", "FileServerAddr");
                        int iFileServerPort = Convert.ToInt32(ConfigHelper.GetXmlConfig("NetConfig.xml", "FileServerPort"));

                        //录音
                        UserLog.GetLog().WriteLog("FileChecker", "扫描录音文件");
                        try
                        {

                            // Recordings, pictures and most JSON records are retried only while no
                            // business is in progress. The video section uses the IsTalk test
                            // instead.
                            if (!StatusInfoDmn.Instance.IsInBusiness)
                            {
                                // This GetFiles overload does not check that the folder exists. A
                                // missing TempMp3 makes it return null, and the Count access then
                                // lands in the empty catch below, so recordings are skipped
                                // without a log entry.
                                var fileList = GetFiles(AppDomain.CurrentDomain.BaseDirectory + "TempMp3", new List<string>() { ".mp3", ".aac" });
                                for (int i = 0; i < fileList.Count; i++)
                                {
                                    int busiType = -1;
                                    long busiId = -1;
                                    string fileName = "";
                                    string fullFileName = "";
                                    try
                                    {
                                        var index = fileList[i].LastIndexOf('\\');
                                        // A name must have exactly three parts:
                                        // busiType_busiId_name. "1_456_rec.mp3" gives busiType 1,
                                        // busiId 456 and fileName rec.mp3. Names with more
                                        // underscores, and ids outside int range, are skipped.
                                        var vals = fileList[i].Substring(index + 1, fileList[i].Length - index - 1).Split('_');
                                        if (vals == null || vals.Length != 3)
                                        {
                                            continue;
                                        }
                                        busiType = Convert.ToInt32(vals[0]);
                                        busiId = Convert.ToInt32(vals[1]);
                                        fileName = vals[2];
                                        fullFileName = fileList[i];
                                    }
                                    catch (Exception ex)
                                    {
                                        continue;
                                    }
                                    // A recording that failed once is skipped for the rest of this
                                    // instance's life, since these path entries are never removed.
                                    if (errFileList.Contains(fullFileName))
                                    {
                                        continue;
                                    }
                                    if (busiId == -1 || fileName.Length == 0)
                                    {
                                        continue;
                                    }
                                    bool bUploadSuc = false;
                                    string uploadFileName = "";
                                    // The object key is
                                    // [audioDirectory]yyyy/MM/dd/busiId-fileName, dated from
                                    // systemDmn.Instance.DateTimeNow at upload time. For busiId
                                    // 456 and rec.mp3 it ends in yyyy/MM/dd/456-rec.mp3.
                                    // audioDirectory is prepended with no separator added.
                                    if (ossFileConfig != null)
                                    {
                                        string key = "";
                                        var dateString = systemDmn.Instance.DateTimeNow.ToString("yyyy-MM-dd");
                                        dateString = dateString.Replace("-", "/");
                                        if (!String.IsNullOrEmpty(ossFileConfig.audioDirectory))
                                        {
                                            key = ossFileConfig.audioDirectory + dateString + "/" + busiId + "-" + fileName;
                                        }
                                        else
                                        {
                                            key = dateString + "/" + busiId + "-" + fileName;
                                        }

                                        bUploadSuc = OssSdk.GetInstance().UploadFile(ossFileConfig.bucketName, key, fullFileName, systemDmn.Instance.DateTimeNow);

                                        if (bUploadSuc)
                                        {
                                            uploadFileName = CombineOssUrl(ossFileConfig.endingPoint, ossFileConfig.bucketName, key);
                                        }
                                    }
                                    else
                                    {
                                        // The native call writes the stored file id into a
                                        // 128-byte unmanaged buffer as an ANSI string. It is read
                                        // after a successful upload, and the buffer is freed
                                        // either way.
                                        IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
                                        bUploadSuc = (FdfsSdk.fdfs_upload_file(strFileServerAddr, iFileServerPort, fullFileName, ptr, false) == 0);

                                        if (bUploadSuc)
                                        {
                                            uploadFileName = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptr);
                                        }
                                        System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                                    }

                                    // On failure, the path is recorded and the throw leaves the
                                    // recording loop, so the remaining recordings wait for the
                                    // next pass.
                                    if (!bUploadSuc)//文件不存在0:上传文件成功 -:文件不存在
                                    {
                                        if (!errFileList.Contains(fullFileName))
                                        {
                                            errFileList.Add(fullFileName);
                                        }
                                        throw new Exception("上传录音失败,文件服务器错误");
                                    }
                                    int iRet = -1;
                                    // The save call depends on busiType: 1 or 9 go to
                                    // appm.UploadAudioPath, 1001 to BravoLorService, and 2 to
                                    // PcUploadAudioPahSafe. Any other type leaves iRet at -1, so
                                    // the recording is uploaded but treated as failed: it is
                                    // marked, kept on disk, and ends the loop.
                                    if (busiType == 1 || busiType == 9)
                                    {
                                        iRet = appm.UploadAudioPath(busiId, uploadFileName);
                                    }
                                    else if (busiType == 1001)
                                    {
                                        iRet = BravoLorService.GetInstance().SaveAudioOnly(busiId, uploadFileName);
                                    }
                                    else if (busiType == 2)
                                    {
                                        iRet = appm.PcUploadAudioPahSafe((int)busiId, uploadFileName, busiType == 7 ? 1 : 0);
                                    }
                                    if (iRet != 0)
                                    {
                                        if (!errFileList.Contains(fullFileName))
                                        {
                                            errFileList.Add(fullFileName);
                                        }
                                        throw new Exception("上传录音失败" + ErrorHandler.GetWebServiceErr(iRet));
                                    }
                                    // The local file is removed only after both the upload and the
                                    // save have succeeded.
                                    File.Delete(fullFileName);
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                        }

                        //图片
                        UserLog.GetLog().WriteLog("FileChecker", "扫描图片文件");
                        try
                        {
                            if (!StatusInfoDmn.Instance.IsInBusiness)
                            {
                                // Each subfolder of TempPres holds the pictures of one business,
                                // and the folder's name is the busiId. A missing TempPres throws
                                // into the empty catch below.
                                var dirList = Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory + "TempPres");
                                foreach (var item in dirList)
                                {
                                    // Because GetFiles matches by IndexOf, this pattern string
                                    // accepts .jpg, .png and .bmp, and also files with no
                                    // extension.
                                    var fileList = GetFiles(item, ".jpg|.png|.bmp");
                                    if (fileList.Count == 0)
                                    {
                                        continue;
                                    }
                                    int busiId = -1;
                                    List<string> filesAfterUpload = new List<string>();
                                    for (int i = 0; i < fileList.Count; i++)
                                    {
                                        try
                                        {
                                            string[] paraArry = fileList[i].Split('\\');
                                            // The busiId is the name of the parent folder: for
                                            // ...\TempPres\456\a.jpg it is 456. A name that is not
                                            // a number skips that file.
                                            busiId = Convert.ToInt32(paraArry[paraArry.Length - 2]);
                                        }
                                        catch (Exception ex)
                                        {
                                            continue;
                                        }
                                        // Picture failures are keyed by busiId string, so a single
                                        // failed upload blocks that business's whole folder, and
                                        // its cached JSON, for the rest of this instance.
                                        if (errFileList.Contains(busiId.ToString()))
                                        {
                                            continue;
                                        }
                                        if (busiId == -1)
                                        {
                                            continue;
                                        }

                                        IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
                                        int nRet = FdfsSdk.fdfs_upload_file(strFileServerAddr, iFileServerPort, fileList[i], ptr, false);
                                        // On a failed upload, the id is marked and the throw
                                        // abandons this folder and every later folder for this
                                        // pass.
                                        if (nRet != 0)//文件不存在0:上传文件成功 -:文件不存在
                                        {
                                            if (!errFileList.Contains(busiId.ToString()))
                                            {
                                                errFileList.Add(busiId.ToString());
                                            }
                                            throw new Exception("上传图片失败,文件服务器错误" + nRet.ToString());
                                        }
                                        string strRet = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptr);
                                        filesAfterUpload.Add(strRet);
                                        System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                                        // Each picture is deleted right after its own upload,
                                        // before the list of returned ids has been saved.
                                        File.Delete(fileList[i]);
                                    }
                                    // Every picture was skipped (its business failed earlier): the
                                    // folder and its pictures stay.
                                    if (filesAfterUpload.Count == 0)
                                    {
                                        continue;
                                    }
                                    //删除图片目录
                                    Directory.Delete(item, true);
                                    // By this point the folder has already been deleted. If the
                                    // save fails, the returned ids are kept only in the
                                    // TempPres\busiId.json cache written below.
                                    int iRet = appm.UploadPicturePath(busiId, filesAfterUpload);
                                    if (iRet != 0)
                                    {
                                        if (!errFileList.Contains(busiId.ToString()))
                                        {
                                            errFileList.Add(busiId.ToString());
                                        }

                                        //缓存filesAfterUpload
                                        JsonHelper.SaveObjectToFile("TempPres\\" + busiId.ToString() + ".json", filesAfterUpload);

                                        throw new Exception("上传图片失败" + ErrorHandler.GetWebServiceErr(iRet));
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                        //图片
                        UserLog.GetLog().WriteLog("FileChecker", " 扫描图片json文件");
                        try
                        {
                            if (!StatusInfoDmn.Instance.IsInBusiness)
                            {
                                // Retries saves whose pictures are already uploaded. The stem of
                                // each JSON file is the busiId, and its content is the list of
                                // stored ids.
                                var fileList = GetFiles(AppDomain.CurrentDomain.BaseDirectory + "TempPres", ".json");
                                for (int i = 0; i < fileList.Count; i++)
                                {
                                    int busiId = -1;
                                    try
                                    {
                                        busiId = Convert.ToInt32(Path.GetFileNameWithoutExtension(fileList[i]));
                                    }
                                    catch (Exception ex)
                                    {
                                        continue;
                                    }
                                    if (errFileList.Contains(busiId.ToString()))
                                    {
                                        continue;
                                    }
                                    List<string> filesAfterUpload = null;
                                    JsonHelper.ReadObjectFromFile(fileList[i], ref filesAfterUpload);
                                    // An empty or unreadable cache throws and ends this section
                                    // for the pass without marking the id, so the same file stops
                                    // the section again on every pass.
                                    if (filesAfterUpload == null || filesAfterUpload.Count == 0)
                                    {
                                        throw new Exception("json文件没有数据");
                                    }
                                    int iRet = appm.UploadPicturePath(busiId, filesAfterUpload);
                                    if (iRet != 0)
                                    {
                                        if (!errFileList.Contains(busiId.ToString()))
                                        {
                                            errFileList.Add(busiId.ToString());
                                        }
                                        throw new Exception("上传图片失败" + ErrorHandler.GetWebServiceErr(iRet));
                                    }
                                    // Deleted only after UploadPicturePath returns 0.
                                    File.Delete(fileList[i]);

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                        //业务 
                        UserLog.GetLog().WriteLog("FileChecker", "扫描业务json文件");
                        try
                        {
                            if (!StatusInfoDmn.Instance.IsInBusiness)
                            {
                                // Cached EndBusiness calls. Each file is named busiId.json and
                                // holds a list of strings, read by position.
                                var fileList = GetFiles(AppDomain.CurrentDomain.BaseDirectory + "TempBusi", ".json");
                                for (int i = 0; i < fileList.Count; i++)
                                {
                                    int busiId = -1;
                                    try
                                    {
                                        busiId = Convert.ToInt32(Path.GetFileNameWithoutExtension(fileList[i]));
                                    }
                                    catch (Exception ex)
                                    {
                                        continue;
                                    }
                                    if (errFileList.Contains(busiId.ToString()))
                                    {
                                        continue;
                                    }
                                    List<string> busiData = null;
                                    JsonHelper.ReadObjectFromFile(fileList[i], ref busiData);
                                    // At least 5 entries are needed for positional arguments 0–4.
                                    // Entry 5 (consultType) is read as an int, entry 7 (custID) is
                                    // the sfz and entry 8 is IntHospitalDiagnose, each when present.
                                    if (busiData == null || busiData.Count < 5)
                                    {
                                        throw new Exception("json文件数据异常");
                                    }
                                    int signalPay = -1;
                                    try
                                    {
                                        // Entry 8 is optional. When it is missing, empty or not a
                                        // number, signalPay stays -1.
                                        if (busiData.Count > 8 && !String.IsNullOrEmpty(busiData[8]))
                                        {
                                            signalPay = Convert.ToInt32(busiData[8]);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                    // Entries 0 to 4 go through as strings, entry 5 as an int (0
                                    // when absent) and entry 7 as a string ("" when absent); entry
                                    // 6 is not read. A non-numeric entry 5 throws before the call,
                                    // ending this section without marking the id, so it is retried
                                    // on the next pass.
                                    int iRet = appm.EndBusiness(busiId, busiData[0], busiData[1], busiData[2], busiData[3], busiData[4], busiData.Count >= 6 ? Convert.ToInt32(busiData[5]) : 0, busiData.Count >= 8 ? busiData[7] : "", signalPay);//缓存文件不提供药师评价、单条处方标记类型
                                    if (iRet != 0)
                                    {
                                        if (!errFileList.Contains(busiId.ToString()))
                                        {
                                            errFileList.Add(busiId.ToString());
                                        }
                                        throw new Exception("重传业务记录失败" + ErrorHandler.GetWebServiceErr(iRet));
                                    }
                                    // Its result is not checked: once EndBusiness has succeeded,
                                    // the file is deleted whatever this call returns.
                                    appm.UploadBusiSympton(busiId, busiData[3], busiData[4]);//诊断记录单独接口缓存，防止上述方法已传值而未删除文件，造成重复诊断问题，如老版PC，微网
                                    File.Delete(fileList[i]);

                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }

                        //业务诊断
                        UserLog.GetLog().WriteLog("FileChecker", "扫描业务诊断json文件");
                        try
                        {
                            if (!StatusInfoDmn.Instance.IsInBusiness)
                            {
                                // Each file holds at least two strings for
                                // UploadPcBusiSymptonSafe; an optional third is jzjdId, which
                                // defaults to "".
                                var fileList = GetFiles(AppDomain.CurrentDomain.BaseDirectory + "TempSymton", ".json");
                                if (fileList != null)
                                {
                                    for (int i = 0; i < fileList.Count; i++)
                                    {
                                        int busiId = -1;
                                        try
                                        {
                                            busiId = Convert.ToInt32(Path.GetFileNameWithoutExtension(fileList[i]));
                                        }
                                        catch (Exception ex)
                                        {
                                            continue;
                                        }
                                        if (errFileList.Contains(busiId.ToString()))
                                        {
                                            continue;
                                        }
                                        List<string> busiData = null;
                                        JsonHelper.ReadObjectFromFile(fileList[i], ref busiData);
                                        if (busiData == null || busiData.Count < 2)
                                        {
                                            throw new Exception("json文件数据异常");
                                        }
                                        string jzjdId = "";
                                        if (busiData.Count > 2)
                                        {
                                            jzjdId = busiData[2];
                                        }
                                        // A failure marks the busiId, throws, and is logged by the
                                        // catch below. Files after it wait for the next pass.
                                        int iRet = appm.UploadPcBusiSymptonSafe(busiId, busiData[0], busiData[1], jzjdId);
                                        if (iRet != 0)
                                        {
                                            if (!errFileList.Contains(busiId.ToString()))
                                            {
                                                errFileList.Add(busiId.ToString());
                                            }
                                            throw new Exception("重传业务诊断记录失败" + ErrorHandler.GetWebServiceErr(iRet));
                                        }
                                        File.Delete(fileList[i]);
                                    }
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            BusinessLog.GetLog().WriteLog("重传业务诊断记录失败", ex);
                        }

                        //业务医生建议
                        UserLog.GetLog().WriteLog("FileChecker", "扫描业务医生建议json文件");
                        try
                        {
                            if (!StatusInfoDmn.Instance.IsInBusiness)
                            {
                                // Each file needs at least one string, the advice text passed to
                                // UploadBusiAdvice. Any entries after it are ignored.
                                var fileList = GetFiles(AppDomain.CurrentDomain.BaseDirectory + "TempAdvice", ".json");
                                if (fileList != null)
                                {
                                    for (int i = 0; i < fileList.Count; i++)
                                    {
                                        int busiId = -1;
                                        try
                                        {
                                            busiId = Convert.ToInt32(Path.GetFileNameWithoutExtension(fileList[i]));
                                        }
                                        catch (Exception ex)
                                        {
                                            continue;
                                        }
                                        if (errFileList.Contains(busiId.ToString()))
                                        {
                                            continue;
                                        }
                                        List<string> busiData = null;
                                        JsonHelper.ReadObjectFromFile(fileList[i], ref busiData);
                                        if (busiData == null || busiData.Count < 1)
                                        {
                                            throw new Exception("json文件数据异常");
                                        }

                                        int iRet = appm.UploadBusiAdvice(busiId, busiData[0]);
                                        if (iRet != 0)
                                        {
                                            if (!errFileList.Contains(busiId.ToString()))
                                            {
                                                errFileList.Add(busiId.ToString());
                                            }
                                            throw new Exception("重传业务医生建议记录失败" + ErrorHandler.GetWebServiceErr(iRet));
                                        }
                                        File.Delete(fileList[i]);
                                    }
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            BusinessLog.GetLog().WriteLog("重传业务医生建议记录失败", ex);
                        }

                        //业务用户信息 微网
                        UserLog.GetLog().WriteLog("FileChecker", "扫描微信业务用户信息json文件");
                        try
                        {
                            if (!StatusInfoDmn.Instance.IsInBusiness)
                            {
                                // Needs at least five strings. Entry 3 is converted to int and
                                // entry 4 to double, so a value that does not convert throws and
                                // ends this section without marking the id.
                                var fileList = GetFiles(AppDomain.CurrentDomain.BaseDirectory + "TempUserInfo", ".json");
                                if (fileList != null)
                                {
                                    for (int i = 0; i < fileList.Count; i++)
                                    {
                                        int busiId = -1;
                                        try
                                        {
                                            busiId = Convert.ToInt32(Path.GetFileNameWithoutExtension(fileList[i]));
                                        }
                                        catch (Exception ex)
                                        {
                                            continue;
                                        }
                                        if (errFileList.Contains(busiId.ToString()))
                                        {
                                            continue;
                                        }
                                        List<string> busiData = null;
                                        JsonHelper.ReadObjectFromFile(fileList[i], ref busiData);
                                        if (busiData == null || busiData.Count < 5)
                                        {
                                            throw new Exception("json文件数据异常");
                                        }

                                        int iRet = appm.UploadBusiUserInfo(busiId, busiData[0], busiData[1], busiData[2], Convert.ToInt32(busiData[3]), Convert.ToDouble(busiData[4]));
                                        if (iRet != 0)
                                        {
                                            if (!errFileList.Contains(busiId.ToString()))
                                            {
                                                errFileList.Add(busiId.ToString());
                                            }
                                            throw new Exception("重传微信业务用户信息记录失败" + ErrorHandler.GetWebServiceErr(iRet));
                                        }
                                        File.Delete(fileList[i]);
                                    }
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            BusinessLog.GetLog().WriteLog("重传PC业务用户信息记录失败", ex);
                        }

                        //业务用户信息 pc
                        UserLog.GetLog().WriteLog("FileChecker", "扫描PC业务用户信息json文件");
                        try
                        {
                            if (!StatusInfoDmn.Instance.IsInBusiness)
                            {
                                // Needs at least nine strings. Entries 3, 6, 7 and 8 are converted
                                // to int and entry 4 to double before UploadPcBusiUserInfoSafe is
                                // called.
                                var fileList = GetFiles(AppDomain.CurrentDomain.BaseDirectory + "TempPcUserInfo", ".json");
                                if (fileList != null)
                                {
                                    for (int i = 0; i < fileList.Count; i++)
                                    {
                                        int busiId = -1;
                                        try
                                        {
                                            busiId = Convert.ToInt32(Path.GetFileNameWithoutExtension(fileList[i]));
                                        }
                                        catch (Exception ex)
                                        {
                                            continue;
                                        }
                                        if (errFileList.Contains(busiId.ToString()))
                                        {
                                            continue;
                                        }

                                        List<string> busiData = null;
                                        JsonHelper.ReadObjectFromFile(fileList[i], ref busiData);
                                        if (busiData == null || busiData.Count < 9)
                                        {
                                            throw new Exception("json文件数据异常");
                                        }

                                        int iRet = appm.UploadPcBusiUserInfoSafe(busiId, busiData[0], busiData[1], busiData[2], Convert.ToInt32(busiData[3]), Convert.ToDouble(busiData[4]), busiData[5], Convert.ToInt32(busiData[6]), Convert.ToInt32(busiData[7]), Convert.ToInt32(busiData[8]));
                                        if (iRet != 0)
                                        {
                                            if (!errFileList.Contains(busiId.ToString()))
                                            {
                                                errFileList.Add(busiId.ToString());
                                            }
                                            throw new Exception("重传PC业务用户信息记录失败" + ErrorHandler.GetWebServiceErr(iRet));
                                        }
                                        File.Delete(fileList[i]);
                                    }
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            BusinessLog.GetLog().WriteLog("重传PC业务用户信息记录失败", ex);
                        }

                        //视频
                        UserLog.GetLog().WriteLog("FileChecker", "扫描视频文件");
                        #region 传视频 改成传mp4,阿里支持mp4,且移动端生成mp4文件,处理方便
                        try
                        {
                            // Videos are sent only when no talk is in progress and the current
                            // time falls in an allowed window. The loop condition below checks
                            // IsTalk again before each file, so a talk that starts mid-pass stops
                            // the remaining files.
                            if (!StatusInfoDmn.Instance.IsTalk() && IsUploadVideoTime())
                            {

                                var fileList = GetFiles(AppDomain.CurrentDomain.BaseDirectory + "TempVideo", ".mp4");
                                failedVideoContinuous = 0;

                                for (int i = 0; i < fileList.Count && !StatusInfoDmn.Instance.IsTalk(); i++)
                                {
                                    int busiType = -1;
                                    long busiId = -1;
                                    DateTime dt = DateTime.Now;
                                    string fileName = "";
                                    string fullFileName = "";
                                    try
                                    {
                                        var index = fileList[i].LastIndexOf('\\');
                                        var vals = fileList[i].Substring(index + 1, fileList[i].Length - index - 1).Split('_');

                                        // A bare name such as 123.mp4 has one part. It is renamed
                                        // to 2_123_yyyyMMdd_y-M-d-H-m-s.mp4 with busiType 2, and
                                        // i-- followed by the loop's increment revisits the same
                                        // index under the new four-part name. A stem that is not a
                                        // number, or a failed move, skips the file.
                                        if (vals.Length == 1)//未保存过视频信息
                                        {
                                            try
                                            {
                                                string busiIdStr = Path.GetFileNameWithoutExtension(vals[0]);

                                                busiType = 2;

                                                if (!long.TryParse(busiIdStr, out busiId))
                                                {
                                                    continue;
                                                }
                                                index = fileList[i].LastIndexOf('\\');
                                                string strUploadedFileName = fileList[i].Substring(0, index + 1) + "2_" + busiId.ToString() + "_" + DateTime.Now.ToString("yyyyMMdd") + "_" + DateTime.Now.ToString("y-M-d-H-m-s") + ".mp4";
                                                File.Move(fileList[i], strUploadedFileName);
                                                fileList[i] = strUploadedFileName;
                                                i--;
                                                continue;
                                            }
                                            catch
                                            {
                                                continue;
                                            }


                                        }
                                        else if (vals != null && vals.Length >= 3)
                                        {
                                            busiType = Convert.ToInt32(vals[0]);
                                            busiId = Convert.ToInt64(vals[1]);

                                            if (vals.Length == 3)
                                            {
                                                fileName = vals[2];
                                            }
                                            else if (vals.Length == 4)
                                            {
                                                try
                                                {
                                                    dt = DateTime.ParseExact(vals[2], "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);
                                                }
                                                catch { }
                                                fileName = vals[3];
                                            }
                                            fullFileName = fileList[i];
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        continue;
                                    }
                                    // A failed video is skipped once, with its mark removed, and
                                    // tried again on the pass after that, so failures are retried
                                    // every second pass.
                                    if (errFileList.Contains(fullFileName))
                                    {
                                        errFileList.Remove(fullFileName);
                                        continue;
                                    }
                                    if (busiId == -1 || fileName.Length == 0)
                                    {
                                        continue;
                                    }

                                    try
                                    {
                                        uploadingVideo = true;
                                        currentVideoName = fileName;
                                        // busiType 1001 always takes the direct branch. Every
                                        // other type goes to the centralized server whenever that
                                        // server is configured.
                                        CentralizedServerConfig currentCentralizedServerConfig = centralizedServerConfig;
                                        if (busiType == 1001)
                                        {
                                            currentCentralizedServerConfig = null;
                                        }
                                        if (currentCentralizedServerConfig == null)
                                        {
                                            string resultPath = "";
                                            if (ossFileConfig != null)
                                            {
                                                string key = "";
                                                // The date folder comes from the name's date part
                                                // when there is one, so a re-sent video lands under
                                                // its original day. For 2_123_yyyyMMdd_x.mp4 the key
                                                // ends in yyyy/MM/dd/123-x.mp4.
                                                var dateString = dt.ToString("yyyy-MM-dd");
                                                dateString = dateString.Replace("-", "/");
                                                BusinessLog.GetLog().WriteLog(string.Format("dateString:,{0}", dateString));

                                                if (!String.IsNullOrEmpty(ossFileConfig.videoDirectory))
                                                {
                                                    key = ossFileConfig.videoDirectory + dateString + "/" + busiId + "-" + fileName;
                                                }
                                                else
                                                {
                                                    key = dateString + "/" + busiId + "-" + fileName;
                                                }
                                                // -1 is a failure: the path is marked and counted. 1
                                                // is an interruption: the file is neither marked nor
                                                // counted and is kept, so it is retried on the next
                                                // pass. Any other value is taken as success.
                                                int iRet = OssSdk.GetInstance().MultiPartUploadFile(ossFileConfig.bucketName, key, fullFileName, systemDmn.Instance.DateTimeNow);


                                                if (iRet == -1)
                                                {
                                                    if (!errFileList.Contains(fullFileName))
                                                    {
                                                        errFileList.Add(fullFileName);
                                                    }
                                                    BusinessLog.GetLog().WriteLog("上传视频失败,阿里云OSS服务器错误");
                                                    failedVideoContinuous++;
                                                    continue;
                                                }
                                                if (iRet == 1)
                                                {
                                                    BusinessLog.GetLog().WriteLog("FileChecker 业务原因中断上传");
                                                    continue;
                                                }

                                                resultPath = CombineOssUrl(ossFileConfig.endingPoint, ossFileConfig.bucketName, key);
                                            }
                                            else
                                            {
                                                IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(128);
                                                int nRet = FdfsSdk.fdfs_upload_file(fileConfig.ipaddr, fileConfig.port, fullFileName, ptr, false);
                                                if (nRet != 0)//文件不存在0:上传文件成功 -:文件不存在
                                                {
                                                    if (!errFileList.Contains(fullFileName))
                                                    {
                                                        errFileList.Add(fullFileName);
                                                    }
                                                    BusinessLog.GetLog().WriteLog("上传视频失败,文件服务器错误" + nRet.ToString());
                                                    failedVideoContinuous++;
                                                    continue;

                                                }
                                                string strResult = System.Runtime.InteropServices.Marshal.PtrToStringAnsi(ptr);
                                                resultPath = string.Format("http://{0}:{1}/{2}", fileConfig.ipaddr, fileConfig.downPort, strResult);
                                            }

                                            int iRetSave = -1;
                                            // An empty path is logged and the file kept, without a
                                            // mark or a failure count, so it is tried again on the
                                            // next pass.
                                            if (!String.IsNullOrEmpty(resultPath))
                                            {
                                                // Unlike recordings, every type other than 1, 9 and
                                                // 1001 is saved through PcUploadVideoPathSafe.
                                                if (busiType == 1 || busiType == 9)
                                                {
                                                    iRetSave = appm.UploadVideoPath(busiId, resultPath);
                                                }
                                                else if (busiType == 1001)
                                                {
                                                    iRetSave = BravoLorService.GetInstance().SaveVideoOnly(busiId, resultPath);
                                                }
                                                else
                                                {
                                                    iRetSave = appm.PcUploadVideoPathSafe(busiId, resultPath, busiType == 7 ? 1 : 0);
                                                }

                                                if (iRetSave != 0)
                                                {
                                                    if (!errFileList.Contains(fullFileName))
                                                    {
                                                        errFileList.Add(fullFileName);
                                                    }
                                                    BusinessLog.GetLog().WriteLog("上传视频失败" + ErrorHandler.GetWebServiceErr(iRetSave));
                                                    failedVideoContinuous++;
                                                    continue;
                                                }
                                                BusinessLog.GetLog().WriteLog(string.Format("上传视频文件成功，业务id：{0}，本地文件名：{1}，上传后文件名：{2}", busiId, fullFileName, resultPath));
                                                failedVideoContinuous = 0;
                                            }
                                            else
                                            {
                                                BusinessLog.GetLog().WriteLog(string.Format("上传视频{0}失败,生成文件id失败", fullFileName));
                                                continue;
                                            }
                                            File.Delete(fullFileName);
                                            BusinessLog.GetLog().WriteLog(string.Format("删除视频文件成功，文件名：{0}。", fullFileName));
                                        }
                                        else//上传视频到中转服务器，等待补录服务来转存中台和oss
                                        {
                                            // This branch uploads the file and saves no path. The
                                            // file is deleted after a successful upload.
                                            int iRetCentralized = FdfsSdk.fdfs_upload_file_1(centralizedServerConfig.ipaddr, centralizedServerConfig.port, fullFileName);
                                            if (iRetCentralized != 0)//文件不存在0:上传文件成功 -:文件不存在
                                            {
                                                if (!errFileList.Contains(fullFileName))
                                                {
                                                    errFileList.Add(fullFileName);
                                                }

                                                BusinessLog.GetLog().WriteLog(string.Format("上传视频{0}失败,集中存储文件服务器错误 {1}", fullFileName, iRetCentralized.ToString()));
                                                failedVideoContinuous++;
                                                continue;
                                            }
                                            BusinessLog.GetLog().WriteLog(string.Format("上传视频到中转服务器成功，业务id：{0}，本地文件名：{1}", busiId, fullFileName));
                                            failedVideoContinuous = 0;

                                            File.Delete(fullFileName);
                                            BusinessLog.GetLog().WriteLog(string.Format("删除视频文件成功，文件名：{0}。", fullFileName));
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        BusinessLog.GetLog().WriteLog("上传视频文件失败", ex);
                                    }
                                    finally
                                    {
                                        // This finally also runs on each continue inside the try,
                                        // so the flag is cleared and UploadOneVideoCall fires once
                                        // for every video that reached the try.
                                        uploadingVideo = false;
                                        UploadOneVideoCall?.Invoke();
                                    }

                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            BusinessLog.GetLog().WriteLog("上传视频文件失败", ex);
                        }
                        finally
                        {
                            // Runs on every pass that reaches the video section, including passes
                            // that skipped it because of a talk or the time window, so
                            // UploadAllVideoCall fires each such pass.
                            checkedVideo = true;
                            uploadingVideo = false;
                            UploadAllVideoCall?.Invoke();
                        }
                        #endregion

                        //药品json缓存文件
                        UserLog.GetLog().WriteLog("FileChecker", "扫描药品推荐json文件");
                        try
                        {
                            if (!StatusInfoDmn.Instance.IsInBusiness)
                            {

                                // Stems are busiType_busiId. A stem without an underscore throws,
                                // ending this section for the pass. DoUploadLocalRecommand catches
                                // its own errors, so a failed upload keeps its file without
                                // stopping the loop.
                                var fileList = GetFiles(AppDomain.CurrentDomain.BaseDirectory + "TempRecommand", ".json");
                                for (int i = 0; i < fileList.Count; i++)
                                {
                                    var fileNames = Path.GetFileNameWithoutExtension(fileList[i]).Split('_');
                                    DrugRecommandCach busiData = null;
                                    JsonHelper.ReadObjectFromFile(fileList[i], ref busiData);
                                    this.DoUploadLocalRecommand(Convert.ToInt64(fileNames[1]), Convert.ToInt32(fileNames[0]), busiData, fileList[i]);
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            BusinessLog.GetLog().WriteLog("重传药品json文件失败", ex);
                        }

                        //药搭档json缓存文件
                        UserLog.GetLog().WriteLog("FileChecker", "扫描用药搭档json文件");
                        try
                        {
                            if (!StatusInfoDmn.Instance.IsInBusiness)
                            {
                                // The stem is the busiId. The full path is deleted after
                                // DoUploadLocalPartners returns; that method reports no result.
                                var fileList = GetFiles(AppDomain.CurrentDomain.BaseDirectory + "TempPartner", ".json");
                                for (int i = 0; i < fileList.Count; i++)
                                {
                                    var fileNames = Path.GetFileNameWithoutExtension(fileList[i]).Split('_');
                                    PartnerRecommandCach busiData = null;
                                    JsonHelper.ReadObjectFromFile(fileList[i], ref busiData);
                                    this.DoUploadLocalPartners(Convert.ToInt64(fileNames[0]), busiData);
                                    File.Delete(fileList[i]);
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            BusinessLog.GetLog().WriteLog("重传用药搭档json文件失败", ex);
                        }

                        //电子处方图片和保存
                        UserLog.GetLog().WriteLog("FileChecker", "扫描电子处方文件");
                        try
                        {
                            // Also skipped during a hospital business. JSON caches of URLs that
                            // are already uploaded are saved first, then pending screenshots are
                            // uploaded.
                            if (!StatusInfoDmn.Instance.IsInBusiness && !StatusInfoDmn.Instance.isInHisBusiness)
                            {
                                //保存已上传好的地址
                                var fileList = GetFiles(AppDomain.CurrentDomain.BaseDirectory + "TempElectPres", ".json");
                                for (int i = 0; i < fileList.Count; i++)
                                {
                                    // Each JSON file is named busiId.json and keyed by its full
                                    // path. A name that is not a number throws and ends the whole
                                    // section, including the screenshot part, until the next pass.
                                    if (!errFileList.Contains(fileList[i]))
                                    {
                                        long busiId = Convert.ToInt64(Path.GetFileNameWithoutExtension(fileList[i]));
                                        ElectPresCach busiData = null;
                                        JsonHelper.ReadObjectFromFile(fileList[i], ref busiData);
                                        int busiType = busiData.busiType;
                                        int iRet = -1;
                                        if (busiType == 10)
                                        {
                                            iRet = appm.UploadOnlineElecPres(busiId, busiData.fileUrl);
                                        }
                                        else
                                        {
                                            iRet = appm.UploadElecPres(busiId, busiData.fileUrl);
                                        }
                                        // -29 is treated like success, and the cache is deleted.
                                        // Any other result marks the path, so the cache is skipped
                                        // for the rest of this instance.
                                        if (iRet == 0 || iRet == -29)
                                        {
                                            File.Delete(fileList[i]);
                                        }
                                        else
                                        {
                                            if (!errFileList.Contains(fileList[i]))
                                            {
                                                errFileList.Add(fileList[i]);
                                            }
                                        }

                                    }
                                }


                                //上传图片
                                var fileList1 = GetFiles(AppDomain.CurrentDomain.BaseDirectory + "TempElectPres", ".jpg");
                                for (int i = 0; i < fileList1.Count; i++)
                                {
                                    if (!errFileList.Contains(fileList1[i]))
                                    {
                                        //业务类型_业务id_index，其中业务类型缺省值0，后续电子处方识别板块，区分医院电子处方和夫妻店电子处方使用
                                        string[] arrName = Path.GetFileNameWithoutExtension(fileList1[i]).Split('_');
                                        int busiType = 0;
                                        long busiId = -1;
                                        try
                                        {
                                            // A name with at least two parts gives busiType and
                                            // busiId; a single part is taken as the busiId with
                                            // busiType 0. A name that does not parse deletes the
                                            // file and leaves busiId at -1, so the upload below is
                                            // skipped.
                                            if (arrName.Length >= 2)
                                            {
                                                busiType = Convert.ToInt32(arrName[0]);
                                                busiId = Convert.ToInt64(arrName[1]);
                                            }
                                            else
                                            {
                                                busiId = Convert.ToInt64(arrName[0]);
                                            }
                                        }
                                        catch
                                        {
                                            try
                                            {
                                                File.Delete(fileList1[i]);
                                            }
                                            catch
                                            {

                                            }
                                        }

                                        // Screenshots are uploaded only to object storage. Without
                                        // ossFileConfig they stay on disk.
                                        if (busiId != -1 && ossFileConfig != null)
                                        {
                                            string key = "";
                                            try
                                            {
                                                // The date folder and file time are taken at upload
                                                // time, not from the file, so each attempt produces
                                                // a different key.
                                                DateTime dt = systemDmn.Instance.DateTimeNow;
                                                var dateString = dt.ToString("yyyy-MM-dd");
                                                dateString = dateString.Replace("-", "/");
                                                //busiId_fileTime.jpg fileTime 越新越大，服务器保存图片 越新地址排越前
                                                if (!String.IsNullOrEmpty(ossFileConfig.presDirectory))
                                                {
                                                    key = ossFileConfig.presDirectory + dateString + "/" + busiId + "_" + dt.ToFileTime().ToString() + ".jpg";
                                                }
                                                else
                                                {
                                                    key = dateString + "/" + busiId + "_" + dt.ToFileTime().ToString() + ".jpg";
                                                }

                                                bool bUploadRet = OssSdk.GetInstance().UploadFile(ossFileConfig.bucketName, key, fileList1[i], dt);

                                                // A failed upload keeps the file without marking it,
                                                // so it is retried on every pass.
                                                if (!bUploadRet)
                                                {
                                                    BusinessLog.GetLog().WriteLog("重传传电子处方截图失败,文件服务器错误");
                                                    continue;
                                                }

                                                // The screenshot is deleted before the save call.
                                                // From here on its URL survives only through the
                                                // JSON cache written on failure, which the JSON part
                                                // of this section picks up on a later pass.
                                                File.Delete(fileList1[i]);
                                                int iRet = -1;

                                                // busiType 10 uses the online save only when WeChat
                                                // quick prescription is off. In the JSON retry
                                                // above, busiType 10 always uses the online save.
                                                if (busiType == 10 && !BusinessDmn.Instance.IsWxQuickPres())
                                                {
                                                    iRet = appm.UploadOnlineElecPres(busiId, CombineOssUrl(ossFileConfig.endingPoint, ossFileConfig.bucketName, key));
                                                }
                                                else
                                                {
                                                    iRet = appm.UploadElecPres(busiId, CombineOssUrl(ossFileConfig.endingPoint, ossFileConfig.bucketName, key));
                                                }
                                                if (iRet != 0 && iRet != -29)
                                                {
                                                    string strCacheFileName = "TempElectPres\\" + busiId + ".json";
                                                    ElectPresCach info = new ElectPresCach();
                                                    info.busiId = busiId;
                                                    info.busiType = busiType;
                                                    info.fileUrl = CombineOssUrl(ossFileConfig.endingPoint, ossFileConfig.bucketName, key);
                                                    JsonHelper.SaveObjectToFile(strCacheFileName, info);
                                                    CommandLog.GetLog().WriteLog(string.Format("重传传电子处方截图调用保存接口失败，但上传阿里云已成功，缓存阿里云地址：{0} 到json文件 {1} 中,busiId {2}", info.fileUrl, strCacheFileName, info.busiId));
                                                }
                                                CommandLog.GetLog().WriteLog(string.Format("重传传电子处方截图成功,busiId {0}", busiId));
                                            }
                                            catch
                                            {
                                                // The cache is written only when a key was built.
                                                // This entry sets no busiType.
                                                if (!String.IsNullOrEmpty(key))
                                                {
                                                    string strCacheFileName = "TempElectPres\\" + busiId + ".json";
                                                    ElectPresCach info = new ElectPresCach();
                                                    info.busiId = busiId;
                                                    info.fileUrl = CombineOssUrl(ossFileConfig.endingPoint, ossFileConfig.bucketName, key);
                                                    JsonHelper.SaveObjectToFile(strCacheFileName, info);
                                                    CommandLog.GetLog().WriteLog(string.Format("重传传电子处方截图出现异常，但上传阿里云已成功，缓存阿里云地址：{0} 到json文件 {1} 中,busiId {2}", info.fileUrl, strCacheFileName, info.busiId));
                                                }
                                            }
                                        }

                                    }
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            BusinessLog.GetLog().WriteLog("重传电子处方文件失败", ex);
                        }

                        //pc日志json缓存文件
                        UserLog.GetLog().WriteLog("FileChecker", "扫描pc日志json文件");
                        try
                        {
                            if (!StatusInfoDmn.Instance.IsInBusiness)
                            {
                                // Each file is named with a number, and the content is a
                                // PcBusiLogParam. Non-numeric names are deleted unsent.
                                var fileList = GetFiles(AppDomain.CurrentDomain.BaseDirectory + "TempPcLog", ".json");
                                if (fileList != null && fileList.Count > 0)
                                {
                                    for (int i = 0; i < fileList.Count; i++)
                                    {
                                        if (!errFileList.Contains(fileList[i]))
                                        {
                                            long temp = -1;
                                            try
                                            {
                                                temp = Convert.ToInt64(Path.GetFileNameWithoutExtension(fileList[i]));
                                            }
                                            catch
                                            {
                                                try
                                                {
                                                    File.Delete(fileList[i]);
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            if (temp != -1)
                                            {

                                                PcBusiLogParam pcBusiLogParam = null;
                                                JsonHelper.ReadObjectFromFile(fileList[i], ref pcBusiLogParam);

                                                int iRet = appm.SavePcBusiLog(pcBusiLogParam);
                                                // A failure is logged and the file kept, without
                                                // marking it, so it is sent again on every pass.
                                                if (iRet != 0)
                                                {
                                                    BusinessLog.GetLog().WriteLog("重传PC日志失败," + ErrorHandler.GetWebServiceErr(iRet));
                                                    continue;
                                                }
                                                File.Delete(fileList[i]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            BusinessLog.GetLog().WriteLog("重传PC日志失败", ex);
                        }

                        //评价
                        UserLog.GetLog().WriteLog("FileChecker", "扫描用户反馈缓存");
                        try
                        {
                            if (!StatusInfoDmn.Instance.IsInBusiness)
                            {
                                var fileList = GetFiles(AppDomain.CurrentDomain.BaseDirectory + "TempEval", ".json");
                                if (fileList != null && fileList.Count > 0)
                                {
                                    foreach (var item in fileList)
                                    {
                                        BusiEvaluationRequest busiData = null;
                                        JsonHelper.ReadObjectFromFile(item, ref busiData);
                                        // type 1 goes through UploadBusiEvaluation; type 2 goes
                                        // through PcUploadBusiEvaluation and then retries
                                        // service-type caches. A file of any other type is deleted
                                        // without being sent. An unreadable file yields null and
                                        // ends this section through the catch below.
                                        if (busiData.type == 1)
                                        {
                                            int iRet = appm.UploadBusiEvaluation(busiData.busiId, busiData.busiType, busiData.rvQuality, busiData.serviceType);
                                            if (iRet != 0)
                                            {
                                                BusinessLog.GetLog().WriteLog(string.Format("重传业务反馈失败(id {0}),", busiData.busiId) + ErrorHandler.GetWebServiceErr(iRet));
                                                continue;
                                            }
                                        }
                                        else if (busiData.type == 2)
                                        {
                                            int iRet = appm.PcUploadBusiEvaluation(busiData.busiId, busiData.busiType, busiData.rvQuality);
                                            if (iRet != 0)
                                            {
                                                BusinessLog.GetLog().WriteLog(string.Format("重传业务反馈失败(id {0}),", busiData.busiId) + ErrorHandler.GetWebServiceErr(iRet));
                                                continue;
                                            }
                                            ReSaveBusiServiceType();
                                        }

                                        File.Delete(item);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            BusinessLog.GetLog().WriteLog("重传业务反馈失败", ex);
                        }

                        //绑定手机号码
                        UserLog.GetLog().WriteLog("FileChecker", "扫描业务手机号码数据");
                        try
                        {
                            if (!StatusInfoDmn.Instance.IsInBusiness)
                            {
                                // The ?. test covers a missing folder, for which GetFiles returns
                                // null.
                                var fileList = GetFiles(AppDomain.CurrentDomain.BaseDirectory + "TempBusiPhone", ".json");
                                for (int i = 0; i < fileList?.Count; i++)
                                {
                                    int busiId = -1;
                                    try
                                    {
                                        busiId = Convert.ToInt32(Path.GetFileNameWithoutExtension(fileList[i]));
                                    }
                                    catch (Exception ex)
                                    {
                                        continue;
                                    }
                                    if (errFileList.Contains(busiId.ToString()))
                                    {
                                        continue;
                                    }
                                    List<string> busiData = null;
                                    JsonHelper.ReadObjectFromFile(fileList[i], ref busiData);
                                    if (busiData == null || busiData.Count == 0)
                                    {
                                        throw new Exception("json文件数据异常");
                                    }
                                    // An empty phone number is simply deleted. A failed binding
                                    // throws without marking the id, ending this section and
                                    // retrying the file on the next pass.
                                    if (!String.IsNullOrEmpty(busiData[0]))
                                    {
                                        int iRet = appm.BindBusinessByPhone(busiId, busiData[0]);
                                        if (iRet != 0)
                                        {
                                            throw new Exception("重传业务记录绑定手机号码失败" + ErrorHandler.GetWebServiceErr(iRet));
                                        }
                                    }
                                    File.Delete(fileList[i]);
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        UserLog.GetLog().WriteLog("FileChecker", "文件循环扫描完成");
                    }
                }
                catch (Exception ex)
                {
                    // Logs any error that escapes a section; the loop then goes back to waiting.
                    BusinessLog.GetLog().WriteLog(ex.ToString());
                }
            }
        }

        private void ReSaveBusiServiceType()
        {
            try
            {
                // Called only after a type-2 evaluation has been saved. It sends cached
                // SaveBusiServiceTypeParam files from TempEval\ServiceEval and deletes each one
                // that is saved.
                if (StatusInfoDmn.Instance.IsInBusiness)
                {
                    return;
                }

                List<string> fileNames = null;
                if (!TryGetFileNames(AppDomain.CurrentDomain.BaseDirectory + @"TempEval\ServiceEval", ".json", ref fileNames))
                {
                    return;
                }
                foreach (var item in fileNames)
                {
                    SaveBusiServiceTypeParam param = null;
                    // An invalid file is skipped but never deleted, so it is read again on each
                    // call.
                    if (!TryGetParamFromFile(item, ref param))
                    {
                        continue;
                    }
                    if (SaveBusiServiceType(param))
                    {
                        File.Delete(item);
                    }
                }
            }
            catch (Exception ex)
            {
                BusinessLog.GetLog().WriteLog("重传业务反馈service失败", ex);
            }
        }

        private bool TryGetFileNames(string directory, string ext, ref List<string> fileNames)
        {
            // Returns false both for a missing folder (GetFiles gives null) and for an empty one.
            fileNames = GetFiles(directory, ext);
            if (fileNames == null || fileNames.Count == 0)
            {
                return false;
            }
            return true;
        }

        private bool TryGetParamFromFile(string fileName, ref SaveBusiServiceTypeParam param)
        {
            JsonHelper.ReadObjectFromFile(fileName, ref param);
            // A file is rejected when it yields no object, a busiId of 0 or an empty serviceType.
            if (param == null || param.busiId == 0 || String.IsNullOrEmpty(param.serviceType))
            {
                return false;
            }
            return true;
        }

        private bool SaveBusiServiceType(SaveBusiServiceTypeParam param)
        {
            // True only when the web service returns 0. Other codes are logged with their text
            // from ErrorHandler.
            int iRet = appm.SaveBusiServiceType(param);
            if (iRet != 0)
            {
                BusinessLog.GetLog().WriteLog(string.Format("重传业务反馈service失败(id {0}),", param.busiId) + ErrorHandler.GetWebServiceErr(iRet));
                return false;
            }
            return true;
        }

        private void DeleteFileByName(String fileName)
        {
            // A missing file is not an error. A failed delete is logged and not rethrown.
            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                    BusinessLog.GetLog().WriteLog(string.Format("删除文件成功，名称:{0}", fileName));
                }
                catch (Exception ex)
                {
                    BusinessLog.GetLog().WriteLog(string.Format("删除文件失败，名称:{0}", fileName), ex);
                }
            }
        }

        //药品json
        private void DoUploadLocalRecommand(Int64 busiId, int busiType, DrugRecommandCach cach, String strFileName = null)
        {
            // DoCheck passes the full path. The relative default
            // TempRecommand\busiType_busiId.json is used only when no name is given.
            if (String.IsNullOrEmpty(strFileName))
            {
                strFileName = "TempRecommand\\" + busiType + "_" + busiId + ".json";
            }

            try
            {
                PelveNo.Instance.WriteLog(string.Format("DoUploadLocalRecommand busiId={0}", busiId), PelveNoTypeEnum.None);
                CommandLog.GetLog().WriteLog(string.Format("DoUploadLocalRecommand busiId={0}", busiId));
                // Empty drug lists and a missing store return without deleting, so the file is
                // read again on the next pass.
                if (cach == null || cach.drugs.Length == 0)
                {
                    return;
                }
                if (cach.store == null)
                {
                    return;
                }
                // The cache is valid only on the day it was written: busiDate must equal today's
                // local date as yyyy-MM-dd. An older cache is deleted unsent.
                if (cach.busiDate == null || cach.busiDate != DateTime.Now.ToString("yyyy-MM-dd"))
                {
                    DeleteFileByName(strFileName);
                    CommandLog.GetLog().WriteLog(string.Format("推荐药品缓存数据超过时限被删除，业务类型：{0}，业务id：{1}", busiType, busiId));
                    return;
                }

                List<DrugDetail> drugs = new List<DrugDetail>();
                List<DTP_DrugDetail> realdrugs = new List<DTP_DrugDetail>();
                
                // Builds two parallel lists from each cached drug: DrugDetail for the normal
                // calls, and DTP_DrugDetail (copied from it, plus approval number, name, company,
                // picture and price) for the DTP call.
                foreach (var item in cach.drugs)
                {
                    DrugDetail drug = new DrugDetail();
                    drug.drugId = item.drugid;
                    drug.chainSellId = item.chainsellid;
                    drug.storeSellId = item.storesellid;
                    drug.drugNum = item.value;
                    drug.dosage = item.dosage;
                    drug.otc = item.otc;
                    drug.spec = item.spec;
                    drug.drugUnit = item.unit;
                    drug.batch = item.batch;
                    drugs.Add(drug);

                    DTP_DrugDetail dtpReal = new DTP_DrugDetail();
                    drug.Copyto<DTP_DrugDetail>(ref dtpReal);
                    dtpReal.apprNumber = item.apprcode;
                    dtpReal.drugName = item.commonName;
                    dtpReal.drugCompay = item.companyName;
                    dtpReal.drugPic = item.picpath;
                    dtpReal.price = item.price;
                    realdrugs.Add(dtpReal);
                }

                int iRet = -1;
                // busiType 1 sends only the store, the drugs and the query type. A drugQueryType
                // that does not parse is sent as 0.
                if (busiType == 1)//收银
                {
                    UploadRecommandParam param = new UploadRecommandParam();
                    param.busiId = busiId;
                    param.storeId = cach.store.storeid;
                    param.storeName = cach.store.cnName;
                    param.drugs = drugs;
                    int drugQueryTypeInt = 0;
                    int.TryParse(cach.drugQueryType, out drugQueryTypeInt);
                    param.drugQueryType = drugQueryTypeInt;
                    iRet = appm.UploadRecommandInfo(param);
                }
                else if (busiType == 9)//微网
                {
                    // The current WeChat quick-prescription setting, not a value in the cache,
                    // chooses between the full PC-style call and UploadRecommandInfoNew.
                    if (BusinessDmn.Instance.IsWxQuickPres())
                    {
                        UploadRecommandParam param = new UploadRecommandParam();
                        param.busiId = busiId;
                        param.storeId = cach.store.storeid;
                        param.storeName = cach.store.cnName;
                        param.remark = cach.remark;
                        param.guoms = cach.guoms;
                        param.presType = cach.presType;
                        param.custName = cach.custName;
                        param.custSex = cach.custSex;
                        param.custAge = cach.custAge;
                        // -1 means unknown and is sent as 0. The UploadRecommandInfoNew branch
                        // below passes monthAge and weight unchanged.
                        param.monthAge = cach.monthAge == -1 ? 0 : cach.monthAge;
                        param.weight = cach.weight == -1 ? 0 : cach.weight;
                        param.syptmFlag = cach.syptmFlag;
                        param.symptom = cach.symptom;
                        param.isOwner = cach.isOwner;
                        int drugQueryTypeInt = 0;
                        int.TryParse(cach.drugQueryType, out drugQueryTypeInt);
                        param.drugQueryType = drugQueryTypeInt;
                        param.drugs = drugs;
                        iRet = appm.PcUploadRecommandInfoSafe(param);
                    }
                    else
                    {
                        CommandLog.GetLog().WriteLog(string.Format("DoUploadLocalRecommand busiData.busiType == 9 call appm.UploadRecommandInfoNew"));
                        UploadRecommandParam param = new UploadRecommandParam();
                        param.busiId = busiId;
                        param.storeId = cach.store.storeid;
                        param.storeName = cach.store.cnName;
                        param.custName = cach.custName;
                        param.custSex = cach.custSex;
                        param.custAge = cach.custAge;
                        param.monthAge = cach.monthAge;
                        param.weight = cach.weight;
                        param.guoms = cach.guoms;
                        param.drugs = drugs;
                        int drugQueryTypeInt = 0;
                        int.TryParse(cach.drugQueryType, out drugQueryTypeInt);
                        param.drugQueryType = drugQueryTypeInt;
                        iRet = appm.UploadRecommandInfoNew(param);
                    }

                }
                else if (busiType == 2 || busiType == 5)//pc,pc远程
                {
                    // The DTP call is chosen from the current business's secBusinessType, not from
                    // the cache. It sends realdrugs and no query type or isOwner.
                    if (busiType == 2 && BusinessDmn.Instance.secBusinessType == 9)//DTP
                    {
                        UploadRecommandParam_DTP param = new UploadRecommandParam_DTP();
                        param.busiId = busiId;
                        param.storeId = cach.store.storeid;
                        param.storeName = cach.store.cnName;
                        param.remark = cach.remark;
                        param.guoms = cach.guoms;
                        param.presType = cach.presType;
                        param.custName = cach.custName;
                        param.custSex = cach.custSex;
                        param.custAge = cach.custAge;
                        param.monthAge = cach.monthAge == -1 ? 0 : cach.monthAge;
                        param.weight = cach.weight == -1 ? 0 : cach.weight;
                        param.syptmFlag = cach.syptmFlag;
                        param.symptom = cach.symptom;

                        param.drugs = realdrugs;
                        {
                            iRet = appm.PcUploadRecommandInfo_DTP(param);
                        }
                    }
                    else
                    {
                        UploadRecommandParam param = new UploadRecommandParam();
                        param.busiId = busiId;
                        param.storeId = cach.store.storeid;
                        param.storeName = cach.store.cnName;
                        param.remark = cach.remark;
                        param.guoms = cach.guoms;
                        param.presType = cach.presType;
                        param.custName = cach.custName;
                        param.custSex = cach.custSex;
                        param.custAge = cach.custAge;
                        param.monthAge = cach.monthAge == -1 ? 0 : cach.monthAge;
                        param.weight = cach.weight == -1 ? 0 : cach.weight;
                        param.syptmFlag = cach.syptmFlag;
                        param.symptom = cach.symptom;
                        param.isOwner = cach.isOwner;

                        param.drugs = drugs;
                        int drugQueryTypeInt = 0;
                        int.TryParse(cach.drugQueryType, out drugQueryTypeInt);
                        param.drugQueryType = drugQueryTypeInt;
                        iRet = appm.PcUploadRecommandInfoSafe(param);
                    }
                }


                // -8 counts as done, and the file is deleted. Any other failure, including a
                // busiType with no branch (iRet stays -1), throws into the catch below.
                if (iRet != 0 && iRet != -8)
                {
                    throw new Exception("提交推荐记录失败");
                }
                DeleteFileByName(strFileName);
            }
            catch (Exception ex)
            {
                try
                {
                    BusinessLog.GetLog().WriteLog("启动时提交缓存药品推荐失败", ex);
                    // Only an exception whose message contains that specific text leads to
                    // deletion. Any other is rethrown into the empty catch, keeping the file for
                    // the next pass, so this method never throws to its caller.
                    if (!ex.Message.Contains("已提交推荐药品"))
                    {
                        throw ex;
                    }
                    DeleteFileByName(strFileName);
                }
                catch
                {
                }
            }
        }

        //用药搭档json
        private void DoUploadLocalPartners(Int64 busiId, PartnerRecommandCach cach)
        {
            try
            {
                // Returns without calling the service when there are no partners or the storeId is
                // negative.
                if (cach == null || cach.partners.Count <= 0)
                {
                    return;
                }
                if (cach.storeId < 0)
                {
                    return;
                }
                int iRet = appm.AddDrugPartners(busiId, cach.storeId, cach.chainId, cach.partners);

                // 0 and -8 both count as success. Other codes return quietly.
                if (iRet != 0 && iRet != -8)
                {
                    return;
                }

                // Uses a relative path built from the busiId. DoCheck also deletes the file by its
                // full path once this method returns.
                File.Delete("TempPartner\\" + busiId + ".json");
            }
            catch (Exception ex)
            {
                try
                {
                    BusinessLog.GetLog().WriteLog("启动时提交缓存用药搭档失败", ex);
                }
                catch
                {
                }
            }
        }
        private List<string> GetFiles(string dir, string ext = "")
        {
            try
            {
                List<string> fileList = new List<string>();
                // Returns null, not an empty list, for a missing folder or any error, so callers
                // test for null.
                if (!Directory.Exists(dir))
                {
                    return null;
                }
                var files = Directory.GetFiles(dir);
                foreach (var item in files)
                {
                    // ext.IndexOf looks for the file's extension anywhere in ext. A single
                    // extension therefore matches itself, and also any shorter extension it begins
                    // with, such as ".mp" for ".mp4". A pattern such as ".jpg|.png|.bmp" accepts
                    // each listed extension. A file with no extension has an empty extension,
                    // which IndexOf finds at 0, so it always matches.
                    if (String.IsNullOrEmpty(ext) || (ext.IndexOf(Path.GetExtension(item)) != -1))
                    {
                        fileList.Add(item);
                    }
                }
                return fileList;
            }
            catch
            {
                return null;
            }
        }

        //根据多个扩展名，查找相应文件清单，扩展名以“.”开头
        private List<string> GetFiles(string dir, List<string> exts)
        {
            // Unlike the overload above, this one does not check that the folder exists: a missing
            // folder throws and returns null. Each extension is tested with the same IndexOf rule,
            // so a file with no extension matches the first non-empty entry, and the break keeps
            // any file from being added twice.
            try
            {
                List<string> fileList = new List<string>();

                var files = Directory.GetFiles(dir);
                foreach (var item in files)
                {
                    foreach (var ext in exts)
                    {
                        if (String.IsNullOrEmpty(ext) || ext.IndexOf(Path.GetExtension(item)) != -1)
                        {
                            fileList.Add(item);
                            break;
                        }
                    }
                }
                return fileList;
            }
            catch
            {
                return null;
            }
        }

        //获取某目录下所有子目录名称
        private List<string> GetDirectorys(string dir)
        {
            // Lists every folder below dir, depth-first, with each folder followed by its own
            // subfolders. A missing or unreadable root returns null. A subfolder that fails
            // returns null from its own call and is simply not expanded.
            try
            {
                List<string> dirList = new List<string>();
                var files = Directory.GetDirectories(dir);
                if (files != null && files.Length != 0)
                {
                    foreach (var item in files)
                    {
                        dirList.Add(item);
                        var subList = GetDirectorys(item);
                        if (subList != null && subList.Count > 0)
                        {
                            dirList.AddRange(subList);
                        }
                    }
                }

                return dirList;
            }
            catch
            {
                return null;
            }
        }




    }
}
