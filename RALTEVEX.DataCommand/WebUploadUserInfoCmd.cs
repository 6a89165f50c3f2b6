/*
 * Uploads the current patient's name, display age, sex, age in months and weight for the active
 * business to the shared operator's WebUploadUserInfo operation. Every value comes from the
 * BusinessDmn and PatientDmn singletons, and the request parameter is never read.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    public class WebUploadUserInfoCmd : Command.AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }
            SimpleRespone simpleRespone = new SimpleRespone();

            // Fills the same fields as the first part of WebUploadPcUserInfoCmd. The type, phone,
            // owner and age-limit values are not set here.
            BusiSymptonRequest busiSymptonRequest = new BusiSymptonRequest();
            busiSymptonRequest.busiId = BusinessDmn.Instance.busiId;
            busiSymptonRequest.busiType = BusinessDmn.Instance.busiType;
            busiSymptonRequest.custName = PatientDmn.Instance.CustName;
            busiSymptonRequest.custAge = PatientDmn.Instance.AgeObj.DisplayAge;
            busiSymptonRequest.custSex = PatientDmn.Instance.Sex;
            busiSymptonRequest.custAgeMonth = PatientDmn.Instance.AgeObj.AgeMonth;
            busiSymptonRequest.custWeight = PatientDmn.Instance.Weight;
            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebUploadUserInfo;
            oldParas.data = busiSymptonRequest;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);

            respone = simpleRespone;
            return true;
        }
    }
}
