using System;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Web.Security;
using FingerCollect;
using FingerUtility = FingerCollect.Utility;
using Xunit;

namespace RALTEVEX.Tests
{
    /// <summary>
    /// FingerCollect (007) below its windows: the web server is a loopback HttpListener, the ZZ
    /// reader is the stand-in in stubs/native, OSS is the folder store of stubs/Aliyun.OSS.
    /// </summary>
    public class FingerCollectTests
    {
        public FingerCollectTests()
        {
            // What App.OnStartup takes from app.config; the server URL is set per test.
            FingerUtility.AppSettings = new NameValueCollection { { "FingerDevice", "0" }, { "WebServerUrl", "http://127.0.0.1:1/" } };
        }

        [Fact]
        public void AdminAuthorizeSendsMd5OfPasswordAndReportsRefusal()
        {
            using (LoopbackServer server = new LoopbackServer().On("/phar!adminAuthorize.ft", "{\"resultCode\":\"0\"}"))
            {
                FingerWebService fws = FingerWebService.GetInstance();
                fws.sBaseUrl = server.BaseUrl;
                // as AdminAuthorize.OKBtn_Click hashes the typed password
                string hashed = FormsAuthentication.HashPasswordForStoringInConfigFile("Pass1234", "MD5").ToLower();
                Assert.Equal(0, fws.AdminAuthorize("admin", hashed));
                LoginParam sent = Read<LoginParam>(server.Requests[0].Text);
                Assert.Equal("admin", sent.account);
                Assert.Equal(BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("Pass1234"))).Replace("-", "").ToLower(), sent.password);

                server.On("/phar!adminAuthorize.ft", "{\"resultCode\":\"-19\",\"msg\":\"密码错误\"}");
                Assert.Equal(-19, fws.AdminAuthorize("admin", hashed));
            }
        }

        [Fact]
        public void EnrolmentMergesThreeCapturesUploadsPictureAndSavesTemplate()
        {
            using (LoopbackServer server = new LoopbackServer().On("/phar!savePharFingerprint.ft", "{\"resultCode\":\"0\"}"))
            {
                FingerUtility.AppSettings["WebServerUrl"] = server.BaseUrl;
                Business busi = new Business();
                Finger.FingerSdk sdk = busi.FingerSdk;
                Assert.IsType<Finger.ZZFingerSdk>(sdk);
                Assert.True(sdk.GetFingerForCollect1() && sdk.GetFingerForCollect2() && sdk.GetFingerForCollect3());
                Assert.True(sdk.MixCollectFingers());

                // the picture, under the key Fingercollection.UploadFingerPic builds
                string key = "fingerPic/phar01-1-" + DateTime.Now.ToString("yyyyMMdd") + ".png";
                string picture = AppDomain.CurrentDomain.BaseDirectory + "tempFingerImage.png";
                byte[] png = { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 };
                File.WriteAllBytes(picture, png);
                Assert.True(OssSdk.GetInstance().UploadFile(key, picture, DateTime.Now));
                File.Delete(picture);
                Assert.Equal(png, File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OssStore", "127.0.0.1", "picture", key)));
                string url = OssSdk.GetInstance().CombineOssUrl(key);
                Assert.Equal("http://picture.127.0.0.1/" + key, url);

                FingerVO fingerVO = new FingerVO { account = "phar01", finger = 1, fingerPic = url };
                fingerVO.fingerNo = Encoding.Default.GetString(sdk.GetMixedFingerCode());
                Assert.Equal(0, busi.UploadUserFinger(fingerVO));
                FingerVO saved = Read<FingerVO>(server.Requests[0].Text);
                Assert.Equal("phar01", saved.account);
                Assert.Equal(1, saved.finger);
                Assert.Equal(url, saved.fingerPic);
                Assert.Equal(345, saved.fingerNo.Length);
                Assert.Equal(fingerVO.fingerNo, saved.fingerNo);
            }
        }

        [Fact]
        public void EnrolmentFailuresAreReportedNotThrown()
        {
            using (LoopbackServer server = new LoopbackServer().On("/phar!savePharFingerprint.ft", "{\"resultCode\":\"1\",\"msg\":\"保存失败\"}"))
            {
                FingerUtility.AppSettings["WebServerUrl"] = server.BaseUrl;
                Business busi = new Business();
                FingerVO fingerVO = new FingerVO { account = "phar01", fingerNo = "x" };
                Assert.Equal(1, busi.UploadUserFinger(fingerVO));
                // no answer (404) from the server
                busi.FWS.sBaseUrl = server.BaseUrl + "none/";
                Assert.Equal(-999, busi.UploadUserFinger(fingerVO));
            }
            // a picture that is not there is not uploaded
            Assert.False(OssSdk.GetInstance().UploadFile("fingerPic/none.png", AppDomain.CurrentDomain.BaseDirectory + "noSuchFinger.png", DateTime.Now));
        }

        [Fact]
        public void VerificationGetsSavedFingersOfTheAccountAndMatches()
        {
            const string path = "/phar!getPharFingerprintInfo.ft";
            using (LoopbackServer server = new LoopbackServer().On(path, "{\"resultCode\":\"0\",\"resultObject\":[{\"account\":\"phar01\",\"finger\":0,\"fingerNo\":\"AAA\"},{\"account\":\"phar01\",\"finger\":1,\"fingerNo\":\"BBB\"}]}"))
            {
                FingerUtility.AppSettings["WebServerUrl"] = server.BaseUrl;
                Business busi = new Business();
                busi.Account = "phar01";
                FingerVO[] fingers = busi.GetUserFingerInfo();
                Assert.Equal("phar01", Read<FingerVO>(server.Requests[0].Text).account);
                Assert.Equal(new[] { "AAA", "BBB" }, Array.ConvertAll(fingers, f => f.fingerNo));
                Assert.Equal(1, fingers[1].finger);
                // as AuthConfirm matches the read finger against each saved template
                Assert.True(busi.FingerSdk.GetFingerForLogin());
                Assert.True(busi.FingerSdk.MatchFingers(Encoding.Default.GetBytes(fingers[0].fingerNo)));

                // no fingers saved, and a refusal that still carries a list
                server.On(path, "{\"resultCode\":\"0\",\"resultObject\":[]}");
                Assert.Empty(busi.GetUserFingerInfo());
                server.On(path, "{\"resultCode\":\"1\",\"resultObject\":[{\"account\":\"phar01\"}]}");
                Assert.Null(busi.GetUserFingerInfo());
            }
        }

        private static T Read<T>(string json)
        {
            return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(json)));
        }
    }
}
