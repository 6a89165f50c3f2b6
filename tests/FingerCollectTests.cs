using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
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
    /// FingerCollect below its windows: the web server is a loopback HttpListener, the ZZ
    /// reader is the stand-in in stubs/native (the test lays the finger's image in its buffer),
    /// OSS is the folder store of stubs/Aliyun.OSS.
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
                string template = Enrol(sdk, 1);

                // the picture, as Fingercollection.DoWork_4 saves the last capture and UploadFingerPic
                // turns it into a PNG under the key it builds
                string bmp = AppDomain.CurrentDomain.BaseDirectory + "tempFingerImage.bmp";
                string picture = AppDomain.CurrentDomain.BaseDirectory + "tempFingerImage.png";
                Assert.True(sdk.SaveBitmap(bmp));
                using (Bitmap image = new Bitmap(bmp))
                {
                    Assert.Equal(new Size(152, 200), image.Size);
                    Assert.Equal(Color.FromArgb(1, 1, 1).ToArgb(), image.GetPixel(0, 0).ToArgb());
                    image.Save(picture, ImageFormat.Png);
                }
                File.Delete(bmp);
                string key = "fingerPic/phar01-1-" + DateTime.Now.ToString("yyyyMMdd") + ".png";
                byte[] png = File.ReadAllBytes(picture);
                Assert.True(OssSdk.GetInstance().UploadFile(key, picture, DateTime.Now));
                File.Delete(picture);
                Assert.Equal(png, File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OssStore", "127.0.0.1", "picture", key)));
                string url = OssSdk.GetInstance().CombineOssUrl(key);
                Assert.Equal("http://picture.127.0.0.1/" + key, url);

                FingerVO fingerVO = new FingerVO { account = "phar01", finger = 1, fingerPic = url, fingerNo = template };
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
            Business busi = new Business();
            // templates enrolled from two fingers, one saved as the account's finger 0, the other as 1
            string first = Enrol(busi.FingerSdk, 1), second = Enrol(busi.FingerSdk, 2);
            string reply = "{\"resultCode\":\"0\",\"resultObject\":[{\"account\":\"phar01\",\"finger\":0,\"fingerNo\":\"" + first.TrimEnd('\0') + "\"},{\"account\":\"phar01\",\"finger\":1,\"fingerNo\":\"" + second.TrimEnd('\0') + "\"}]}";
            using (LoopbackServer server = new LoopbackServer().On(path, reply))
            {
                FingerUtility.AppSettings["WebServerUrl"] = server.BaseUrl;
                busi = new Business();
                busi.Account = "phar01";
                FingerVO[] fingers = busi.GetUserFingerInfo();
                Assert.Equal("phar01", Read<FingerVO>(server.Requests[0].Text).account);
                Assert.Equal(new[] { 0, 1 }, Array.ConvertAll(fingers, f => f.finger));
                // as AuthConfirm matches the read finger against each saved template: only the one it was enrolled with
                Place(busi.FingerSdk, 2);
                Assert.True(busi.FingerSdk.GetFingerForLogin());
                Assert.False(busi.FingerSdk.MatchFingers(Encoding.Default.GetBytes(fingers[0].fingerNo)));
                Assert.True(busi.FingerSdk.MatchFingers(Encoding.Default.GetBytes(fingers[1].fingerNo)));

                // no fingers saved, and a refusal that still carries a list
                server.On(path, "{\"resultCode\":\"0\",\"resultObject\":[]}");
                Assert.Empty(busi.GetUserFingerInfo());
                server.On(path, "{\"resultCode\":\"1\",\"resultObject\":[{\"account\":\"phar01\"}]}");
                Assert.Null(busi.GetUserFingerInfo());
            }
        }

        /// <summary>Plays the reader: a finger whose image is every byte <paramref name="finger"/> lies on it.</summary>
        internal static void Place(Finger.FingerSdk sdk, byte finger)
        {
            byte[] image = (byte[])typeof(Finger.ZZFingerSdk).GetField("fingerImageByte", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sdk);
            for (int i = 0; i < image.Length; i++)
            {
                image[i] = finger;
            }
        }

        /// <summary>Enrols a finger as Fingercollection does (three captures, merged) and gives the template as uploaded.</summary>
        internal static string Enrol(Finger.FingerSdk sdk, byte finger)
        {
            Place(sdk, finger);
            Assert.True(sdk.GetFingerForCollect1() && sdk.GetFingerForCollect2() && sdk.GetFingerForCollect3());
            Assert.True(sdk.MixCollectFingers());
            return Encoding.Default.GetString(sdk.GetMixedFingerCode());
        }

        private static T Read<T>(string json)
        {
            return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(json)));
        }
    }
}
