using System;
using System.Data;
using System.Reflection;
using log4net;
using Newtonsoft.Json.Linq;
using paul.Util;

namespace paul.BBINAPI
{
    /// <summary>
    /// BBIN 视讯接口（HTTP GET，JSON 应答 {"result":bool,"data":{...}}；Login 成功时应答进入游戏的 HTML 页）。
    /// 系统参数：BBIN_API_URL 接口地址，BBIN_WEBSITE 站点名，BBIN_KEYB 密钥。
    /// 每个请求带 key = 随机字符 + md5(站点名 + 账号 + 密钥 + 美东日期yyyyMMdd) + 随机字符。
    /// </summary>
    public class CBBINFunction
    {
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly string apiUrl;
        private readonly string website;
        private readonly string keyB;

        public CBBINFunction()
        {
            ClsDatabase.CDBSystem_config config = new ClsDatabase.CDBSystem_config();
            apiUrl = config.GetInfo("BBIN_API_URL");
            if (!apiUrl.EndsWith("/")) apiUrl += "/";
            website = config.GetInfo("BBIN_WEBSITE");
            keyB = config.GetInfo("BBIN_KEYB");
        }

        private string Key(string userName)
        {
            string day = Utity.Common.AMESTime.BeijingTimeToAMESTime(DateTime.Now).ToString("yyyyMMdd");
            return CBBINAPIUtil.GetAKey(4) + paul.validator.md5.getMd5(website + userName + keyB + day).ToLower() + CBBINAPIUtil.GetAKey(6);
        }

        private string Call(string name, string userName, params string[] nameValues)
        {
            string url = HttpUtil.Url(apiUrl + name, "website", website);
            url = HttpUtil.Url(url, nameValues);
            url = HttpUtil.Url(url, "key", Key(userName));
            return HttpUtil.Get(url);
        }

        private static T Model<T>(string json)
        {
            return JObject.Parse(json).ToObject<T>();
        }

        /// <summary>
        /// 创建会员；成功时把 BBIN 账号、密码、上级记到 token 所属用户，失败时 errInfo 为原因
        /// </summary>
        public bool CreateMember(string token, string userName, string upperName, string password, ref string errInfo)
        {
            JObject r = JObject.Parse(Call("CreateMember", userName, "username", userName, "uppername", upperName, "password", password));
            if (r.Value<bool?>("result") != true)
            {
                errInfo = r["data"] == null ? "创建会员失败" : r["data"].Value<string>("Message");
                log.Error("BBIN创建会员失败:" + userName + "," + errInfo);
                return false;
            }
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@bbin_user_id", SqlDbType.NVarChar, 50).Value = userName;
            db.comm.Parameters.Add("@bbin_pwd", SqlDbType.NVarChar, 50).Value = password;
            db.comm.Parameters.Add("@uppername", SqlDbType.NVarChar, 50).Value = upperName ?? "";
            db.comm.Parameters.Add("@token", SqlDbType.NVarChar, 100).Value = token;
            db.excuteSQL("UPDATE [user] SET [bbin_user_id]=@bbin_user_id,[bbin_pwd]=@bbin_pwd,[uppername]=@uppername WHERE [token]=@token");
            return true;
        }

        /// <summary>
        /// 登入：成功为进入游戏厅（page）的 HTML，失败为 JSON（result 为 false）
        /// </summary>
        public string Login(string userName, string upperName, string password, string page)
        {
            return Call("Login", userName, "username", userName, "uppername", upperName, "password", password, "page_site", page, "lang", "zh-cn");
        }

        public LogoutModel Logout(string userName, string upperName, string password)
        {
            return Model<LogoutModel>(Call("Logout", userName, "username", userName));
        }

        /// <summary>
        /// 会员余额；查询失败时抛出异常
        /// </summary>
        public string GetBalance(string userName, string upperName, string password)
        {
            JObject r = JObject.Parse(Call("CheckUsrBalance", userName, "username", userName, "uppername", upperName));
            if (r.Value<bool?>("result") == true && r["data"] is JArray && ((JArray)r["data"]).Count > 0)
            {
                return r["data"][0].Value<string>("Balance");
            }
            throw new Exception("BBIN余额查询失败:" + (r["data"] is JObject ? r["data"].Value<string>("Message") : ""));
        }

        /// <summary>
        /// 额度转换：action IN 转入 BBIN，OUT 转出；remitNo 为转账单号（同一单号不重复转账）
        /// </summary>
        public TransferModel Transfer(string userName, string upperName, string password, string remitNo, int remit, string action)
        {
            return Model<TransferModel>(Call("Transfer", userName, "username", userName, "uppername", upperName, "remitno", remitNo,
                "action", action, "remit", remit.ToString()));
        }

        /// <summary>
        /// 游戏平台（gamekind）的额度转换
        /// </summary>
        public PlatformGameTransferModel PlatformGameTransfer(string userName, string upperName, int gamekind, string password, string transId, string action, int credit)
        {
            return Model<PlatformGameTransferModel>(Call("PlatformTransfer", userName, "username", userName, "uppername", upperName,
                "gamekind", gamekind.ToString(), "transid", transId, "action", action, "credit", credit.ToString()));
        }

        /// <summary>
        /// 查询转账结果：data.Status 为 "1" 表示成功
        /// </summary>
        public PlatformGameCheckTransferModel PlatformGameCheckTransfer(string transId)
        {
            PlatformGameCheckTransferModel m = Model<PlatformGameCheckTransferModel>(Call("CheckTransfer", "", "transid", transId));
            if (m.data == null)
            {
                m.data = new BBINData { Status = "-1", Message = "查询转账失败" };
            }
            return m;
        }

        /// <summary>
        /// 游戏平台（gamekind）的余额；查询失败时抛出异常
        /// </summary>
        public string PlatformGameBalance(string userName, string upperName, string gamekind)
        {
            JObject r = JObject.Parse(Call("PlatformBalance", userName, "username", userName, "uppername", upperName, "gamekind", gamekind));
            if (r.Value<bool?>("result") == true)
            {
                return r["data"].Value<string>("Balance");
            }
            throw new Exception("BBIN游戏平台余额查询失败:" + r["data"].Value<string>("Message"));
        }
    }
}
