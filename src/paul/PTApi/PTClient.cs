using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;
using Newtonsoft.Json.Linq;
using paul.Util;

namespace paul.PTApi
{
    /// <summary>
    /// PT 接口（HTTP，JSON 应答 {"result":...} 或 {"error":"...","errorcode":n}），地址为系统参数 PT_API_URL。
    /// 每个请求带接口用户（apiuser，调用方给的邮箱）。
    /// </summary>
    public class PTClient
    {
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static string ApiUrl(string name)
        {
            string url = new ClsDatabase.CDBSystem_config().GetInfo("PT_API_URL");
            if (!url.EndsWith("/")) url += "/";
            return url + name;
        }

        private static JObject Call(string name, params string[] nameValues)
        {
            return JObject.Parse(HttpUtil.Get(HttpUtil.Url(ApiUrl(name), nameValues)));
        }

        /// <summary>
        /// 取登录游戏用的签名，失败为空
        /// </summary>
        public string getSign(string apiUser)
        {
            try
            {
                JObject r = Call("sign", "apiuser", apiUser);
                if (r["result"] != null)
                {
                    return r["result"].Value<string>("sign") ?? "";
                }
                log.Error("PT签名失败:" + r.Value<string>("error"));
            }
            catch (Exception ex)
            {
                log.Error("PT签名失败", ex);
            }
            return "";
        }

        /// <summary>
        /// 创建代理（管理员）账户；成功时结果含 "successfully"，否则为错误信息
        /// </summary>
        public string createAdmin(string apiUser, string adminName, string entity, string password)
        {
            JObject r = Call("createadmin", "apiuser", apiUser, "adminname", adminName, "entity", entity, "password", password);
            if (r["result"] != null)
            {
                return r.Value<string>("result");
            }
            log.Error("PT创建管理员失败:" + r.Value<string>("error"));
            return r.Value<string>("error") ?? "";
        }

        /// <summary>
        /// 在管理员下创建玩家，失败为 null
        /// </summary>
        public PTCreatePlayerEntity createPTPlayer(string apiUser, string playerName, string adminName, string entity)
        {
            JObject r = Call("createplayer", "apiuser", apiUser, "playername", playerName, "adminname", adminName, "entity", entity);
            if (r["result"] is JObject)
            {
                return r["result"].ToObject<PTCreatePlayerEntity>();
            }
            log.Error("PT创建玩家失败:" + r.Value<string>("error"));
            return null;
        }

        /// <summary>
        /// 玩家投注记录（按日期，分页）；失败时 result 为空列表
        /// </summary>
        public PTUserBetRecords getPTPlayerBets(string apiUser, string option, string startDate, string endDate, string playerName, string page, string perPage)
        {
            PTUserBetRecords records = new PTUserBetRecords { result = new List<PTUserBetData>(), pagination = new Pagination() };
            try
            {
                JObject r = Call("playerbets", "apiuser", apiUser, "option", option, "startdate", startDate, "enddate", endDate,
                    "playername", playerName, "page", page, "perPage", perPage);
                if (r["result"] != null)
                {
                    return r.ToObject<PTUserBetRecords>();
                }
                log.Error("PT投注记录失败:" + r.Value<string>("error"));
            }
            catch (Exception ex)
            {
                log.Error("PT投注记录失败", ex);
            }
            return records;
        }

        /// <summary>
        /// 玩家（或管理员名下各玩家）的每日报表（分页）；失败时 result 为空列表
        /// </summary>
        public PTUserReoprtEntry getPTUserReport(string apiUser, string option, string startDate, string endDate, string playerName, string page, string perPage)
        {
            PTUserReoprtEntry report = new PTUserReoprtEntry { result = new List<PTUserReportData>(), pagination = new Pagination() };
            try
            {
                JObject r = Call("userreport", "apiuser", apiUser, "option", option, "startdate", startDate, "enddate", endDate,
                    "playername", playerName, "page", page, "perPage", perPage);
                if (r["result"] != null)
                {
                    return r.ToObject<PTUserReoprtEntry>();
                }
                log.Error("PT报表失败:" + r.Value<string>("error"));
            }
            catch (Exception ex)
            {
                log.Error("PT报表失败", ex);
            }
            return report;
        }

        /// <summary>
        /// 转入（deposit）或转出（withdraw）玩家钱包，externalTranId 为转账单号；成功返回 null 并给出余额，失败返回错误信息
        /// </summary>
        public string transfer(string apiUser, string playerName, bool deposit, decimal amount, string externalTranId, out decimal balance)
        {
            balance = 0;
            JObject r = Call(deposit ? "deposit" : "withdraw", "apiuser", apiUser, "playername", playerName,
                "amount", amount.ToString(System.Globalization.CultureInfo.InvariantCulture), "externaltranid", externalTranId);
            if (r["result"] is JObject)
            {
                balance = r["result"].Value<decimal>("balance");
                return null;
            }
            log.Error("PT转账失败:" + playerName + "," + r.Value<string>("error"));
            return r.Value<string>("error") ?? "转账失败";
        }

        /// <summary>
        /// 玩家钱包余额；查询失败时抛出异常
        /// </summary>
        public decimal getBalance(string apiUser, string playerName)
        {
            JObject r = Call("balance", "apiuser", apiUser, "playername", playerName);
            if (r["result"] is JObject)
            {
                return r["result"].Value<decimal>("balance");
            }
            throw new Exception("PT余额查询失败:" + r.Value<string>("error"));
        }
    }
}
