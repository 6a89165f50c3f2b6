/*
 * Uploads the current business's symptom record: once business data is initialized, it copies the
 * business id and type with the patient inquiry's tentative diagnosis, MainSuit and remark into a
 * request, then hands it to the data operator as an old-style command.
 */
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Busi.Manager;

namespace RALTEVEX.DataCommand
{
    public class WebUploadBusiSymptonCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            

            // Without initialized business data, returns false and leaves respone unset.
            if(!BusinessDataMng.Instance.IsInit())
            {
               return false; 
            }

            SimpleRespone txrp = new SimpleRespone();
            BusiSymptonRequest bsrq = new BusiSymptonRequest();
            bsrq.busiId = BusinessDmn.Instance.busiId;
            bsrq.busiType = BusinessDmn.Instance.busiType;
            bsrq.symptonFlag = PatientDmn.Instance.inquiryDmnData.TentativeDiagnosisString;
            bsrq.sympton = PatientDmn.Instance.inquiryDmnData.MainSuit;
            bsrq.remark = PatientDmn.Instance.inquiryDmnData.Remark;

            OldCommand oldc = new OldCommand();
            oldc.type = OpCommandType.WebUploadBusiSympton;
            oldc.data = bsrq;
            // The operator's result is stored unchecked, so true is returned whatever it holds.
            txrp.data = OldDataOperator.Instance.DoDataOperate(oldc);
            respone = txrp;
            return true;
        }
    }
}
