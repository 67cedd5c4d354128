/*
 * Plain data record for one account row; every member is an auto-property with no logic.
 */
namespace WechatTool
{
    public class WFAccountInfo
    {
        public string idx { get; set; }
        public string wxid { get; set; }
        public string name { get; set; }
        public string icon { get; set; }
        public string remark { get; set; }
        public bool newMsg { get; set; }
        public bool isFront { get; set; }
    }
}
