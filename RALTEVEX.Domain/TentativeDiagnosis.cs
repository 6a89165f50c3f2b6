/*
 * A bindable tentative diagnosis entry. ID, name and remark raise PropertyChanged, while sex and
 * dsType are plain properties. dsType decides which fields ToString writes, and inquiryDmn joins
 * those strings into TentativeDiagnosisString.
 */
using System.Linq;
using System.Text;
using GalaSoft.MvvmLight;



namespace RALTEVEX.Domain
{
    public class TentativeDiagnosis : ObservableObject
    {
        private string _id;
        private string _tDiagnosisName;
        private string _tdRemark;

        public string DiagnosisID
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged(() => DiagnosisID);
            }
        }

        public string DiagnosisName
        {
            get { return _tDiagnosisName; }
            set
            {
                _tDiagnosisName = value;
                RaisePropertyChanged(() => DiagnosisName);
            }
        }
        public string DiagnosisRemart
        {
            get { return _tdRemark; }
            set
            {
                _tdRemark = value;
                RaisePropertyChanged(() => DiagnosisRemart);
            }
        }

        public int sex { get; set; }
        public DiagnosisType dsType { get; set; }

        /// <summary>
        /// Serialized form used by TentativeDiagnosisString. MicroInquiry gives "name" or "name:remark".
        /// ShandongMedicalInsurance gives "id|name" and drops the remark. Any other type gives "".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("");
            if (dsType == DiagnosisType.MicroInquiry)
            {
                sb.Append(_tDiagnosisName);
                if (!string.IsNullOrEmpty(_tdRemark))
                {
                    sb.Append(":");
                    sb.Append(_tdRemark);
                }

            }
            else if (dsType == DiagnosisType.ShandongMedicalInsurance)
            {
                // Appends the DiagnosisID property; a null ID appends nothing, which gives
                // "|name".
                sb.Append(DiagnosisID);
                sb.Append("|");
                sb.Append(_tDiagnosisName);
            }
            return sb.ToString();
        }
    }
}
