namespace RALTEVEX.UCtrl
{
    /// <summary>
    /// 体检考核系统调用导诊病历资料
    /// </summary>
    public interface IGetMedicalRecord
    {
        //导入导诊手机号
        void OnGetPhone(string phone);
        //导入导诊问诊病历
        void OnGetCaseRecordByIdentityOrPhone(string identity,string phone);
        //清空问诊信息
        void ClearConsultRecord();
    }
}
