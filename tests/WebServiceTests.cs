/*
 * Each test starts a LoopbackServer, points a shipped NetConfig.xml key (or systemDmn's
 * ServerConfig) at it, registers canned replies by path, calls one client and then checks both
 * what the client parsed and the requests the server recorded. Shared singletons such as
 * APPMWebService's TokenId and systemDmn's config and push flag are saved before the test and put
 * back in finally blocks, so other tests in the NetConfig collection see them unchanged. Each
 * failure case re-registers a path, with status 500 or an error body, or asks for a path with no
 * reply, which the server answers with 404.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using BusinessModule.WebService;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Trade.OldWebService;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// The consultation platform's clients (BusinessModule.WebService) against a loopback server that the
    /// shipped NetConfig.xml key is pointed at.
    /// </summary>
    [Collection("NetConfig")]
    public class WebServiceTests
    {
        /// <summary>
        /// Lowercase hex of the MD5 digest, two characters per byte (32 in all), in the same form
        /// as the _SIGN_ header it is compared with.
        /// </summary>
        private static string Md5Hex(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
            }
        }

        [Fact]
        public void LoginPostsAccountAndTakesTokenOnlyFromSuccess()
        {
            using (LoopbackServer server = new LoopbackServer())
            using (LoopbackServer.SetConfig("NetConfig.xml", "AppmUrl", server.BaseUrl + "appm/"))
            {
                // GetInstance returns a shared client whose TokenId outlives this test, so the old
                // token is kept and restored in finally.
                APPMWebService appm = APPMWebService.GetInstance();
                string oldToken = appm.TokenId;
                try
                {
                    // AppmUrl was set to BaseUrl + "appm/", so the client's login call arrives at
                    // this path.
                    server.On("/appm/phar!pharLogin.ft", "{\"resultCode\":\"0\",\"resultObject\":{\"loginId\":\"tok-1\",\"account\":\"doc1\"}}");
                    Doctor doct = null;
                    Assert.Equal(0, appm.Login("doc1", "e10adc39", "127.0.0.1", "2.0", "127.0.0.1", "addr", "name", ref doct));
                    Assert.Equal("doc1", doct.account);
                    Assert.Equal("tok-1", appm.TokenId);
                    // Single also proves the login was posted exactly once.
                    LoopbackServer.Request req = server.Requests.Single();
                    Assert.Equal("POST", req.Method);
                    Assert.Contains("\"account\":\"doc1\"", req.Text);
                    Assert.Contains("\"password\":\"e10adc39\"", req.Text);

                    // a refused login: its code comes back, no doctor and no new token
                    server.On("/appm/phar!pharLogin.ft", "{\"resultCode\":\"5\",\"msg\":\"密码错误\"}");
                    // The same path now answers with resultCode 5; the test expects Login to
                    // return that code, leave doct null and keep the token from the first login.
                    Doctor refused = null;
                    Assert.Equal(5, appm.Login("doc1", "bad", "127.0.0.1", "2.0", "127.0.0.1", "addr", "name", ref refused));
                    Assert.Null(refused);
                    Assert.Equal("tok-1", appm.TokenId);
                }
                finally
                {
                    appm.TokenId = oldToken;
                }
            }
        }

        [Fact]
        public void HttpWebServiceSignsBodyReadsGzipAndPassesFailuresOn()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                // With gzip the server compresses the body and sends Content-Encoding: gzip, so
                // loginId is only readable if the client decompresses.
                server.On("/zip", "{\"resultCode\":\"0\",\"resultObject\":{\"loginId\":\"z\"}}", gzip: true);
                HttpWebService web = new HttpWebService();
                Result<Doctor> result = null;
                // The account is not ASCII, so the signature is checked against the UTF-8 bytes
                // the server actually received.
                web.PostHttpData(server.BaseUrl + "zip", new LoginParam { account = "张三" }, ref result);
                Assert.Equal("z", result.resultObject.loginId);
                LoopbackServer.Request req = server.Requests.Last();
                Assert.Equal(Md5Hex(req.Body), req.Headers["_SIGN_"]);
                Assert.Equal("gzip", req.Headers["Accept-Encoding"]);

                // a POST failure is thrown; a GET failure returns false and keeps the result
                Result<Doctor> failed = null;
                // Nothing is registered for "missing", so the server replies 404.
                Assert.Throws<WebException>(() => web.PostHttpData(server.BaseUrl + "missing", new LoginParam(), ref failed));
                Assert.False(web.GetHttpData(server.BaseUrl + "missing", ref result));
                // The failed GET must not overwrite result, so it still holds the first reply.
                Assert.Equal("z", result.resultObject.loginId);
            }
        }

        [Fact]
        public void INTConsultUnreadListSendsTypeAsTextAndWrapsFailures()
        {
            using (LoopbackServer server = new LoopbackServer())
            using (LoopbackServer.SetConfig("NetConfig.xml", "INTConsultUrl", server.BaseUrl + "intconsult/"))
            {
                server.On("/intconsult/getDocUnreadMsg",
                    "{\"resultCode\":\"0\",\"resultObject\":{\"total\":1,\"list\":[{\"busiId\":501,\"title\":\"咳嗽\",\"unreadCount\":2}]}}");
                INTConsultWebService service = INTConsultWebService.GetInstance();
                INTConsultWebService.INTSessionList sessions = null;
                // type is passed as the int 3; the request body is expected to carry it as the
                // string "3".
                Assert.Equal(0, service.GetUnreadMessages("doc1", 3, 1, 20, ref sessions));
                Assert.Equal(1, sessions.total);
                Assert.Equal(501, sessions.list[0].busiId);
                Assert.Equal(2, sessions.list[0].unreadCount);
                Assert.Contains("\"type\":\"3\"", server.Requests.Single().Text);

                // the server failing reaches the caller as one wrapped exception
                server.On("/intconsult/getDocUnreadMsg", "", status: 500);
                // With type -1 the body is expected to carry type null; the 500 reply surfaces as
                // a plain Exception with its own message and the WebException as InnerException.
                Exception e = Assert.Throws<Exception>(() => service.GetUnreadMessages("doc1", -1, 1, 20, ref sessions));
                Assert.Equal("调用获取未读会话接口失败", e.Message);
                Assert.IsType<WebException>(e.InnerException);
                // The server records a request before replying, so the failed call still appears
                // in Requests.
                Assert.Contains("\"type\":null", server.Requests.Last().Text);
            }
        }

        [Fact]
        public void RemoteDBDrugSearchMapsRowsAndAsksForTotal()
        {
            using (LoopbackServer server = new LoopbackServer())
            using (LoopbackServer.SetConfig("NetConfig.xml", "WebDBUrl", server.BaseUrl + "webdb/"))
            {
                // 120 characters, so the expected cut to 100 in dosage is visible.
                string dosage = new string('d', 120);
                server.On("/webdb/searchSellDrug", "{\"resultCode\":\"0\",\"result\":["
                    + "{\"id\":11,\"controllpinType\":1,\"rcmdDrug\":1,\"price\":\"12.5\",\"compositionList\":\"3,5\",\"dosage\":\"" + dosage + "\",\"otc\":\"1\"},"
                    + "{\"id\":12,\"rcmdDrug\":1,\"price\":\"\",\"compositionList\":\"7\",\"otc\":\"x\"}]}");
                server.On("/webdb/searchSellDrugCount", "{\"resultCode\":\"0\",\"result\":37}");
                List<DrugInfo> drugs = new List<DrugInfo>();
                Assert.Equal(0, RemoteDBService.GetInstance().GetSellDrug(1, 0, 88, 0, "阿莫西林", 2, 10, ref drugs));

                Assert.Equal(2, drugs.Count);
                // Row one has both controllpinType 1 and rcmdDrug 1 and gets drugType 1; row two
                // has only rcmdDrug and gets 2.
                Assert.Equal(1, drugs[0].drugType); // controlled wins over recommended
                Assert.Equal(2, drugs[1].drugType);
                Assert.Equal(12.5, drugs[0].price);
                // An empty price string maps to 0.0.
                Assert.Equal(0.0, drugs[1].price);
                Assert.Equal(100, drugs[0].dosage.Length);
                Assert.Equal(new List<long> { 3, 5 }, drugs[0].compositionArray);
                // num comes from the searchSellDrugCount reply (37) and currentpage from the page
                // argument (2), both copied onto the rows.
                Assert.Equal(37, drugs[0].num);
                Assert.Equal(2, drugs[0].currentpage);
                List<LoopbackServer.Request> reqs = server.Requests;
                // The order shows the list is fetched before the count.
                Assert.Equal(new[] { "/webdb/searchSellDrug", "/webdb/searchSellDrugCount" }, reqs.Select(r => r.Path));
                Assert.Contains("\"storeId\":88", reqs[0].Text);
                Assert.Contains("\"page\":2", reqs[0].Text);

                // the server failing is thrown on, nothing is added
                List<DrugInfo> none = new List<DrugInfo>();
                // Only the list call fails here; the test expects a WebException and nothing added
                // to none.
                server.On("/webdb/searchSellDrug", "", status: 500);
                Assert.Throws<WebException>(() => RemoteDBService.GetInstance().GetSellDrug(1, 0, 88, 0, "x", 1, 10, ref none));
                Assert.Empty(none);
            }
        }

        [Fact]
        public void RecipeCheckSignsBodyAndSetsNoPushOnlyOnSuccess()
        {
            using (LoopbackServer server = new LoopbackServer())
            {
                systemDmn sys = systemDmn.Instance;
                ServerConfigVo oldConfig = sys.ServerConfig;
                // The service reads recipe_check_url from systemDmn's ServerConfig, not from
                // NetConfig.xml, so the config object is swapped for one pointing at this server.
                sys.ServerConfig = new ServerConfigVo { recipe_check_url = server.BaseUrl };
                try
                {
                    RecipeCheckService service = new RecipeCheckService();
                    server.On("/v1/recipeCheck", "{\"noPush\":1,\"data\":[{\"item\":\"阿莫西林\",\"msg\":\"青霉素过敏慎用\",\"msgType\":2}]}");
                    List<RecipeCheckInfo> checks = null;
                    service.RecipeCheck(new RecipeCheckParam { age = 30, drugNames = new List<string> { "阿莫西林" } }, ref checks);
                    Assert.Equal("青霉素过敏慎用", checks.Single().msg);
                    // noPush 1 in a successful reply is expected to set IsOpenDisablePushDrug.
                    Assert.True(sys.IsOpenDisablePushDrug);
                    // the sign header is HMAC-MD5 of the posted body and replaces _SIGN_
                    LoopbackServer.Request req = server.Requests.Single();
                    // ftKey is private and static, so it is read by reflection to compute the
                    // expected HMAC-MD5 over the raw body.
                    string key = (string)typeof(RecipeCheckService).GetField("ftKey", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                    using (HMACMD5 hmac = new HMACMD5(System.Text.Encoding.UTF8.GetBytes(key)))
                    {
                        Assert.Equal(string.Concat(hmac.ComputeHash(req.Body).Select(b => b.ToString("x2"))), req.Headers["sign"]);
                    }
                    Assert.Null(req.Headers["_SIGN_"]);

                    // an error text from the service is thrown and the flag stays
                    server.On("/v1/recipeCheck", "{\"error\":\"参数错误\",\"noPush\":0}");
                    // A reply carrying an error text is expected to be thrown as a plain Exception
                    // with that text.
                    Exception e = Assert.Throws<Exception>(() => service.RecipeCheck(new RecipeCheckParam(), ref checks));
                    Assert.Equal("参数错误", e.Message);
                    // The flag stays true although this reply says noPush 0, because only a
                    // successful reply sets it.
                    Assert.True(sys.IsOpenDisablePushDrug);
                }
                finally
                {
                    sys.ServerConfig = oldConfig;
                    // The flag is set back to false so later tests start with it off.
                    sys.IsOpenDisablePushDrug = false;
                }
            }
        }
    }
}
