/*
 * Signs a logged-in user into the BBIN game platform, creating a platform member on first use,
 * reports the platform balance, and moves money between the local wallet and the platform. Most
 * actions start from the session token, read the user's [user] row by that token, and take the
 * stored platform id, password and upper account from it. When the platform id is empty, a new id
 * and password are generated and registered, and an AG proxy user is added when SHOW_AG is on. The
 * login actions share the LastLoginTime and bbinlogin cookies, which let a repeat request within
 * five minutes skip the remote login. The transfer actions throttle on a TransferTime cookie, then
 * run the balance check, the remote transfer and the local balance update under one static lock.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using paul;

using System.Reflection;

using paul.BBINAPI;
using Utity.Common;
using paul.user;
using ClsDatabase;
using paul.ag;
using paul.json;
using paul.PTApi;

namespace MvcMobile.Controllers
{    
    /// <summary>
    /// Living,欧博视讯功能控制器
    /// </summary>
    public class LivingController : SSCMobile.Controllers.CaiController
    {
        /// <summary>
        /// Shared logger for every action. GetCurrentMethod inside a static field initializer is
        /// the type's static constructor, so DeclaringType resolves to LivingController.
        /// </summary>
        public static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        static string SENDPTAPISIGN = "api-sign@mail.example";
        // 转账的余额检查和扣款在同一把锁内完成
        static readonly object TransferLock = new object();

        ///
        ///视讯入口
        ///
        public ActionResult Index()
        {
      
            // The token is the only key used to find the user. An empty token means no session, so
            // the visitor is sent back to the site root.
            string token = SSCMobile.Controllers.CSession.GetToken(this);

            if (string.IsNullOrEmpty(token))
            {
                // Response.Redirect ends the response, and returning null keeps MVC from rendering
                // a view as well.
                Response.Redirect("/");
                return null;
            }

            paul.services.serverUser_sub service = new paul.services.serverUser_sub();
            bool isOnline = false;
            // service.Login reports through the out flag whether the token belongs to a user who
            // is currently online. Only that flag decides access; the returned message is not
            // used.
            string msg = service.Login(token, out isOnline);
            if (!isOnline)
            {
                Response.Redirect("/");
                return null;
            }

            return View();
        }
             
        /// <summary>
        /// 判断是否已经登录
        /// </summary>
        /// <returns></returns>
        public ActionResult AjaxBBinIsLogin()
        {
            // Checks only that the LastLoginTime cookie exists, not how old it is. A cookie set by
            // an earlier platform login counts as logged in until the browser drops it.
            paul.PTApi.ErrorEntry result = new paul.PTApi.ErrorEntry();
            if (Request.Cookies["LastLoginTime"] != null)
            {
                
                    result.error = "登录成功!";
                    result.errorCode = "ok";
            }
            else
            {
                result.error = "没登录.";
                result.errorCode = "noLogin";
            }

            // Both outcomes are serialized ErrorEntry JSON written straight to the response, with
            // errorCode "ok" or "noLogin". Returning null means no view is rendered after it.
            Response.Write(JsonHelper.JsonSerializer(result));
            return null;
        }
        /// <summary>
        /// BBIN标准登入.
        /// </summary>
        public ActionResult AjaxBBinLogin()
        {
            paul.PTApi.ErrorEntry result = new paul.PTApi.ErrorEntry();
            // AJAX version of the platform login. Every failure is reported as ErrorEntry JSON
            // with errorCode "no". On success, the platform's login response is written unchanged.
            string token = SSCMobile.Controllers.CSession.GetToken(this);

            if (string.IsNullOrEmpty(token))
            {
                result.error = "请重新登录";
                result.errorCode = "no";
                Response.Write(JsonHelper.JsonSerializer(result));

                return null;
            }

            // Maps the numeric page parameter to the platform module name passed to bbin.Login.
            // Any value other than 1 to 5, including a missing one, leaves page empty. Here 1 maps
            // to the lower-case "ball".
            string page="";
            if (Request["page"] == "1")
            {
                page = "ball";
            }
            else if (Request["page"] == "2")
            {
                page = "ltlottery";
            }
            else if (Request["page"] == "3")
            {
                page = "3DHall";
            }
            else if (Request["page"] == "4")
            {
                page = "live";
            }
            else if (Request["page"] == "5")
            {
                page = "game";
            }

            // Parameterized lookup by token. If no row matches, the final else reports that the
            // user must log in again.
            string sql = "select user_id,user_type,user_up,[bbin_user_id],[bbin_pwd],uppername,is_xuxian FROM [user]  where token=@token";
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Clear();
            db.comm.Parameters.AddWithValue("@token", token);
            DataTable dt = db.getDataTable(sql);
            if (dt.Rows.Count > 0)
            {

                string userid = dt.Rows[0]["user_id"].ToString();
                string bbinUserId = dt.Rows[0]["bbin_user_id"].ToString();
                string bbinUserPass = dt.Rows[0]["bbin_pwd"].ToString();
                string bbinUpername = dt.Rows[0]["uppername"].ToString();
                string isXuxian = dt.Rows[0]["is_xuxian"].ToString();

                string LastVisitDate = DateTime.Now.ToString("yyyy-MM-dd");

                string user_type = dt.Rows[0]["user_type"].ToString();
                string user_up = dt.Rows[0]["user_up"].ToString();

                // An empty bbin_user_id means the user has no platform member yet, so one is
                // created before logging in. Otherwise the stored credentials are reused in the
                // else branch.
                if (string.IsNullOrEmpty(bbinUserId))
                {
                    //创建会员登入
                    CBBINFunction bbin = new CBBINFunction();
                    // The local user id is converted to pinyin and lower-cased to form the
                    // readable tail of the platform user name.
                    string strUserName = PinYinConverter.Get(userid).ToLower();
                    ClsDatabase.CDBSystem_config cls_system_config = new ClsDatabase.CDBSystem_config();

                    string bbinTag = cls_system_config.GetInfo("BBIN_TAG");

                    //判断是否虚拟账号
                    if (string.IsNullOrEmpty(isXuxian) || isXuxian == "是")
                    {
                        // Users whose is_xuxian flag is empty or "是" are placed under a fixed
                        // upper account. All others start from the configured "uppername" and are
                        // then moved under their parent's upper account.
                        bbinUpername = "dtest11";
                    }
                    else
                    {

                        //异常账号，用总代，否则用虚拟账号.
                        bbinUpername = cls_system_config.GetInfo("uppername");
                        // Reads the parent id from the user record. With no parent, the configured
                        // "uppername" from the line above stays in effect.
                        string user_up_userid = new paul.user.userClass(userid).getUserInfo("user_up");
                        if (!string.IsNullOrEmpty(user_up_userid))
                        {
                            string user_up_name = new paul.user.userClass(user_up_userid).getUserInfo("bbin_uppername");
                            // In this action, a parent without a bbin_uppername stops the member
                            // creation with an error. Login and loginByToken instead keep the
                            // configured default in that case.
                            if (string.IsNullOrEmpty(user_up_name))
                            {
                                result.error = "NG代理号设置错误！请稍后重试或联系客服专员!";
                                result.errorCode = "no";
                                Response.Write(JsonHelper.JsonSerializer(result));
                                return null;
                            }
                            bbinUpername = user_up_name;
                        }

                    }

                    // Platform user id = BBIN_TAG + GetAKey(4) + pinyin name, cut to at most 20
                    // characters. For example, a 23-character result keeps only its first 20, so
                    // the end of the name is lost.
                    bbinUserId = bbinTag + CBBINAPIUtil.GetAKey(4) + strUserName;
                    if (bbinUserId.Length > 20)
                    {
                        bbinUserId = bbinUserId.Substring(0, 20);
                    }
                    // The platform password is the first 12 characters of getMd5 applied to a
                    // fresh Guid, so every created member gets an unrelated random password.
                    bbinUserPass = paul.validator.md5.getMd5(Guid.NewGuid().ToString()).Substring(0, 12);

                    string errinfo = "";
                    try
                    {
                        // CreateMember returns false and fills errinfo when the platform refuses
                        // the member, and errinfo is shown to the user. The token is passed along
                        // with the new credentials.
                        if (bbin.CreateMember(token, bbinUserId, bbinUpername, bbinUserPass, ref errinfo))
                        {
                            // The AG proxy user is set up only after the BBIN member exists, and
                            // only when the SHOW_AG setting equals "true" ignoring case.
                            string SHOW_AG = ssc.system.CSettting.getSetting("SHOW_AG");
                            if (!string.IsNullOrEmpty(SHOW_AG) && "true".Equals(SHOW_AG.ToLower()))
                            {
                                string AG_CODE = ssc.system.CSettting.getSetting("AG_CODE");

                                agSoapClient ag = new agSoapClient();
                                ag.initProxyUser(paul.AGApi.AGClient.AG_REQUEST_KEY, AG_CODE, userid, user_type, user_up, bbinUserId, "");
                            }


                            // Logs in with the freshly created credentials. The result is either
                            // JSON or page content, which the checks below tell apart.
                            string loginInfo = bbin.Login(bbinUserId, bbinUpername, bbinUserPass, page);
                            // A response beginning with "{" is treated as a LoginModel. A false
                            // result field means the login failed, and the raw text is returned as
                            // the error.
                            if (loginInfo.StartsWith("{"))
                            {
                                if (!JsonHelper.JsonDeserialize<paul.BBINAPI.LoginModel>(loginInfo).result)
                                {
                                    result.error = loginInfo;
                                    result.errorCode = "no";
                                    Response.Write(JsonHelper.JsonSerializer(result));
                                    return null;

                                }
                            }

                            // Text containing the maintenance-notice marker after position 0 is
                            // reported as an error. Any other text counts as success.
                            if (loginInfo.IndexOf("网站维护通知") > 0)
                            {
                                result.error = loginInfo;
                                result.errorCode = "no";
                                Response.Write(JsonHelper.JsonSerializer(result));
                                return null;
                            }
                            else
                            {
                                // The two cookies are set only after the success checks. They let
                                // Login and loginByToken redirect directly within the next five
                                // minutes.
                                Response.Cookies["LastLoginTime"].Value = DateTime.Now.ToString();
                                Response.Cookies["bbinlogin"].Value = "true";
                                Response.Write(loginInfo);
                                return null;
                            }
                        }
                        else
                        {
                            // errinfo holds whatever CreateMember reported when it returned false.
                            result.error = errinfo;
                            result.errorCode = "no";
                            Response.Write(JsonHelper.JsonSerializer(result));
                            return null;

                        }

                    }
                    catch (Exception ex)
                    {
                        // Covers exceptions from member creation, AG setup, login and JSON parsing
                        // alike. Each becomes a generic failure message, with the exception
                        // logged.
                        log.Error(ex);
                        result.error = "登陆失败！请稍后重试或联系客服专员!";
                        result.errorCode = "no";
                        Response.Write(JsonHelper.JsonSerializer(result));
                        return null;

                    }

                }
                else
                {
                    try
                    {
                        //检测会员登入
                        CBBINFunction bbin = new CBBINFunction();
                        // The member already exists, so the stored id, upper account and password
                        // go straight to the platform login.
                        string loginInfo = bbin.Login(bbinUserId, bbinUpername, bbinUserPass, page);
                        if (loginInfo.StartsWith("{"))
                        {
                            if (!JsonHelper.JsonDeserialize<paul.BBINAPI.LoginModel>(loginInfo).result)
                            {
                                result.error = "登陆失败！请稍后重试或联系客服专员!";
                                result.errorCode = "no";
                                Response.Write(JsonHelper.JsonSerializer(result));
                                return null;

                            }
                        }
                       
                         if (loginInfo.IndexOf("网站维护通知") > 0)
                        {
                            result.error = loginInfo;
                            result.errorCode = "no";
                            Response.Write(JsonHelper.JsonSerializer(result));
                            return null;
                        }
                        else
                        {
                            // The cookies are written only on the success path. The failure paths
                            // above return before reaching here.
                            Response.Cookies["LastLoginTime"].Value = DateTime.Now.ToString();
                            Response.Cookies["bbinlogin"].Value = "true";
                            Response.Write(loginInfo);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                        result.error = "登陆失败！请稍后重试或联系客服专员!";
                        result.errorCode = "no";
                        Response.Write(JsonHelper.JsonSerializer(result));
                        return null;

                    }


                    return null;

                }
            }
            else
            {
                // No user row for the token, which means the session token is stale or unknown.
                result.error = "请重新登录系统!";
                result.errorCode = "no";
                Response.Write(JsonHelper.JsonSerializer(result));
                return null;
            }
        }

        /// <summary>
        /// 欧博视讯登录
        /// </summary>
        /// <returns></returns>
        public ActionResult Login()
        {

            // Same page mapping as AjaxBBinLogin, except that 1 maps to "Ball". Unknown values
            // leave page empty.
            string page="";
            if (Request["page"] == "1")
            {
                page = "Ball";
            }
            else if (Request["page"] == "2")
            {
                page = "ltlottery";
            }
            else if (Request["page"] == "3")
            {
                page = "3DHall";
            }
            else if (Request["page"] == "4")
            {
                page = "live";
            }
            else if (Request["page"] == "5")
            {
                page = "game";
            }
            // Unlike the AJAX action, failures here render the loginfailed view with a message in
            // ViewData["message"].
            string token = SSCMobile.Controllers.CSession.GetToken(this); 

            if (string.IsNullOrEmpty(token))
            {

                ViewData["message"] = "请先登录后,再进入游戏.";
                return View("loginfailed");

            }
            // When the SHOW_LIVING switch is off, a script alerts the user and closes the window
            // instead of logging in.
            if (SSCMobile.ClsAppSetting.SHOW_LIVING == false)
            {
                Response.Write("<script>alert('即将开启.');window.close();</script>");
                return null;
            }

            // BBIN_PLAY_URL is the base used for the shortcut redirect and as the fallback page
            // after a failed login. Unlike loginByToken, no default is applied when it is empty.
            string mainUrl = new ClsDatabase.CDBSystem_config().GetInfo("BBIN_PLAY_URL");
            DateTime amesTime = Utity.Common.AMESTime.BeijingTimeToAMESTime(DateTime.Now);
            amesTime=amesTime.AddHours(1);

            string today = amesTime.ToString("yyyyMMdd");
            // Shortcut: a LastLoginTime cookie under five minutes old, together with a bbinlogin
            // cookie, redirects straight into the requested module without calling the platform.
            if (Request.Cookies["LastLoginTime"] != null)
            {
                DateTime LastLoginTime = DateTime.Now;
                // If the cookie does not parse, TryParse sets LastLoginTime to DateTime.MinValue,
                // the age becomes huge, and the shortcut is skipped.
                DateTime.TryParse(Request.Cookies["LastLoginTime"].Value, out LastLoginTime);
                if ((DateTime.Now - LastLoginTime).TotalMinutes < 5)
                {
                    if (Request.Cookies["bbinlogin"] != null)
                    {
                        // The target is BBIN_PLAY_URL + "/cl/?module=System&method=" + page. For
                        // example, page 4 gives ".../cl/?module=System&method=live".
                        Response.Redirect(mainUrl + "/cl/?module=System&method=" + page);
                        return null;
                    }

                }

            }

            // Loads the same columns as AjaxBBinLogin in a different order. Values are read by
            // column name, so the order does not matter.
            string sql = "select user_id,user_up,user_type,[bbin_user_id],[bbin_pwd],uppername,is_xuxian FROM [user] where token=@token";
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Clear();
            db.comm.Parameters.AddWithValue("@token", token);
            DataTable dt = db.getDataTable(sql);
            if (dt.Rows.Count > 0)
            {

                string userid = dt.Rows[0]["user_id"].ToString();
                string bbinUserId = dt.Rows[0]["bbin_user_id"].ToString();
                string bbinUserPass = dt.Rows[0]["bbin_pwd"].ToString();
                string bbinUpername = dt.Rows[0]["uppername"].ToString();
                string isXuxian = dt.Rows[0]["is_xuxian"].ToString();

                string user_up = dt.Rows[0]["user_up"].ToString();
                string user_type = dt.Rows[0]["user_type"].ToString();

                string LastVisitDate = DateTime.Now.ToString("yyyy-MM-dd");

                // Creates the platform member on first use, as in AjaxBBinLogin. The difference is
                // that a parent without a bbin_uppername falls back to the configured default
                // rather than failing.
                if (string.IsNullOrEmpty(bbinUserId))
                {
                    //创建会员登入
                    CBBINFunction bbin = new CBBINFunction();
                    string strUserName = PinYinConverter.Get(userid).ToLower();
                    ClsDatabase.CDBSystem_config cls_system_config = new ClsDatabase.CDBSystem_config();

                    string bbinTag = cls_system_config.GetInfo("BBIN_TAG");


                    //判断是否虚拟账号
                    if (string.IsNullOrEmpty(isXuxian) || isXuxian == "是")
                    {
                        bbinUpername = "dtest11";
                    }
                    else
                    {

                        //异常账号，用总代，否则用虚拟账号.
                        bbinUpername = cls_system_config.GetInfo("uppername");
                        string user_up_userid = new paul.user.userClass(userid).getUserInfo("user_up");
                        if (!string.IsNullOrEmpty(user_up_userid))
                        {
                            string user_up_name = new paul.user.userClass(user_up_userid).getUserInfo("bbin_uppername");
                            // An empty parent upper account keeps the configured "uppername"
                            // instead of stopping.
                            if (!string.IsNullOrEmpty(user_up_name))
                            {
                                bbinUpername = user_up_name;
                            }
                        }

                    }
                  
                    // Same id rule as above: tag + GetAKey(4) + pinyin name, truncated to 20
                    // characters.
                    bbinUserId = bbinTag + CBBINAPIUtil.GetAKey(4) + strUserName;
                    if (bbinUserId.Length > 20)
                    {
                        bbinUserId = bbinUserId.Substring(0, 20);
                    }
                    bbinUserPass = paul.validator.md5.getMd5(Guid.NewGuid().ToString()).Substring(0, 12);

                    string errinfo = "";
                    try
                    {
                        // On refusal, the platform's errinfo text is shown in the loginfailed
                        // view.
                        if (bbin.CreateMember(token, bbinUserId, bbinUpername, bbinUserPass, ref errinfo))
                        {
                            string SHOW_AG = ssc.system.CSettting.getSetting("SHOW_AG");
                            if (!string.IsNullOrEmpty(SHOW_AG) && "true".Equals(SHOW_AG.ToLower()))
                            {
                                string AG_CODE = ssc.system.CSettting.getSetting("AG_CODE");

                                agSoapClient ag = new agSoapClient();
                                ag.initProxyUser(paul.AGApi.AGClient.AG_REQUEST_KEY, AG_CODE, userid, user_type, user_up, bbinUserId, "");
                            }

                            // Logs in right after creation, using the page chosen from the
                            // request.
                            string loginInfo = bbin.Login(bbinUserId, bbinUpername, bbinUserPass, page);
                            // The shortcut cookies are set before the result is checked. Any
                            // completed login call, successful or not, enables the five-minute
                            // redirect on the next request.
                            Response.Cookies["LastLoginTime"].Value = DateTime.Now.ToString();
                            Response.Cookies["bbinlogin"].Value = "true";

                            // A false LoginModel result sends the browser to BBIN_PLAY_URL through
                            // a script instead of showing an error.
                            if (loginInfo.StartsWith("{"))
                            {
                                if (!JsonHelper.JsonDeserialize<paul.BBINAPI.LoginModel>(loginInfo).result)
                                {
                                    Response.Write("<script>window.location.href='" + mainUrl + "';</script>");
                                    return null;
                                }
                            }
                            
                            // The maintenance marker also redirects to the play URL. Any other
                            // response is written to the browser unchanged.
                            if (loginInfo.IndexOf("网站维护通知") > 0)
                            {
                                Response.Write("<script>window.location.href='" + mainUrl + "';</script>");
                                return null;
                            }
                            else
                            {
                                Response.Write(loginInfo);
                                return null;
                            }
                        }
                        else
                        {
                            // CreateMember returned false, and errinfo is its reason.
                            ViewData["message"] = errinfo;
                            return View("loginfailed");
                        }

                    }
                    catch (Exception ex)
                    {

                        log.Error(ex);
                        ViewData["message"] = "登陆失败！请稍后重试或联系客服专员!";
                        return View("loginfailed");
                    }

                }
                else
                {
                    try
                    {
                        //检测会员登入
                        CBBINFunction bbin = new CBBINFunction();
                        // Existing member: logs in with the stored credentials and handles the
                        // result exactly like the creation branch.
                        string loginInfo = bbin.Login(bbinUserId, bbinUpername, bbinUserPass, page);
                        // As in the creation branch, the cookies are written before the result is
                        // inspected.
                        Response.Cookies["LastLoginTime"].Value = DateTime.Now.ToString();
                        Response.Cookies["bbinlogin"].Value = "true";
                        if (loginInfo.StartsWith("{"))
                        {
                            if (!JsonHelper.JsonDeserialize<paul.BBINAPI.LoginModel>(loginInfo).result)
                            {
                                Response.Write("<script>window.location.href='" + mainUrl + "';</script>");
                                return null;
                            }
                        }
                        
                        if (loginInfo.IndexOf("网站维护通知") > 0)
                        {
                            Response.Write("<script>window.location.href='" + mainUrl + "';</script>");
                            return null;
                        }
                        else
                        {
                            Response.Write(loginInfo);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                        ViewData["message"] = "登陆失败！请稍后重试或联系客服专员!";
                        return View("loginfailed");
                    }

                    return null;

                }
            }
            else
            {
                // No user row for the token. Both the text and the loginfailed view are written to
                // the response.
                Response.Write("请登录系统！");
                return View("loginfailed");
            }

        }

        /// <summary>
        /// bbin从总站进入.
        /// </summary>
        public ActionResult Login2()
        {
            // Entry from the main site: the token arrives as a request parameter instead of coming
            // from the session.
            string token = Request["token"];

            if (string.IsNullOrEmpty(token))
            {
                ViewData["message"] = "请先登录后,再进入游戏.";
                return View("loginfailed");
            }
            // Stores the passed token in the session, so later actions that call GetToken see the
            // same user.
            SSCMobile.Controllers.CSession.SetToken(this, token);

            // The rest of the flow is shared with any caller that already holds a token.
            return loginByToken(token);

        }

        /// <summary>
        /// Platform login for an explicit token, with the same steps as Login. It also falls back
        /// to a default play URL when BBIN_PLAY_URL is empty, and creation never fails on a missing
        /// parent upper account.
        /// </summary>
        public ActionResult loginByToken(string token)
        {
            // Page mapping identical to Login: 1 maps to "Ball", and unmapped values leave page
            // empty.
            string page = "";
            if (Request["page"] == "1")
            {
                page = "Ball";
            }
            else if (Request["page"] == "2")
            {
                page = "ltlottery";
            }
            else if (Request["page"] == "3")
            {
                page = "3DHall";
            }
            else if (Request["page"] == "4")
            {
                page = "live";
            }
            else if (Request["page"] == "5")
            {
                page = "game";
            }

            // Checked before any cookie or database work, so a disabled section never reaches the
            // platform.
            if (SSCMobile.ClsAppSetting.SHOW_LIVING == false)
            {
                Response.Write("<script>alert('即将开启.');window.close();</script>");
                return null;
            }

            DateTime amesTime = Utity.Common.AMESTime.BeijingTimeToAMESTime(DateTime.Now);
            amesTime=amesTime.AddHours(1);

            string today = amesTime.ToString("yyyyMMdd");

            // Five-minute shortcut as in Login, but the play URL is read only inside it, and only
            // when both cookies qualify.
            if (Request.Cookies["LastLoginTime"] != null)
            {
                DateTime LastLoginTime = DateTime.Now;
                DateTime.TryParse(Request.Cookies["LastLoginTime"].Value, out LastLoginTime);
                if ((DateTime.Now - LastLoginTime).TotalMinutes < 5)
                {
                    if (Request.Cookies["bbinlogin"] != null)
                    {

                        ClsDatabase.CDBSystem_config cls_system_config = new ClsDatabase.CDBSystem_config();
                        string mainUrl = cls_system_config.GetInfo("BBIN_PLAY_URL");

                        // An empty BBIN_PLAY_URL setting is replaced by a built-in default
                        // address.
                        if (string.IsNullOrEmpty(mainUrl))
                        {
                            mainUrl = "http://games.example/";
                        }
                        // Example: a request with page 5 redirects to the play URL +
                        // "/cl/?module=System&method=game".
                        string playUrl = mainUrl + "/cl/?module=System&method=" + page;

                        Response.Redirect(playUrl);
                        return null;
                    }

                }
                
            }

            // Token lookup for the full login path, reached when the shortcut did not apply.
            string sql = "select user_id,user_up,user_type, [bbin_user_id],[bbin_pwd],uppername,is_xuxian FROM [user] where token=@token";
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Clear();
            db.comm.Parameters.AddWithValue("@token", token);
            DataTable dt = db.getDataTable(sql);
            if (dt.Rows.Count > 0)
            {

                string userid = dt.Rows[0]["user_id"].ToString();
                string bbinUserId = dt.Rows[0]["bbin_user_id"].ToString();
                string bbinUserPass = dt.Rows[0]["bbin_pwd"].ToString();
                string bbinUpername = dt.Rows[0]["uppername"].ToString();
                string isXuxian = dt.Rows[0]["is_xuxian"].ToString();

                string user_up = dt.Rows[0]["user_up"].ToString();
                string user_type = dt.Rows[0]["user_type"].ToString();
           
                string LastVisitDate = DateTime.Now.ToString("yyyy-MM-dd");
                // The play URL is resolved once here and serves as the redirect target for every
                // failure below. The same config object supplies BBIN_TAG and "uppername" for
                // member creation.
                ClsDatabase.CDBSystem_config cls_system_config = new ClsDatabase.CDBSystem_config();
                string mainUrl = cls_system_config.GetInfo("BBIN_PLAY_URL");
                if (string.IsNullOrEmpty(mainUrl))
                {
                    mainUrl = "http://games.example/";
                }
                // No platform member yet: build one, register it, then log in, as in Login.
                if (string.IsNullOrEmpty(bbinUserId))
                {
                    //创建会员登入
                    CBBINFunction bbin = new CBBINFunction();
                    string strUserName = PinYinConverter.Get(userid).ToLower();

                    string bbinTag = cls_system_config.GetInfo("BBIN_TAG");

                    //判断是否虚拟账号
                    if (string.IsNullOrEmpty(isXuxian) || isXuxian == "是")
                    {
                        bbinUpername = "dtest11";
                    }
                    else
                    {
                        

                        //异常账号，用总代，否则用虚拟账号.
                        bbinUpername = cls_system_config.GetInfo("uppername");
                        // The parent's bbin_uppername replaces the configured default only when it
                        // is non-empty.
                        string user_up_userid = new paul.user.userClass(userid).getUserInfo("user_up");
                        if (!string.IsNullOrEmpty(user_up_userid))
                        {
                            string user_up_name = new paul.user.userClass(user_up_userid).getUserInfo("bbin_uppername");
                            if (!string.IsNullOrEmpty(user_up_name))
                            {
                                bbinUpername = user_up_name;
                            }

                        }


                    }

                    // Platform id = BBIN_TAG + GetAKey(4) + pinyin name, capped at 20 characters
                    // by the check below.
                    bbinUserId = bbinTag + CBBINAPIUtil.GetAKey(4) + strUserName;
                    if (bbinUserId.Length > 20)
                    {
                        bbinUserId = bbinUserId.Substring(0, 20);
                    }
                    bbinUserPass = paul.validator.md5.getMd5(Guid.NewGuid().ToString()).Substring(0, 12);

                    string errinfo = "";
                    try
                    {
                        // CreateMember must succeed before the AG proxy setup and the first
                        // platform login run.
                        if (bbin.CreateMember(token, bbinUserId, bbinUpername, bbinUserPass, ref errinfo))
                        {

                            string SHOW_AG = ssc.system.CSettting.getSetting("SHOW_AG");
                            if (!string.IsNullOrEmpty(SHOW_AG) && "true".Equals(SHOW_AG.ToLower()))
                            {
                                string AG_CODE = ssc.system.CSettting.getSetting("AG_CODE");

                                agSoapClient ag = new agSoapClient();
                                ag.initProxyUser(paul.AGApi.AGClient.AG_REQUEST_KEY, AG_CODE, userid, user_type, user_up, bbinUserId, "");
                            }

                            // The cookies written next mark this browser as logged in for the
                            // five-minute shortcut.
                            string loginInfo = bbin.Login(bbinUserId, bbinUpername, bbinUserPass, page);
                            // Set before the result checks, so a failed login still enables the
                            // shortcut.
                            Response.Cookies["LastLoginTime"].Value = DateTime.Now.ToString();
                            Response.Cookies["bbinlogin"].Value = "true";

                            if (loginInfo.StartsWith("{"))
                            {
                                if (!JsonHelper.JsonDeserialize<paul.BBINAPI.LoginModel>(loginInfo).result)
                                {
                                    Response.Write("<script>window.location.href='" + mainUrl + "';</script>");
                                    return null;
                                }
                            }
                            
                            if (loginInfo.IndexOf("网站维护通知") > 0)
                            {
                                Response.Write("<script>window.location.href='" + mainUrl + "';</script>");
                                return null;
                            }
                            else
                            {
                                // Success, or any response without the failure markers, is passed
                                // straight to the browser.
                                Response.Write(loginInfo);
                                return null;
                            }
                        }
                        else
                        {
                            ViewData["message"] = errinfo;
                            return View("loginfailed");
                        }

                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                        ViewData["message"] = "登陆失败！请稍后重试或联系客服专员!";
                        return View("loginfailed");
                    }

                }
                else
                {
                    try
                    {
                        //检测会员登入
                        CBBINFunction bbin = new CBBINFunction();
                        // Existing member: logs in with the stored credentials, then sets the
                        // shortcut cookies.
                        string loginInfo = bbin.Login(bbinUserId, bbinUpername, bbinUserPass, page);
                        Response.Cookies["LastLoginTime"].Value = DateTime.Now.ToString();
                        Response.Cookies["bbinlogin"].Value = "true";
                        //检测登陆
                        if (loginInfo.StartsWith("{"))
                        {
                            if (!JsonHelper.JsonDeserialize<paul.BBINAPI.LoginModel>(loginInfo).result)
                            {
                                Response.Write("<script>window.location.href='" + mainUrl + "';</script>");
                                return null;
                            }
                        }
                     
                        if (loginInfo.IndexOf("网站维护通知") > 0)
                        {
                            Response.Write("<script>window.location.href='" + mainUrl + "';</script>");
                            return null;
                        }
                        else
                        {
                            // After writing the platform response, control falls through to return
                            // null below.
                            Response.Write(loginInfo);
                        }
                    }
                    catch (Exception ex)
                    {


                        log.Error(ex);
                        ViewData["message"] = "登陆失败！请稍后重试或联系客服专员!";
                        return View("loginfailed");
                    }

                    return null;

                }
            }
            else
            {
                // The token matched no user, so a plain message is written and the loginfailed
                // view is returned.
                Response.Write("请登录系统！");
                return View("loginfailed");
            }

        }

        /// <summary>
        /// Logs the user out of the platform with the stored credentials, then renders the Logout
        /// view. A missing user row or a platform error still renders the view, and errors are only
        /// logged.
        /// </summary>
        public ActionResult Logout()
        {

            string usercode;
            string token = SSCMobile.Controllers.CSession.GetToken(this);

            // Only the platform credentials and user id are needed for logout.
            string sql = "select user_id,[bbin_user_id],[bbin_pwd],uppername FROM [user] where token=@token";
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Clear();
            db.comm.Parameters.AddWithValue("@token", token);
            DataTable dt = db.getDataTable(sql);
            if (dt.Rows.Count > 0)
            {

                usercode = dt.Rows[0]["user_id"].ToString();

                string bbinUserId = dt.Rows[0]["bbin_user_id"].ToString();
                string bbinUserPass = dt.Rows[0]["bbin_pwd"].ToString();
                string bbinUpername = dt.Rows[0]["uppername"].ToString();

                try
                {


                    CBBINFunction bbin = new CBBINFunction();
                    // The LogoutModel result is read but does not change what the action returns.
                    LogoutModel result = bbin.Logout(bbinUserId, bbinUpername, bbinUserPass);
                    if (result.result)
                    { var errinfo = result.data.Message; }

                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    
                }


            }


            return View();
        }

        /// <summary>
        /// 查询会员帐户余额
        /// </summary>
        /// <returns></returns>
        public ActionResult CheckUsrBalance()
        {
            // Answers with a JavaScript statement, document.write("..."), so the caller can
            // include the response as a script. Failures write -1, and a token with no user row
            // writes nothing.
            string usercode;
            string token = SSCMobile.Controllers.CSession.GetToken(this);
            try
            {

                // The outer try covers the database lookup, and the inner one covers the platform
                // call. Both report errors the same way.
                string sql = "select user_id,[bbin_user_id],[bbin_pwd],uppername FROM [user] where token=@token";
                ssc.system.manageDB db = new ssc.system.manageDB();
                db.comm.Parameters.Clear();
                db.comm.Parameters.AddWithValue("@token", token);
                DataTable dt = db.getDataTable(sql);
                if (dt.Rows.Count > 0)
                {
                    usercode = dt.Rows[0]["user_id"].ToString();

                    string bbinUserId = dt.Rows[0]["bbin_user_id"].ToString(); ;
                    string bbinUserPass = dt.Rows[0]["bbin_pwd"].ToString();
                    string bbinUpername = dt.Rows[0]["uppername"].ToString();
                    try
                    {
                        CBBINFunction bbin = new CBBINFunction();
                        // Asks the platform for the member's balance. The returned string is
                        // embedded inside the script's double quotes unchanged.
                        string balance = bbin.GetBalance(bbinUserId, bbinUpername, bbinUserPass);
                        // Example: a balance of "125.50" produces document.write("125.50");
                        Response.Write("document.write(\"" + balance + "\");");

                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                        // -1 is the failure marker the calling page receives when the platform
                        // call throws.
                        Response.Write("document.write(\"-1\");");

                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // Reached when the token lookup itself throws.
                Response.Write("document.write(\"-1\");");
            }
            return null;

        }

        #region 转账
        /// <summary>
        /// 执行存款或者提款的操作
        /// </summary>
        /// <returns></returns>
        public ActionResult doTransfer()
        {
            // Form-post transfer between the local wallet and the platform. Results are shown
            // through the doTransfer, Error or default view with ViewData["message"].
            string token = SSCMobile.Controllers.CSession.GetToken(this);

            // Throttle: the first transfer only records the time in the TransferTime cookie. Later
            // ones are refused if the cookie is under 10 seconds old.
            if (Request.Cookies["TransferTime"] == null)
            {
                Response.Cookies["TransferTime"].Value = DateTime.Now.ToString();
            }
            else
            {

                // The cookie holds DateTime.Now.ToString() from the previous request. It is parsed
                // back here and compared with the current time.
                DateTime lasttransfer = Convert.ToDateTime(Request.Cookies["TransferTime"].Value);
                // Example: a cookie 7 seconds old gives 7 < 10, and the request is refused without
                // touching the cookie. At 12 seconds it passes and the cookie is refreshed.
                if (DateTime.Now.Subtract(lasttransfer).TotalSeconds < 10)
                {
                    ViewData["message"] = "转账失败,间隔时间太短， 请再次提交!!";
                    return View("doTransfer");
                }

                // The timestamp is refreshed before the lock and the checks, so even a transfer
                // rejected later resets the 10-second window.
                Response.Cookies["TransferTime"].Value = DateTime.Now.ToString();

            }
            // Holds the static lock across the balance read, the remote transfer and the local
            // balance update. Transfers in this process therefore run one at a time and cannot
            // both pass the same balance check.
            lock (TransferLock)
            {
                //获取来源和目的地
                string sql = "select user_id,user_type,user_money,[bbin_user_id],[bbin_pwd],uppername,is_xuxian FROM [user] where token=@token";
                // The balance is read inside the lock, so it reflects any transfer that finished
                // just before.
                ssc.system.manageDB db = new ssc.system.manageDB();
                db.comm.Parameters.Clear();
                db.comm.Parameters.AddWithValue("@token", token);
                DataTable dt = db.getDataTable(sql);
                if (dt.Rows.Count > 0)
                {
                    // user_money is parsed as decimal. The frozen amount from mone_dongjie is
                    // subtracted from it before any balance check.
                    decimal userBalance = decimal.Parse(dt.Rows[0]["user_money"].ToString());
                    string userid = dt.Rows[0]["user_id"].ToString();
                    string user_type = dt.Rows[0]["user_type"].ToString();
                    string bbinUserId = dt.Rows[0]["bbin_user_id"].ToString();
                    string bbinUserPass = dt.Rows[0]["bbin_pwd"].ToString();
                    string bbinUpername = dt.Rows[0]["uppername"].ToString();
                    string isXuxian = dt.Rows[0]["is_xuxian"].ToString();

                    paul.user.userClass user = new paul.user.userClass(userid);
                    // Frozen money comes back as a double and is converted through its string form
                    // into a decimal, so it can be compared with userBalance.
                    decimal jedjMoney = decimal.Parse(user.mone_dongjie().ToString());
                    // Only user_type "3" may transfer. Per the message, other types are agents and
                    // general agents.
                    if (user_type != "3")
                    {
                        ViewData["message"] = "代理和总代理不允许转账!";
                        return View("doTransfer");
                    }
                    // The form gives the source and target accounts as codes. "0" is the local
                    // wallet, and "10" is the target for which this action checks the balance.
                    string moneyFrom = Request["drpMoneyFrom"];
                    string moneyTo = Request["drpMoneyTo"];
                    string money = Request["txtMoney"];
                    if (string.IsNullOrEmpty(money))
                    {
                        ViewData["message"] = "请填写要转账的金额!";
                        return View("doTransfer");
                    }
                    string inOrOut = "IN";
                    // A non-numeric or fractional amount fails int.TryParse and leaves 0, which
                    // the check below rejects. For example, "100.5" gives 0.
                    int changeMoney = 0;
                    int.TryParse(money, out changeMoney);
                    if (changeMoney <= 0)
                    {
                        ViewData["message"] = "请填写要转账的金额!";
                        return View("doTransfer");
                    }

                    // Users flagged "是", or with an empty flag, are limited to 10000 per transfer.
                    // For example, 10001 is refused and 10000 is allowed.
                    if (string.IsNullOrEmpty(isXuxian) || isXuxian == "是")
                    {
                        if (changeMoney > 10000)
                        {

                            ViewData["message"] = "虚线账号转账金额不得大于10000!";
                            return View("doTransfer");
                        }
                    }


                    // Direction rule: it starts as IN and becomes OUT only when the source is not
                    // "0", the target is "0", and the two differ. From "0" to "10" stays IN after
                    // the balance check.
                    if (moneyFrom == "0")
                    {
                        if (moneyTo == moneyFrom)
                        {
                            ViewData["message"] = "同个账户不能转账";
                            return View();
                        }

                        else
                        {
                            // Example: balance 500, frozen 100, amount 450 gives 400 < 450, so the
                            // transfer is refused before any platform call.
                            if (moneyTo == "10")
                            {
                                if (userBalance - jedjMoney < changeMoney)
                                {
                                    ViewData["message"] = "余额不足,请重新填写转账金额!";
                                    return View();
                                }


                                inOrOut = "IN";
                            }
                        }
                    }
                    else
                    {

                        // Source and target must differ whatever the source is.
                        if (moneyTo == moneyFrom)
                        {
                            ViewData["message"] = "同个账户不能转账";
                            return View();
                        }
                        else
                        {
                            // Moving money from the platform back to the local wallet is the only
                            // case that becomes OUT.
                            if (moneyTo == "0")
                                inOrOut = "OUT";
                        }
                    }

                    // Every transfer that is still IN stops here with the closing notice, so this
                    // action completes only OUT transfers.
                    if (inOrOut == "IN")
                    {
                        ViewData["message"] = "NG即将关闭!";
                        return View("doTransfer");
                    }

                    // The order object supplies the order number, which is sent to the platform
                    // and stored in the local ledger. One number ties both records together.
                    ssc.myadmin.money.orderClass order = new ssc.myadmin.money.orderClass();

             

                    string orderno = order.make_order_id();
                    try
                    {
                        CBBINFunction bbin = new CBBINFunction();
                        // The remote transfer runs first. The local balance is changed only if the
                        // platform reports success.
                        paul.BBINAPI.TransferModel info = bbin.Transfer(bbinUserId, bbinUpername, bbinUserPass, orderno, changeMoney, inOrOut);

                        // A false result goes to the else branch, which logs and shows the
                        // platform's data.Message.
                        if (info.result)
                        {
                            try
                            {


                                double iAddMoney = 0;
                                string tip="";
                                if (inOrOut == "IN")
                                {
                                    tip = "转入 NG";
                                    // IN takes money from the local wallet, so the local change is
                                    // negative. For example, 200 becomes -200.
                                    iAddMoney = -changeMoney;
                                }
                                else if (inOrOut == "OUT")
                                {
                                    tip = "NG 转出";

                                    // OUT returns money to the local wallet, so the local change
                                    // is positive.
                                    iAddMoney = changeMoney;
                                }


                                // Applies the signed change to the local balance. This happens
                                // after the remote transfer, so an exception here leaves the
                                // platform side already done.
                                user.addMoney(iAddMoney);


                                string content = "帐号(" + user.user_id + ") " + tip + "金额:" + changeMoney.ToString() + ",订单号:" + orderno;

                                // Writes a ledger row of type "5" with the signed amount and the
                                // balance read back after addMoney. The order number is used both
                                // as the id and as the reference.
                                order.add(user.is_xuxian, orderno, "5", user.user_id, iAddMoney, Convert.ToDouble(user.getUserInfo("user_money")), "转账", content, orderno, "是");


                                ViewData["user_id"] = user.user_id;
                                ViewData["user_money"] = user.getUserInfo("user_money");
                                ViewData["message"] = "转账成功";
                            }
                            catch (Exception ex)
                            {
                                log.Error(ex);
                                ViewData["message"] = "转账失败,如有疑问请联系客服人员！";
                                return View("Error");
                            }
                        }
                        else
                        {
                        
                            // The platform refused: its message is logged and appended to the
                            // error shown to the user.
                            log.Error(info.data.Message);
                            ViewData["message"] = "转账失败,如有疑问请联系客服人员！" + info.data.Message;
                            return View("Error");
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                        ViewData["message"] = "转账失败,如有疑问请联系客服人员！";
                        return View("Error");
                    }
                }
            }
            return View("doTransfer");

        }

        /// <summary>
        /// 执行存款或者提款的操作
        /// </summary>
        /// <returns></returns>
        public ActionResult submitTransfer()
        {
            // AJAX version of doTransfer. Every outcome is a JSON-style quoted string, "suc" on
            // success or the error message, and IN transfers are allowed here.
            string token = SSCMobile.Controllers.CSession.GetToken(this);

            if (Request.Cookies["TransferTime"] == null)
            {
                Response.Cookies["TransferTime"].Value = DateTime.Now.ToString();
            }
            else
            {

                // Same 10-second TransferTime throttle as doTransfer. A refusal writes the quoted
                // message instead of rendering a view.
                DateTime lasttransfer = Convert.ToDateTime(Request.Cookies["TransferTime"].Value);
                if (DateTime.Now.Subtract(lasttransfer).TotalSeconds < 10)
                {
                    ViewData["message"] = "转账失败，间隔时间太短，请再次提交!!";
                    // The message is wrapped in double quotes so the caller receives a JSON string
                    // value.
                    Response.Write("\"" + ViewData["message"] + "\"");
                    return null;
                }

                Response.Cookies["TransferTime"].Value = DateTime.Now.ToString();

            }
            // Same static lock as doTransfer, so the form and AJAX transfers in this process also
            // run one at a time against each other.
            lock (TransferLock)
            {
                //获取来源和目的地
                string sql = "select user_id,user_type,user_money,[bbin_user_id],[bbin_pwd],uppername,is_xuxian FROM [user] where token=@token";
                ssc.system.manageDB db = new ssc.system.manageDB();
                db.comm.Parameters.Clear();
                db.comm.Parameters.AddWithValue("@token", token);
                DataTable dt = db.getDataTable(sql);
                if (dt.Rows.Count > 0)
                {
                    decimal userBalance = decimal.Parse(dt.Rows[0]["user_money"].ToString());
                    string userid = dt.Rows[0]["user_id"].ToString();
                    string user_type = dt.Rows[0]["user_type"].ToString();
                    string bbinUserId = dt.Rows[0]["bbin_user_id"].ToString();
                    string bbinUserPass = dt.Rows[0]["bbin_pwd"].ToString();
                    string bbinUpername = dt.Rows[0]["uppername"].ToString();
                    string isXuxian = dt.Rows[0]["is_xuxian"].ToString();

                    paul.user.userClass user = new paul.user.userClass(userid);
                    // The frozen amount is taken as a double, then turned into a decimal through
                    // its string form for comparison with the decimal balance.
                    double jedjMoney = user.mone_dongjie();

                    decimal djMoney = decimal.Parse(jedjMoney.ToString());
                    // Only user_type "3" may transfer.
                    if (user_type != "3")
                    {

                        string content = "代理和总代理不允许转账!";
                        Response.Write("\"" + content + "\"");
                        return null;
             
                    }
                    // This action reads the MoneyFrom, MoneyTo and Money parameters rather than
                    // the form field names used by doTransfer.
                    string moneyFrom = Request["MoneyFrom"];
                    string moneyTo = Request["MoneyTo"];
                    string money = Request["Money"];
                    if (string.IsNullOrEmpty(money))
                    {
                        string content = "请填写要转账的金额!";
                        Response.Write("\"" + content + "\"");
                        return null;
                    }
                    string inOrOut = "IN";
                    int changeMoney = 0;
                    int.TryParse(money, out changeMoney);
                    // Zero, negative and unparsable amounts are rejected. int.TryParse leaves 0
                    // for text such as "abc".
                    if (changeMoney <= 0)
                    {
                        string content = "请填写要转账的金额!";
                        Response.Write("\"" + content + "\"");
                        return null;
                    }

                    if (string.IsNullOrEmpty(isXuxian) || isXuxian == "是")
                    {
                        if (changeMoney > 10000)
                        {

                            string content = "虚线账号转账金额不得大于10000";
                            Response.Write("\"" + content + "\"");
                            return null;
                   
                        }
                    }

               

                    // Source "0" is the local wallet. Only the target "10" gets the early balance
                    // check, and the general IN check below covers the other IN cases.
                    if (moneyFrom == "0")
                    {
                        string content;
                        if (moneyTo == moneyFrom)
                        {
                            // When source and target are both "0", a view is rendered instead of a
                            // quoted message.
                            return View();
                        }

                        else
                        {
                            if (moneyTo == "10")
                            {
                                // Available = balance - frozen. Example: 300 - 50 = 250, so an
                                // amount of 260 is refused.
                                if (userBalance - djMoney < changeMoney)
                                {
                                    content = "余额不足,请重新填写转账金额!";
                                    Response.Write("\"" + content + "\"");
                                    return null;
                                }


                                inOrOut = "IN";
                            }
                        }
                    }
                    else
                    {
                        string content;
                        if (moneyTo == moneyFrom)
                        {
                            content = "同个账户不能转账";
                            Response.Write("\"" + content + "\"");
                            return null;
                        }
                        else
                        {
                            // Only a move to "0" from another account becomes OUT. For example,
                            // from "5" to "10" stays IN.
                            if (moneyTo == "0")
                                inOrOut = "OUT";
                        }
                    }

                    // Rechecks the balance for every IN transfer, including those whose target is
                    // not "10", before the platform is called.
                    if (inOrOut == "IN")
                    {
                        if (userBalance - djMoney < changeMoney)
                        {
                            string content = "余额不足,请重新填写转账金额!";
                            Response.Write("\"" + content + "\"");
                            return null;
                        }
                    }

                    ssc.myadmin.money.orderClass order = new ssc.myadmin.money.orderClass();



                    string orderno = order.make_order_id();
                    try
                    {
                        CBBINFunction bbin = new CBBINFunction();
                        // The platform transfer comes first. Local changes follow only when
                        // info.result is true.
                        paul.BBINAPI.TransferModel info = bbin.Transfer(bbinUserId, bbinUpername, bbinUserPass, orderno, changeMoney, inOrOut);

                        if (info.result)
                        {
                            try
                            {


                                double iAddMoney = 0;
                                string tip = "";
                                if (inOrOut == "IN")
                                {
                                    tip = "转入 NG";
                                    // IN debits the local wallet by the amount, and OUT credits
                                    // it.
                                    iAddMoney = -changeMoney;
                                }
                                else if (inOrOut == "OUT")
                                {
                                    tip = "NG 转出";

                                    iAddMoney = changeMoney;
                                }


                                // Applies the signed amount locally, then reads the new balance
                                // back for the ledger row.
                                user.addMoney(iAddMoney);


                                string content = "帐号(" + user.user_id + ") " + tip + "金额:" + changeMoney.ToString() + ",订单号:" + orderno;

                                // Same ledger entry as doTransfer: type "5", the signed amount,
                                // the post-update balance and the order number.
                                order.add(user.is_xuxian, orderno, "5", user.user_id, iAddMoney, Convert.ToDouble(user.getUserInfo("user_money")), "转账", content, orderno, "是");


                                ViewData["user_id"] = user.user_id;
                                ViewData["user_money"] = user.getUserInfo("user_money");
                                // "suc" is the success marker the caller receives. The ViewData
                                // values set above are not part of this response.
                                Response.Write("\"suc\"");

                            }
                            catch (Exception ex)
                            {
                                log.Error(ex);
                                string content = "转账失败,如有疑问请联系客服人员！";
                                Response.Write("\"" + content + "\"");
                                return null;
                            }
                        }
                        else
                        {

                            // The platform refused the transfer, and its message is logged and
                            // appended to the quoted error.
                            log.Error(info.data.Message);
                            string content = "转账失败,如有疑问请联系客服人员！" + info.data.Message;
                            Response.Write("\"" + content + "\"");
                            return null;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                        string content = "转账失败,如有疑问请联系客服人员！";
                        Response.Write("\"" + content + "\"");
                        return null;
                    }
                }
                else
                    return null;
            }
            return null;

        }
        #endregion

        /// <summary>
        /// Shows the online transfer page after re-validating the account with
        /// CheckLoginLoginAgain. For an existing user it also prepares a deposit link.
        /// </summary>
        public ActionResult Transfer_online()
        {
            //每次点击体育游戏，需重新验证用户账户状态
            if (!this.CheckLoginLoginAgain())
                return null;


            string action;
            try
            {
                action = Request["action"];
            }
            catch (Exception ex)
            {
                log.Error(ex);
                ViewData["message"] = "内部错误!";
                return View("Error");
            }
            string token = SSCMobile.Controllers.CSession.GetToken(this);
            // Looks the user up by token. When the user does not exist, the view renders without a
            // depositUrl.
            paul.user.userClass user = new paul.user.userClass(token, true);
            if (user.isExist)
            {
                string userid = user.user_number;
                string depositUrl = ssc.system.CSettting.getSetting("SYSTEM_DEPOSIT_URL", false);
                // Deposit link = SYSTEM_DEPOSIT_URL + "?id=" + user_number + "&token=" + token.
                // Example: a base of ".../pay" gives ".../pay?id=<number>&token=<token>".
                depositUrl = depositUrl + "?id=" + userid + "&token=" + token;
                ViewData["depositUrl"] = depositUrl;
            }


            return View();
        }

        /// <summary>
        /// 转账.
        /// </summary>
        /// <returns></returns>
        public ActionResult Transfer()
        {
            // A posted txtMoney means the transfer form was submitted, so the work is handed to
            // doTransfer. Otherwise the form is prepared.
            if (Request["txtMoney"] != null)
                return doTransfer();
            string token = SSCMobile.Controllers.CSession.GetToken(this);
            //获取来源和目的地
            string sql = "select user_id,user_up,user_type,user_money,[bbin_user_id],[bbin_pwd],uppername,is_xuxian FROM [user] where token=@token";
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Clear();
            db.comm.Parameters.AddWithValue("@token", token);
            DataTable dt = db.getDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                decimal userBalance = decimal.Parse(dt.Rows[0]["user_money"].ToString());
                string usercode = dt.Rows[0]["user_id"].ToString();
                string bbinUserId = dt.Rows[0]["bbin_user_id"].ToString();
                string bbinUserPass = dt.Rows[0]["bbin_pwd"].ToString();
                string bbinUpername = dt.Rows[0]["uppername"].ToString();
                string isXuxian = dt.Rows[0]["is_xuxian"].ToString();
                string user_up = dt.Rows[0]["user_up"].ToString();
                string user_type = dt.Rows[0]["user_type"].ToString();
                ViewData["user_id"] = usercode;
                ViewData["user_money"] = userBalance;

                // Without a platform id, a new id and password are generated here. This method
                // only passes them to the AG proxy setup and does not call CreateMember.
                if (string.IsNullOrEmpty(bbinUserId))
                {
                    //创建会员登入
                    CBBINFunction bbin = new CBBINFunction();
                    string strUserName = PinYinConverter.Get(usercode).ToLower();
                    ClsDatabase.CDBSystem_config cls_system_config = new ClsDatabase.CDBSystem_config();
                    string bbinTag = cls_system_config.GetInfo("BBIN_TAG");
                    // Same id rule as the login actions: BBIN_TAG + GetAKey(4) + pinyin name, cut
                    // to 20 characters.
                    bbinUserId = bbinTag + CBBINAPIUtil.GetAKey(4) + strUserName;
                    if (bbinUserId.Length > 20)
                    {
                        bbinUserId = bbinUserId.Substring(0, 20);
                    }
                    bbinUserPass = paul.validator.md5.getMd5(Guid.NewGuid().ToString()).Substring(0, 12);


                    //判断是否虚拟账号
                    if (!string.IsNullOrEmpty(isXuxian) && isXuxian != "是")
                    {
                        //异常账号，用总代，否则用虚拟账号.
                        var uppername = cls_system_config.GetInfo("uppername");
                        // For users not flagged "是" who have a parent, the parent's bbin_uppername
                        // must be set. Otherwise the loginfailed view is shown.
                        var user_up_userid = new paul.user.userClass(usercode).getUserInfo("user_up");
                        if (!string.IsNullOrEmpty(user_up_userid))
                        {
                            var user_up_name = new paul.user.userClass(user_up_userid).getUserInfo("bbin_uppername");
                            if (string.IsNullOrEmpty(user_up_name))
                            {
                                ViewData["message"] = "NG代理号设置错误！请稍后重试或联系客服专员！";
                                return View("loginfailed");
                            }
                        }

                    }
                    //创建ag账号
                    try
                    {
                        // AG setup runs only when SHOW_AG is "true" ignoring case. Any exception
                        // here is logged and shown as an AG creation failure.
                        string SHOW_AG = ssc.system.CSettting.getSetting("SHOW_AG");
                        if (!string.IsNullOrEmpty(SHOW_AG) && "true".Equals(SHOW_AG.ToLower()))
                        {
                            string AG_CODE = ssc.system.CSettting.getSetting("AG_CODE");

                            agSoapClient ag = new agSoapClient();
                            ag.initProxyUser(paul.AGApi.AGClient.AG_REQUEST_KEY, AG_CODE, usercode, user_type, user_up, bbinUserId, "");
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                        ViewData["message"] = "创建AG账号失败，请稍后重试！";
                        return View("Error");
                    }



                }
            }
            return View();

        }


        /// <summary>
        /// Moves changeMoney out of one BBIN platform game, given by gamekind, then waits two
        /// seconds and confirms the transfer by order number. On success it returns true and sets
        /// balance to the game's new balance, tip to the ledger text, and updateMoney to
        /// +changeMoney for the caller's local credit. On failure it writes a ChangeResult JSON
        /// error to the response and returns false, so the caller must not write again. userMoney
        /// and djMoney are not consulted here.
        /// </summary>
        public bool BBINPlatformGameTransferOUT(int gamekind, string gamekind_name, ChangeResult result, string userMoney, decimal djMoney, int changeMoney, string ngUser, string upperName, string orderNo, out string balance, out string tip, out double updateMoney)
        {
            tip = "";
            updateMoney = 0;
            string password = "";
            balance = ""; //游戏平台当前余额
            CBBINFunction bbin = new CBBINFunction();
            paul.BBINAPI.PlatformGameTransferModel info;
            // The transfer is sent with an empty password and direction "OUT".
            info = bbin.PlatformGameTransfer(ngUser, upperName, gamekind, password, orderNo, "OUT", changeMoney);



            // An immediate refusal stops before the status check.
            if (!info.result)
            {
                log.Error(gamekind_name + "转出失败." + info.data.Message);

                result.status = "error";
                result.msg = "转账失败,如有疑问请联系客服人员! " + info.data.Message;
                Response.Write(JsonHelper.JsonSerializer<ChangeResult>(result));
                return false;
            }
            //查询可能需要等待才查得到，所以延时2秒
            System.Threading.Thread.Sleep(2000);
            // The two-second wait above gives the platform time to record the order before its
            // status is queried.
            var checkRes = bbin.PlatformGameCheckTransfer(orderNo);
            // Only status "1" counts as confirmed. Any other status is reported as a failure,
            // using the message from the original transfer response.
            if (checkRes.data.Status == "1")//成功
            {
                balance = bbin.PlatformGameBalance(ngUser, upperName, gamekind.ToString());
                tip = "转出 " + gamekind_name;
                // A positive amount means the local wallet is credited by the caller. For example,
                // 300 out of the game gives updateMoney 300.
                updateMoney = changeMoney;

            }
            else
            {
                log.Error(gamekind_name + "转出失败." + info.data.Message);

                result.status = "error";
                result.msg = "转账失败,如有疑问请联系客服人员! " + info.data.Message;
                Response.Write(JsonHelper.JsonSerializer<ChangeResult>(result));
                return false;
            }
            return true;


        }

        /// <summary>
        /// Mirror of the OUT helper for moving money into a game. It first checks the local
        /// available balance, then transfers, waits two seconds and confirms by order number. On
        /// success, updateMoney is -changeMoney, which is the amount to debit locally.
        /// </summary>
        public bool BBINPlatformGameTransferIN(int gamekind, string gamekind_name, ChangeResult result, string userMoney, decimal djMoney, int changeMoney, string ngUser, string upperName, string orderNo, out string balance, out string tip, out double updateMoney)
        {
            tip = "";
            updateMoney = 0;
            balance = ""; //游戏平台当前余额
            string password = "";
            
            // Available = userMoney parsed as a decimal, minus djMoney. Example: "1000" - 200 =
            // 800, so an amount of 900 is refused before any platform call.
            if (decimal.Parse(userMoney) - djMoney < changeMoney)
            {
                result.status = "error";
                result.msg = "余额不足,请重新填写转账金额!";
                Response.Write(JsonHelper.JsonSerializer<ChangeResult>(result));


                return false;
            }
            CBBINFunction bbin = new CBBINFunction();
            paul.BBINAPI.PlatformGameTransferModel info;
            // Direction "IN" with an empty password, under the same order number that the
            // confirmation query uses.
            info = bbin.PlatformGameTransfer(ngUser, upperName, gamekind, password, orderNo, "IN", changeMoney);



            if (!info.result)
            {
                log.Error("转入" + gamekind_name + "失败." + info.data.Message);

                result.status = "error";
                result.msg = "转账失败,如有疑问请联系客服人员! " + info.data.Message;
                Response.Write(JsonHelper.JsonSerializer<ChangeResult>(result));
                return false;
            }
            //查询可能需要等待才查得到，所以延时2秒
            System.Threading.Thread.Sleep(2000);
            var checkRes = bbin.PlatformGameCheckTransfer(orderNo);
            if (checkRes.data.Status == "1")//成功
            {
                balance = bbin.PlatformGameBalance(ngUser, upperName, gamekind.ToString());
                tip = "转入 " + gamekind_name;
                // A negative amount tells the caller to debit the local wallet. For example, 500
                // into the game gives -500.
                updateMoney = -changeMoney;


            }
            else
            {
                log.Error("转入" + gamekind_name + "失败." + info.data.Message);

                result.status = "error";
                result.msg = "转账失败,如有疑问请联系客服人员! " + info.data.Message;
                Response.Write(JsonHelper.JsonSerializer<ChangeResult>(result));
                return false;
            }

            return true;

        }

        /// <summary>
        /// 查询额度转换
        /// </summary>
        /// <returns></returns>
        public ActionResult ChangeMoney()
        {
            // Delegates the conversion to Transfer.Exchange with the token, the target code, the
            // amount and the client IP, and returns its text as the response.
            string token = SSCMobile.Controllers.CSession.GetToken(this);
            string code = Request["code"];
            string moneyText = Request["money"];
            double money = 0;
            // An unparsable money value leaves 0, which is passed to Exchange unchanged.
            double.TryParse(moneyText, out money);
            paul.user.Transfer transfer = new paul.user.Transfer();

            // Whatever string Exchange returns becomes the response body unchanged.
            return Content(transfer.Exchange(token, code, money, Request.UserHostAddress));

        }

        /// <summary>
        /// Returns Transfer.GetBalance for the session token and the requested code as plain
        /// content.
        /// </summary>
        public ActionResult GetBalance()
        {

            string token = SSCMobile.Controllers.CSession.GetToken(this);
            string code = Request["code"];
            paul.user.Transfer transfer = new paul.user.Transfer();

            // The balance text is passed through as the response body unchanged.
            return Content(transfer.GetBalance(token, code));

        }



    }

}
