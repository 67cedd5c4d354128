/*
 * Plain data record for the master account; every member is an auto-property with no logic.
 */
namespace WechatTool.Entity
{
    public class WFMasterUserInfo
    {
        public string wxid { get; set; }
        public string name { get; set; }
    }
}
