/*
 * Holds process-wide static state: the current master account record and, per account id, a flag
 * kept in the config file front.xml that marks whether that account is shown in front.
 */
using Newtonsoft.Json;
using RestSharp;
using System.Windows;
using WechatTool.Entity;
using WechatTool.Util;

namespace WechatTool
{
    /// <summary>
    /// 微信主账户
    /// </summary>
    internal class WFMasterManager
    {
        public static WFMasterUserInfo master { get; set; }
    }

    /// <summary>
    /// 是否优先在前台显示
    /// </summary>
    class WFFrontManager
    {
        private static ConfigFile cfgFile = ConfigFile.LoadOrCreateFile("front.xml");
        public static bool isWechatFront(string wxid)
        {
            // A missing or unparsable entry yields false, so accounts are not in front by default.
            if (cfgFile.TryParseConfigValue(wxid, out bool value))
            {
                return value;
            }
            return false;
        }
        public static void setWechatFront(string wxid, bool isFront)
        {
            cfgFile.AddOrSetConfigValue(wxid, isFront);
        }
    }
}
