/*
 * Uploads the current business's advice text, built entirely from the shared BusinessDmn and
 * PatientDmn singletons; the incoming request is never read. The WebUploadBusiAdvice result
 * becomes the response data.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    public class WebUploadBusiAdviceCmd : Command.AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }
            SimpleRespone simpleRespone = new SimpleRespone();

            BusiAdviceRequest request1 = new BusiAdviceRequest();
            // For business types 9 and 10, the remark overwrites the advice on the shared inquiry
            // data itself, so later readers of PatientDmn see the change too.
            if (BusinessDmn.Instance.busiType == 9 || BusinessDmn.Instance.busiType == 10)
            {
                PatientDmn.Instance.inquiryDmnData.Advice = PatientDmn.Instance.inquiryDmnData.Remark;
            }

            // Null or empty advice, including an empty remark copied in above, returns false
            // before anything is sent.
            if (string.IsNullOrEmpty(PatientDmn.Instance.inquiryDmnData.Advice))
            {
                return false;
            }
            request1.busiId = BusinessDmn.Instance.busiId;
            request1.busiType = BusinessDmn.Instance.busiType;
            request1.advice = PatientDmn.Instance.inquiryDmnData.Advice;
            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebUploadBusiAdvice;
            oldParas.data = request1;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);

            respone = simpleRespone;
            return true;
        }
    }
}
