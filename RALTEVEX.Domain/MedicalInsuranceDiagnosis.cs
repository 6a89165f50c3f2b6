/*
 * Pairs an insurance disease code with its name; ToString returns only the name, so a list or
 * combo box bound to these objects shows the name.
 */
namespace RALTEVEX.Domain
{
    /// <summary>
    /// 医保疾病编码对应的（mi：medical insurance）诊断
    /// </summary>
    public class MedicalInsuranceDiagnosis
    {
        public string DiagnosisID { get; set; }
        public string DiagnosisName { get; set; }
        public override string ToString()
        {
            return DiagnosisName;
        }
    }
}
