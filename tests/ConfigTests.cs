/*
 * The shipped NetConfig.xml is read through ConfigHelper and the consult-window configuration
 * through ConsultWndFactory. The tests check the values and the fallbacks for a missing key, a
 * missing file, a non-numeric value and an unmatched code.
 */
using Common.Tools;
using RALTEVEX.IocFactory;
using Xunit;

namespace RALTEVEX.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void ConfigHelperReadsShippedKeyAndMissingKeyGivesEmpty()
        {
            Assert.StartsWith("http://127.0.0.1", ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl"));
            Assert.Equal("", ConfigHelper.GetXmlConfig("NetConfig.xml", "NoSuchKey"));
            Assert.Equal("", ConfigHelper.GetXmlConfig("NoSuchConfig.xml", "AppmUrl"));
            Assert.Equal(22122, ConfigHelper.GetXmlConfigInt("NetConfig.xml", "FileServerPort"));
            // A value that is not a number, here the URL, reads as 0 instead of throwing.
            Assert.Equal(0, ConfigHelper.GetXmlConfigInt("NetConfig.xml", "AppmUrl"));
        }

        [Fact]
        public void FileServerConfigComesFromNetConfig()
        {
            FileServerConfig config = ConfigHelper.GetFileServerConfig();
            Assert.Equal("127.0.0.1", config.ipaddr);
            Assert.Equal(8888, config.downPort);
            // With no centralised server entry the getter returns null.
            Assert.Null(ConfigHelper.GetCentralizedServerConfig());
        }

        [Fact]
        public void ConsultWndFactoryFallsBackFromSubParaToDefaults()
        {
            ConsultWndFactory factory = ConsultWndFactory.Instance;
            // matched para and subPara
            Assert.Equal(193, factory.GetWndType("2", "10"));
            Assert.Equal("复诊", factory.GetSubParaName("2", "10", "1"));
            Assert.Equal("微问诊", factory.GetSubParaName("2", "10", "9"));
            Assert.True(factory.GetIsPhoneNeedCheck("2", "10"));
            // matched para, unknown subPara: the para's defaultSubPara
            Assert.Equal(194, factory.GetWndType("2", "99"));
            Assert.False(factory.GetIsPhoneNeedCheck("2", "99"));
            // unknown para: the root defaultPara
            Assert.Equal(0, factory.GetWndType("7", "10"));
            Assert.Equal("视频咨询", factory.GetParaName("7"));
            // only doctor type 1 reads the configuration
            Assert.Equal(0, factory.GetWndType("2", "10", 2));
            Assert.False(factory.IsUseStrategy("Login"));
        }
    }
}
