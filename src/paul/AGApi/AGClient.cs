using System;
using System.Reflection;
using log4net;
using Newtonsoft.Json.Linq;
using paul.Util;

namespace paul.AGApi
{
    /// <summary>
    /// AG 游戏接口（HTTP，JSON 应答），地址为系统参数 AG_API_URL：
    /// forwardGame（取游戏地址，第一次使用时建立 AG 账号）和 userDetail（AG 账号信息）。
    /// </summary>
    public class AGClient
    {
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// AG 接口请求密钥（系统参数 AG_REQUEST_KEY），agSoapClient 每个操作的第一个参数
        /// </summary>
        public static string AG_REQUEST_KEY
        {
            get { return new ClsDatabase.CDBSystem_config().GetInfo("AG_REQUEST_KEY"); }
        }

        private static string ApiUrl(string name)
        {
            string url = new ClsDatabase.CDBSystem_config().GetInfo("AG_API_URL");
            if (!url.EndsWith("/")) url += "/";
            return url + name;
        }

        private static string AgCode(string agCode)
        {
            return string.IsNullOrEmpty(agCode) ? new ClsDatabase.CDBSystem_config().GetInfo("AG_CODE") : agCode;
        }

        /// <summary>
        /// 虚线账号（是）为试玩账号 0，其余为真钱账号 1
        /// </summary>
        private static string AcType(string isXuxian)
        {
            return "是".Equals(isXuxian) ? "0" : "1";
        }

        /// <summary>
        /// 电脑版游戏地址
        /// </summary>
        public string getAGPlayUrl(string userId, string userType, string userUp, string isXuxian, string gameType)
        {
            return forwardGame("", userId, userType, userUp, isXuxian, gameType, "", "pc");
        }

        /// <summary>
        /// 游戏地址（AG 登录验证回调时用，带 flashid）
        /// </summary>
        public string getAGPlayUrlNew(string userId, string userType, string userUp, string isXuxian, string gameType, string flashId)
        {
            return forwardGame("", userId, userType, userUp, isXuxian, gameType, flashId, "pc");
        }

        /// <summary>
        /// 手机版游戏地址
        /// </summary>
        public string getAGMobilePlayUrl(string userId, string userType, string userUp, string isXuxian, string agCode)
        {
            return forwardGame(agCode, userId, userType, userUp, isXuxian, "", "", "mobile");
        }

        private string forwardGame(string agCode, string userId, string userType, string userUp, string isXuxian, string gameType, string flashId, string device)
        {
            try
            {
                string url = HttpUtil.Url(ApiUrl("forwardGame"), "key", AG_REQUEST_KEY, "agCode", AgCode(agCode), "userId", userId,
                    "userType", userType, "userUp", userUp, "acType", AcType(isXuxian), "gameType", gameType, "flashId", flashId, "device", device);
                JObject r = JObject.Parse(HttpUtil.Get(url));
                if (r.Value<bool?>("result") == true)
                {
                    return r.Value<string>("url") ?? "";
                }
                log.Error("AG游戏地址失败:" + r.Value<string>("msg"));
            }
            catch (Exception ex)
            {
                log.Error("AG游戏地址失败", ex);
            }
            return "";
        }

        /// <summary>
        /// AG 账号信息，没有账号时为 null
        /// </summary>
        public AGUserDetail getAGUserDetail(string userId, string agCode)
        {
            string url = HttpUtil.Url(ApiUrl("userDetail"), "key", AG_REQUEST_KEY, "agCode", AgCode(agCode), "userId", userId);
            JObject r = JObject.Parse(HttpUtil.Get(url));
            if (r.Value<bool?>("result") != true)
            {
                return null;
            }
            return r.ToObject<AGUserDetail>();
        }
    }
}
