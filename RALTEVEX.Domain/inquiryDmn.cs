/*
 * Holds the inquiry data pushed with a prescription: owner flag, light-illness diagnosis code,
 * allergy history, chief complaint, advice, remark and the tentative diagnosis list. The list is
 * guarded by tdListLock, which the list property, TentativeDiagnosisString and
 * DisplayTentativeDiagnosisString take while reading or replacing it. TentativeDiagnosisString
 * joins each entry's ToString with '|', and its setter parses such a string back into a new list.
 * DisplayTentativeDiagnosisString renders the list for people as comma-separated names with
 * remarks in parentheses.
 */
using System.Linq;

namespace RALTEVEX.Domain
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Text;
    /// <summary>
    /// 推送开方的主要信息Dmn
    /// </summary>
    public class inquiryDmn
    {
        public long dept_id { get; set; }

        /// <summary>
        /// 是否该患者由医生开方
        /// </summary>
        public int IsOwner
        {
            get { return _isOwner; }
            set { _isOwner = value; }
        }
        /// <summary>
        /// Starts at 1, the same value PatientInfoDmn.Clear writes through IsOwner.
        /// </summary>
        private int _isOwner = 1;
        /// <summary>
        /// 轻症在线诊断 	0①，1②，3③
        /// </summary>
        public int IntHospitalDiagnose
        {
            get { return _intHospitalDiagnose; }
            set { _intHospitalDiagnose = value; }
        }
        /// <summary>
        /// Starts at 0; PatientInfoDmn.IsHospitalDiagnose overwrites it with 1 or 0 on every set.
        /// </summary>
        private int _intHospitalDiagnose = 0;
        /// <summary>
        /// APP存进来的 患者的过敏史
        /// </summary>
        public string AllergicHistory
        {
            get { return _allergicHistory; }
            set { _allergicHistory = value; }
        }
        private string _allergicHistory;
        /// <summary>
        /// APP存进来的 患者的主诉
        /// </summary>
        public string MainSuit
        {
            get { return _MainSuit; }
            set { _MainSuit = value; }
        }
        private string _MainSuit;
        /// <summary>
        /// APP专用还有个服药提醒
        /// </summary>
        public string Advice
        {
            get { return _advice; }
            set { _advice = value; }
        }
        private string _advice;


        public ObservableCollection<TentativeDiagnosis> TentativeDiagnosisList
        {
            // Returns the live collection reference. The lock covers only reading the field, so
            // adds or removes on the returned collection happen after the lock is released.
            get { lock (tdListLock) { return _tdList; } }
            set
            {
                lock (tdListLock)
                {
                    _tdList = value;
                }
            }
        }
        public string TentativeDiagnosisString
        {
            get
            {
                lock (tdListLock)
                {
                    StringBuilder sb = new StringBuilder();
                    // Entries are joined with '|' between them and none after the last. For
                    // example, "A" with remark "x" followed by "B", both MicroInquiry, gives
                    // "A:x|B", and an empty list gives "".
                    for (int i = 0; i < _tdList.Count; i++)
                    {
                        sb.Append(_tdList[i].ToString());
                        if (i < _tdList.Count - 1)
                        {
                            sb.Append("|");
                        }
                    }
                    return sb.ToString();
                }
            }
            set
            {
                // Goes through TentativeDiagnosisList, so the swap to the new collection takes the
                // lock.
                TentativeDiagnosisList = new ObservableCollection<TentativeDiagnosis>(GetDiagnosisesFromString(value));
            }
        }

        /// <summary>
        /// Splits on '|', then each piece on ':'. The first part becomes the name and the second
        /// part the remark, or "" if there is none. "A:x|B" gives A with remark x and B with an
        /// empty remark, while "A:x:y" keeps only "x". dsType is not set here. Any exception makes
        /// the method return null.
        /// </summary>
        private static List<TentativeDiagnosis> GetDiagnosisesFromString(string str)
        {
            try
            {
                List<TentativeDiagnosis> lst = new List<TentativeDiagnosis>();
                // Null or empty input yields an empty list, not null.
                if (string.IsNullOrEmpty(str))
                {
                    return lst;
                }
                else
                {
                    string[] strArr = str.Split(new char[] { '|' });
                    foreach (string s in strArr)
                    {
                        TentativeDiagnosis diag = new TentativeDiagnosis();
                        string[] strArr2 = s.Split(new char[] { ':' });
                        diag.DiagnosisName = strArr2[0];
                        if (strArr2.Length >= 2)
                        {
                            diag.DiagnosisRemart = strArr2[1];
                        }
                        else
                        {
                            diag.DiagnosisRemart = "";
                        }
                        lst.Add(diag);
                    }
                    return lst;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// For example, "A" with remark "x" followed by "B" displays as "A(x),B". A null list or
        /// any exception gives "".
        /// </summary>
        public string DisplayTentativeDiagnosisString
        {
            get
            {
                lock (tdListLock)
                {
                    try
                    {
                        if (_tdList == null)
                        {
                            return "";
                        }
                        string rst = "";
                        for (int i = 0; i < _tdList.Count; i++)
                        {
                            TentativeDiagnosis diag = _tdList[i];
                            rst += diag.DiagnosisName;
                            if (!string.IsNullOrEmpty(diag.DiagnosisRemart))
                            {
                                rst += "(" + diag.DiagnosisRemart + ")";
                            }
                            if (i < _tdList.Count - 1)
                            {
                                rst += ",";
                            }
                        }
                        return rst;
                    }
                    catch
                    {
                        return "";
                    }
                }
            }
        }
        /// <summary>
        /// Public, so outside code can lock this same object around multi-step work on the list.
        /// </summary>
        public object tdListLock = new object();

        private ObservableCollection<TentativeDiagnosis> _tdList = new ObservableCollection<TentativeDiagnosis>();




        /// <summary>
        /// The first entry's name, or "" when the list is empty or null.
        /// </summary>
        public string FirstDiagnosisString
        {
            get
            {
                if (_tdList?.Count > 0)
                {
                    return _tdList[0].DiagnosisName;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Converts the first entry's DiagnosisID to int: "12" gives 12 and a null ID gives 0. A
        /// non-numeric or overflowing ID such as "J01" throws, is caught, and returns -1, as does
        /// an empty or null list.
        /// </summary>
        public int FirstDiagnosisID
        {
            get
            {
                try
                {
                    if (_tdList?.Count > 0)
                    {
                        return System.Convert.ToInt32(_tdList[0].DiagnosisID);
                    }
                    else
                    {
                        return -1;
                    }
                }
                catch
                {
                    return -1;
                }
            }
            // Writes the value as a string into the first entry, so 7 becomes "7"; with an empty
            // or null list nothing happens.
            set
            {
                if (_tdList?.Count > 0)
                {
                    _tdList[0].DiagnosisID = value.ToString();
                }
            }
        }

        /// <summary>
        /// 卡片上的备注信息 
        /// </summary>
        public string Remark
        {
            get { return _remark; }
            set { _remark = value; }
        }
        private string _remark;

    }
}
