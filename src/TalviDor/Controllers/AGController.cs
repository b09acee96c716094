/*
 * Handles the AG game integration for logged-in users. It offers a server-to-server XML
 * verification endpoint, a JSON balance query, and desktop and mobile actions that fetch a game
 * play URL. Each action starts from a session token, read from the session by CSession.GetToken or
 * taken from the request, and loads paul.user.userClass with it. The user's id, type, upline and
 * is_xuxian values then go to paul.AGApi.AGClient to build the URL. The XML endpoint replies
 * through setResult, which passes every value through XmlText; the other actions write Key_Json
 * serialized to JSON or render a view.
 */
using log4net;
using SSCMobile;
using SSCMobile.Controllers;
using ssc.system;
using System;
using System.IO;
using System.Reflection;
using System.Security;
using System.Web;
using System.Web.Mvc;
using System.Xml;
using Utity.Common;
using ClsDatabase;

namespace TalviDor.Controllers
{
    public class AGController : CaiController
    {
        /// <summary>
        /// Static log4net logger named after the declaring type, so every request in this
        /// controller writes through one shared instance.
        /// </summary>
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region
        /// <summary>
        /// Reads an XML request from the raw body, takes the element id and the named properties,
        /// and resolves session_token to a user. It replies with XML status 3 when no user exists,
        /// -2 when no play URL comes back, and 0 with the URL otherwise. The reply is written
        /// straight to Response, and the method returns nothing.
        /// </summary>
        public void client_NoticeTranferVerf()
        {
            String body = string.Empty;
            // The body is read once. If reading fails, the exception is only logged and body stays
            // empty, so LoadXml below then throws on the missing root element.
            using (StreamReader streamReader = new StreamReader(Request.InputStream))
            {
                try
                {
                    body = streamReader.ReadToEnd();
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }

            var xmlDoc = new XmlDocument();
            // A null XmlResolver stops the parser from fetching any external DTD or entity that
            // the posted XML references.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(body);

            // The request must contain /request/element with an id attribute; if either is
            // missing, this line throws a NullReferenceException.
            string id = xmlDoc.SelectSingleNode("/request/element").Attributes["id"].Value;

            string gametype = "";
            string flashid = "";
            string session_token = "";
            string pcode = "";
            string gcode = "";
            string result = "";
            string mUserid = string.Empty;

            // Each properties node is matched by its name attribute, which must be present.
            // Unknown names are ignored, and when a name repeats, the last value wins.
            foreach (XmlNode nodeProperties in xmlDoc.SelectNodes("/request/element/properties"))
            {
                string key = nodeProperties.Attributes["name"].Value;
                if (key.Equals("session_token"))
                {
                    session_token = nodeProperties.InnerText;
                }
                else if ("flashid".Equals(key))
                {
                    flashid = nodeProperties.InnerText;
                }
                else if ("gametype".Equals(key))
                {
                    gametype = nodeProperties.InnerText;
                }
                else if ("userid".Equals(key))
                {
                    mUserid = nodeProperties.InnerText;
                }
                else if ("pcode".Equals(key))
                {
                    pcode = nodeProperties.InnerText;
                }
                else if ("gcode".Equals(key))
                {
                    gcode = nodeProperties.InnerText;
                }
            }

            paul.user.userClass user = new paul.user.userClass(session_token, true);
            // A token with no matching user ends the request with status 3, echoing only id,
            // pcode, gcode and the token, with every account field empty.
            if (!user.isExist)
            {
                result = this.setResult(id, pcode, gcode, "3", "用户登录超时.",
                    "", "", "", "", "", "", "", "", "", session_token, "");
                Response.Write(result);
                return;
            }

            string mid = user.user_id;
            string ttype = user.user_type + "";
            string tupId = user.user_up;
            string is_xuxian = user.is_xuxian;

            paul.AGApi.AGClient agClient = new paul.AGApi.AGClient();
            // Only this endpoint passes flashid; an empty or null URL counts as failure below.
            string uri = agClient.getAGPlayUrlNew(mid, ttype, tupId, is_xuxian, gametype, flashid);

            // Account details are fetched before the URL check so that the -2 reply can still
            // carry the account type, password and currency.
            paul.AGApi.AGUserDetail agUser = agClient.getAGUserDetail(mid, "");

            if (string.IsNullOrEmpty(uri))
            {
                log.Error("获取游戏地址失败:" + uri);
                result = this.setResult(id, pcode, gcode, "-2", "获取游戏地址失败.",
                    mUserid, mUserid, agUser.acType, agUser.agUserPassword, "", "", "", "", agUser.cur, session_token, "");
                Response.Write(result);
                return;
            }

            // mUserid from the request fills both username and userid; gamelevel, vip, domain and
            // ip are always sent empty.
            result = this.setResult(id, pcode, gcode, "0", "",
                mUserid, mUserid, agUser.acType, agUser.agUserPassword, "", "", "", "", agUser.cur, session_token, uri);
            // The success trace records only the element id, not the URL or the account values.
            log.Error("result>>> " + id);
            Response.Write(result);
        }
        #endregion

        /// <summary>
        /// Builds the reply by string concatenation in a fixed property order. The action attribute
        /// is always client_loginVerf. Because each value passes through XmlText, a null becomes an
        /// empty element and markup characters are escaped; for example, a&amp;b is written as
        /// a&amp;amp;b.
        /// </summary>
        public string setResult(String id, String pCode, String gCode, String status, String errDesc, String userName,
                String userId, String acType, String pwd, String gameLevel, String vip, String domain, String ip,
                String cur, String sessionToken, String url)
        {
            return "<?xml version=\"1.0\"?>" + "<response action=\"client_loginVerf\">"
                + "<element id=\"" + XmlText(id) + "\">" + "<properties name=\"pcode\">"
                + XmlText(pCode)
                + "</properties>"
                + "<properties name=\"gcode\">"
                + XmlText(gCode)
                + "</properties>"
                + "<properties name=\"status\">"
                + XmlText(status)
                + "</properties>"
                + "<properties name=\"errdesc\">"
                + XmlText(errDesc)
                + "</properties>"
                + "<properties name=\"username\">" + XmlText(userName) + "</properties>"
                + "<properties name=\"userid\">" + XmlText(userId) + "</properties>"
                + "<properties name=\"actype\">" + XmlText(acType) + "</properties>" + "<properties name=\"pwd\">"
                + XmlText(pwd)
                + "</properties>" + "<properties name=\"gamelevel\">" + XmlText(gameLevel) + "</properties>"
                + "<properties name=\"vip\">" + XmlText(vip) + "</properties>" + "<properties name=\"domain\">"
                + XmlText(domain)
                + "</properties>" + "<properties name=\"ip\">" + XmlText(ip) + "</properties>"
                + "<properties name=\"cur\">"
                + XmlText(cur)
                + "</properties>"
                + "<properties name=\"session_token\">"
                + XmlText(sessionToken)
                + "</properties>"
                + "<properties name=\"url\">" + XmlText(url) + "</properties>" + "</element>" + "</response>";
        }

        /// <summary>
        /// SecurityElement.Escape returns null for null input, so null is mapped to an empty string
        /// first.
        /// </summary>
        private static string XmlText(string value)
        {
            return value == null ? string.Empty : SecurityElement.Escape(value);
        }

        /// <summary>
        /// AG：前台获取余额
        /// </summary>
        public void getAGBalance()
        {
            // The AG_CODE setting, the shared AG_REQUEST_KEY and the user id are the three inputs
            // to the SOAP balance query.
            string agCode = ssc.system.CSettting.getSetting("AG_CODE");
            var token = CSession.GetToken(this);
            Key_Json key_json = new Key_Json();
            if (string.IsNullOrEmpty(token))
            {
                key_json.Key = "error";
                key_json.Value = "请重新登录.";
                this.Response.Write(paul.json.JsonHelper.JsonSerializer(key_json));
                return;
            }
            paul.user.userClass user = new paul.user.userClass(token, true);
            string mUserId = user.user_id;
            paul.ag.agSoapClient agSoapClient = new paul.ag.agSoapClient();
            string balance = agSoapClient.getBalance(paul.AGApi.AGClient.AG_REQUEST_KEY, mUserId, agCode);
            // An empty or null balance is reported as "0" with Key ok, so once a token exists, the
            // client never receives an error from this action.
            if (string.IsNullOrEmpty(balance)) balance = "0";

            key_json.Key = "ok";
            key_json.Value = balance;
            this.Response.Write(paul.json.JsonHelper.JsonSerializer(key_json));
        }
        /// <summary>
        /// 登录AG游戏
        /// </summary>
        public void GetAGPlayUrl()
        {
            string agCode = ssc.system.CSettting.getSetting("AG_CODE");
            Key_Json key_json = new Key_Json();
            // When the SHOW_AG switch is off, the action answers noOpen before any session check.
            if (!ClsAppSetting.SHOW_AG)
            {
                key_json.Key = "noOpen";
                key_json.Value = "即将开启.";
                this.Response.Write(paul.json.JsonHelper.JsonSerializer(key_json));
                return;
            }
            var token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                key_json.Key = "error";
                key_json.Value = "请重新登录.";
                this.Response.Write(paul.json.JsonHelper.JsonSerializer(key_json));
                return;
            }

            // url stays empty if anything in the try block throws. Only the exception message is
            // logged, and the client gets the generic error JSON.
            string url = "";
            try
            {
                string gameType = this.Request["gameType"];
                // A missing gameType request value defaults to "0".
                if (string.IsNullOrEmpty(gameType)) gameType = "0";
                paul.user.userClass user = new paul.user.userClass(token, true);
                var mUserId = user.user_id;
                var tupId = user.user_up;
                var is_xuxian = user.is_xuxian;
                var ttype = user.user_type + "";
                paul.AGApi.AGClient client = new paul.AGApi.AGClient();
                url = client.getAGPlayUrl(mUserId, ttype, tupId, is_xuxian, gameType);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }

            if (!string.IsNullOrEmpty(url))
            {
                key_json.Key = "ok";
                key_json.Value = url;
            }
            else
            {
                key_json.Key = "error";
                key_json.Value = "获取AG游戏地址失败.请联系客服.";
            }

            this.Response.Write(paul.json.JsonHelper.JsonSerializer(key_json));
        }
        /// <summary>
        /// 手机版登录AG游戏
        /// </summary>
        public ActionResult GetAGMoileUrl()
        {
            string agCode = ssc.system.CSettting.getSetting("AG_CODE");
            Key_Json key_json = new Key_Json();
            // With AG switched off, the noOpen JSON is written to Response and the view is still
            // rendered, so both go out in the same response.
            if (!ClsAppSetting.SHOW_AG)
            {
                key_json.Key = "noOpen";
                key_json.Value = "即将开启.";
                this.Response.Write(paul.json.JsonHelper.JsonSerializer(key_json));
                return View();
            }
            var token = CSession.GetToken(this);
            // A missing token, or a token without an existing user, redirects to the site root.
            // Returning null makes MVC treat the result as empty.
            if (string.IsNullOrEmpty(token))
            {
                Response.Redirect("/");
                return null;
            }

            paul.user.userClass user = new paul.user.userClass(token, true);
            if (!user.isExist)
            {
                Response.Redirect("/");
                return null;
            }
            var mUserId = user.user_id;
            paul.AGApi.AGClient client = new paul.AGApi.AGClient();
            // The mobile URL call receives agCode as its last argument, where the desktop call
            // passes gameType.
            string url = client.getAGMobilePlayUrl(mUserId, user.user_type.ToString(), user.user_up, user.is_xuxian,
                    agCode);
            if (!string.IsNullOrEmpty(url))
            {
                key_json.Key = "ok";
                key_json.Value = url;
            }
            else
            {
                key_json.Key = "error";
                key_json.Value = "获取AG游戏地址失败.请联系客服.";
            }
            // The view gets the URL even when it is empty, together with the token; an empty URL
            // is not turned into a redirect or error here.
            ViewData["playUrl"] = url;
            ViewData["Token"] = token;
            string nwip = "";
            // Local_Addr is the server-side address that served this request. It is logged
            // together with the requested host and port.
            if (Request.ServerVariables.Get("Local_Addr") != null)
            {
                nwip = Request.ServerVariables.Get("Local_Addr");//获取本地Ip地址 
            }

            string content = "获取AG游戏地址" + nwip + "," + Request.Url.Host + ":" + Request.Url.Port.ToString();
            string ip = CIP.GetRealIp(Request);//获取用户真实IP。

            // Each request that reaches this point writes one system log row keyed by user id,
            // with the client address from CIP.GetRealIp.
            ClsDatabase.CDBSystemLog.addlog(mUserId, "获取AG游戏地址", content, ip);
            return View();
        }
        /// <summary>
        /// 手机版-AG游戏页面
        /// </summary>
        public ActionResult RedirectAGUrl()
        {
            // The token comes from the query string or form rather than the session, and it is
            // saved into the session before any other check, even if the user lookup below then
            // fails.
            string token = this.Request["token"];
            if (string.IsNullOrEmpty(token))
            {
                // With no token, the action returns a script that shows an alert and sends the top
                // window to the site root.
                return this.Content("<script type=\"text/javascript\">alert('请先登录！');window.top.location=\"/\";</script>");
            }

            CSession.SetToken(this, token);

            string agCode = ssc.system.CSettting.getSetting("AG_CODE");
            Key_Json key_json = new Key_Json();
            // Because this check follows SetToken, the token is stored even when AG is switched
            // off.
            if (!ClsAppSetting.SHOW_AG)
            {
                key_json.Key = "noOpen";
                key_json.Value = "即将开启.";
                this.Response.Write(paul.json.JsonHelper.JsonSerializer(key_json));
                return View();
            }
            paul.user.userClass user = new paul.user.userClass(token, true);
            if (!user.isExist)
            {
                return this.Content("<script type=\"text/javascript\">alert('请先登录！');window.top.location=\"/\";</script>");
            }
            var mUserId = user.user_id;
            var mTupId = user.user_up;
            var mXuXian = user.is_xuxian;
            var mType = user.user_type + "";

            paul.AGApi.AGClient client = new paul.AGApi.AGClient();
            string url = client.getAGMobilePlayUrl(mUserId, mType, mTupId, mXuXian,
                    agCode);
            if (!string.IsNullOrEmpty(url))
            {
                key_json.Key = "ok";
                key_json.Value = url;
            }
            else
            {
                key_json.Key = "error";
                key_json.Value = "获取AG游戏地址失败.请联系客服.";
            }
            ViewData["playUrl"] = url;
            string nwip = "";
            if (Request.ServerVariables.Get("Local_Addr") != null)
            {
                nwip = Request.ServerVariables.Get("Local_Addr");//获取本地Ip地址 
            }

            string content = "获取AG游戏地址" + nwip + "," + Request.Url.Host + ":" + Request.Url.Port.ToString();
            string ip = CIP.GetRealIp(Request);//获取用户真实IP。

            ClsDatabase.CDBSystemLog.addlog(mUserId, "获取AG游戏地址", content, ip);
            return View();
        }
    }
}
