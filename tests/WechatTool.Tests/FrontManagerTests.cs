using System;
using WechatTool.Util;
using Xunit;

namespace WechatTool.Tests
{
    public class FrontManagerTests
    {
        [Fact]
        public void FrontFlagIsKeptPerAccountInFrontXml()
        {
            // New ids each run, so nothing read back comes from an earlier run's front.xml.
            string frontId = "wxid_" + Guid.NewGuid().ToString("N");
            string backId = "wxid_" + Guid.NewGuid().ToString("N");
            WFFrontManager.setWechatFront(frontId, true);
            WFFrontManager.setWechatFront(backId, true);
            WFFrontManager.setWechatFront(backId, false);

            Assert.True(WFFrontManager.isWechatFront(frontId));
            Assert.False(WFFrontManager.isWechatFront(backId));
            Assert.False(WFFrontManager.isWechatFront("wxid_never_set"));

            ConfigFile reloaded = ConfigFile.LoadOrCreateFile("front.xml");
            Assert.True(reloaded.TryParseConfigValue(frontId, out bool front) && front);
            Assert.True(reloaded.TryParseConfigValue(backId, out bool back));
            Assert.False(back);
        }

        [Fact]
        public void ValueThatIsNotABoolIsRefused()
        {
            ConfigFile file = ConfigFile.LoadOrCreateFile("unparsable.xml");
            file.AddOrSetConfigValue("wxid_bad", "yes");

            Assert.False(file.TryParseConfigValue("wxid_bad", out bool value));
            Assert.False(value);
        }
    }
}
