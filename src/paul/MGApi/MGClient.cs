using System;
using System.Reflection;
using log4net;
using Newtonsoft.Json.Linq;
using paul.Util;

namespace paul.MGApi
{
    /// <summary>
    /// MG 游戏接口（HTTP，JSON 应答），地址为系统参数 MG_API_URL
    /// </summary>
    public class MGClient
    {
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// 取游戏的启动地址：authToken 玩家令牌，applicationID 游戏平台（Flash/HTML5），itemID 游戏；失败时抛出异常
        /// </summary>
        public string GetLaunchGameUrlWithExtRef(string authToken, int applicationID, string langCode, int itemID)
        {
            string url = new ClsDatabase.CDBSystem_config().GetInfo("MG_API_URL");
            if (!url.EndsWith("/")) url += "/";
            url = HttpUtil.Url(url + "launch", "token", authToken, "appid", applicationID.ToString(), "lang", langCode, "itemid", itemID.ToString(),
                "extref", new ClsDatabase.CDBSystem_config().GetInfo("MG_EXPAND_ENTITY"));
            JObject r = JObject.Parse(HttpUtil.Get(url));
            if (r["result"] is JObject)
            {
                return r["result"].Value<string>("url");
            }
            throw new Exception("MG启动游戏失败:" + r.Value<string>("error"));
        }
    }
}
