/*
 * Uploads an evaluation for a business by copying five request values into a BusiEvaluationRequest
 * and passing it to the shared operator's WebUploadBusiEvaluation operation. The operator's result
 * is returned as response data.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;


namespace RALTEVEX.DataCommand
{
    public class WebUploadBusiEvaluationCmd : Command.AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }
            SimpleRespone simpleRespone = new SimpleRespone();
            SimpleRequest paras = request as SimpleRequest;
            if (paras == null)
            {
                return false;
            }

            BusiEvaluationRequest busiEvaluationRequest = new BusiEvaluationRequest();
            // busiId and busiType are unboxed, so they must be stored as exactly long and int. The
            // three string values use as, so a wrong type becomes null instead of throwing.
            busiEvaluationRequest.busiId = (long)paras.paras["busiId"];
            // Keys and fields do not share names: busiType fills type, busiEvalString fills
            // busiType, and avEvalString fills rvQuality. Renaming either side needs the mapping
            // kept in step.
            busiEvaluationRequest.type = (int)paras.paras["busiType"];
            busiEvaluationRequest.busiType = paras.paras["busiEvalString"] as string;
            busiEvaluationRequest.rvQuality = paras.paras["avEvalString"] as string;
            busiEvaluationRequest.serviceType = paras.paras["serviceType"] as string;

            OldCommand oldParas = new OldCommand();
            oldParas.type = OpCommandType.WebUploadBusiEvaluation;
            oldParas.data = busiEvaluationRequest;
            simpleRespone.data = OldDataOperator.Instance.DoDataOperate(oldParas);
            respone = simpleRespone;
            return true;
        }
    }
}
