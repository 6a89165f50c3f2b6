/*
 * A TmallPresCheckParam from the request's data is sent to the APPM web service's
 * GetTmallPresLimitNew call, and the resulting HtmlCheckInfo list is returned. Missing
 * initialisation or data returns false, while a nonzero status throws an exception whose message
 * is just the code.
 */
using System;
using System.Collections.Generic;
using BusinessModule.WebService;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;

namespace RALTEVEX.DataCommand
{
    class GetTmallPresLimitCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (BusinessDataMng.Instance.IsInit() == false)
            {
                return false;
            }
            SimpleRequest simpleRequest = request as SimpleRequest;
            if (simpleRequest?.data == null)
            {
                return false;
            }
            SimpleRespone rsp = new SimpleRespone();
            TmallPresCheckParam resultParam = simpleRequest.data as TmallPresCheckParam;
            List<HtmlCheckInfo> htmlInfo = null;

            int iret= APPMWebService.GetInstance().GetTmallPresLimitNew(resultParam, ref htmlInfo);

            if (iret!=0)
            {
                throw new Exception(iret.ToString());
            }

            rsp.data = htmlInfo;
            respone = rsp;


            // Any nonzero code has already thrown, so this line only ever returns true.
            return iret == 0;
        }
    }
}
