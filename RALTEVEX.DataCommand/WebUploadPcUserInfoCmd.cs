/*
 * Uploads the current patient's details for the active business, read from the BusinessDmn,
 * PatientDmn and StoreDmn singletons rather than from the request. It returns the
 * WebUploadPcUserInfo result as response data. Before building the upload, it works out an
 * age-limit flag against the nearby store's age range.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    public class WebUploadPcUserInfoCmd : Command.AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }
            SimpleRespone simpleRespone = new SimpleRespone();

            int limitPass = -1;//限制年龄 -1不需要，0不符合1符合
            // Only a store with a positive ID is checked; otherwise the flag stays -1. Age in
            // years is AgeMonth / 12, and -1 on either bound turns that side off. With ageMin 3
            // and ageMax 18, 36 months gives 3 and passes (1), while 216 months gives 18 and fails
            // (0), because the maximum is exclusive.
            if (Domain.Business.StoreDmn.Instance.ID > 0)
            {
                var store = Domain.Business.StoreDmn.Instance.NearStoreSpecial;
                if ((store.ageMin != -1 && PatientDmn.Instance.AgeObj.AgeMonth / 12 < store.ageMin)
                     || (store.ageMax != -1 && PatientDmn.Instance.AgeObj.AgeMonth / 12 >= store.ageMax))
                {
                    limitPass = 0;
                }
                else
                {
                    limitPass = 1;
                }
            }

            BusiSymptonRequest busiSymptonRequest = new BusiSymptonRequest();
            busiSymptonRequest.busiId = BusinessDmn.Instance.busiId;
            busiSymptonRequest.busiType = BusinessDmn.Instance.busiType;
            busiSymptonRequest.custName = PatientDmn.Instance.CustName;
            busiSymptonRequest.custAge = PatientDmn.Instance.AgeObj.DisplayAge;
            busiSymptonRequest.custSex = PatientDmn.Instance.Sex;
            busiSymptonRequest.custAgeMonth = PatientDmn.Instance.AgeObj.AgeMonth;
            busiSymptonRequest.custWeight = PatientDmn.Instance.Weight;
            // Only busiType 7 maps to type 1; every other type, including 9 and 10, sends 0.
            busiSymptonRequest.type = busiSymptonRequest.busiType == 7 ? 1 : 0; //0:问诊，1：门诊
            busiSymptonRequest.phone = Domain.PatientDmn.Instance.Phone;
            

            busiSymptonRequest.isOwner = PatientDmn.Instance.inquiryDmnData.IsOwner; //1:本人，0：非本人
            busiSymptonRequest.limitPass = limitPass;
            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebUploadPcUserInfo;
            oldParas.data = busiSymptonRequest;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);
            respone = simpleRespone;
            return true;
        }
    }
}
