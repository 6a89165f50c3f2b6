using System;
using System.Collections.Generic;
using BusinessModule.WebService;
using RALTEVEX.Domain.WebService;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// Slips mended in the lower parts (Common.Tools to BusinessModule.WebService), each through the code the job runs.
    /// </summary>
    [Collection("NetConfig")]
    public class LowerFaultTests
    {
        // the fingerprint list is fetched from the AppmUrl in NetConfig.xml like every other
        // platform call, not from whatever address the shared client used last.
        [Fact]
        public void GetPharFingersReadsAppmUrlFromConfig()
        {
            APPMWebService appm = APPMWebService.GetInstance();
            string oldBaseUrl = appm.sBaseUrl;
            using (LoopbackServer server = new LoopbackServer())
            using (LoopbackServer.SetConfig("NetConfig.xml", "AppmUrl", server.BaseUrl + "appm/"))
            {
                server.On("/appm/phar!getPharFingerprintInfo.ft",
                    "{\"resultCode\":\"0\",\"resultObject\":[{\"account\":\"a1\",\"finger\":2,\"fingerNo\":\"F2\"}]}");
                appm.sBaseUrl = "http://127.0.0.1:1/stale/";
                try
                {
                    List<FingerVO> fingers = null;
                    Assert.Equal(0, appm.GetPharFingers("a1", ref fingers));
                    Assert.Equal("F2", fingers[0].fingerNo);
                    Assert.Single(server.Requests);
                }
                finally
                {
                    appm.sBaseUrl = oldBaseUrl;
                }
            }
        }
    }
}
