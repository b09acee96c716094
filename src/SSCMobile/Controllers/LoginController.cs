/*
 * Handles sign-in, sign-out, registration and password changes for user accounts, turning form
 * fields into calls on the user service objects and turning their replies into plain text, JSON or
 * redirects. The login actions hash the password with MD5 and pass a session id to
 * dbserverUser.login; on success, Login, AjaxLogin and AjaxRegister store a new GUID session id
 * through CSession.SetToken. ChangePassword and ChangeFundPassword later read that token back with
 * CSession.GetToken and pass it to service.Login before calling any user method. Registration and
 * some logins compare the submitted code with Session["graphicsValidator"], so that value must
 * already exist in the session or the check fails. The account-changing services reply with XML in
 * which a result element of "no" means rejection, with the reason in a message element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web;
using paul;
using System.Data.SqlClient;
using System.Xml;
using paul.validator;
using paul.services;
using Utity.Common;
using paul.json;
using SSCMobile.Models;
using System.Text.RegularExpressions;

namespace SSCMobile.Controllers
{
    /// <summary>
    /// Actions either return an ActionResult or write straight to Response; those that write
    /// directly return null or void, so MVC adds no view output after the text.
    /// </summary>
    public class LoginController : Controller
    {
        /// <summary>
        /// Shared logger for this controller type; each catch block here logs the exception to it
        /// before writing a short generic reply.
        /// </summary>
        public static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        //
        // GET: /Login/
        public ActionResult Index()
        {
            // isWap records the CMobileUtil.IsWap verdict; non-WAP visitors are redirected before
            // any view data is set.
            bool isWap = true;
            // agent is the domain part taken from the request URL, used below to build the www
            // redirect target.
            string agent = CMobileUtil.GetUrlDomainName(Request.Url.ToString());
            if (!CMobileUtil.IsWap(Request))
            {
                isWap = false;
                if(Request.Url.ToString().IndexOf("www")>0)
                {
                    return Redirect(String.IsNullOrEmpty(agent) ? "/" : "http://www." + agent);
                }
                return Redirect("/");
            }
            // The view reads the configured system name from ViewData.
            ViewData["SYSTEM_NAME"] = ClsAppSetting.SYSTEM_NAME;
            return View();
        }

        public ActionResult AGLogin()
        {
            return View("AGLogin");
        }


        public ActionResult ForgotPassword()
        {
            return View();
        }
        /// <summary>
        /// 修改密码
        /// </summary>
        /// <returns></returns>
        public ActionResult ChangePassword()
        {
            // The token is the session id stored by a login action; without one the caller is sent
            // to the login page rather than given a text reply.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Redirect("/login/index");
            }
            string oldPwd = Request["oldPwd"];
            string newPwd1 = Request["newPwd1"];
            string newPwd2 = Request["newPwd2"];
            // Each validation failure writes a plain-text message and returns null, so the client
            // reads the message as the whole response body.
            if (string.IsNullOrEmpty(oldPwd))
            {
                Response.Write("请填写原始密码");
                return null;
            }
            if (string.IsNullOrEmpty(newPwd1))
            {
                Response.Write("请填写新密码");
                return null;
            }
            // newPwd1 is already known to be non-empty here, so an empty or missing confirmation
            // always counts as a mismatch.
            if (newPwd1 != newPwd2)
            {
                Response.Write("新密码与确认密码不一致");
                return null;
            }

            string pwdType = Request["PassWordType"];//0=登陆密码 1=资金密码
            try
            {

                // A new dbserverUser is bound to the caller only after Login accepts the stored
                // token; isSucc false means the service rejected it.
                paul.services.servermain service = new paul.services.dbserverUser();
                bool isSucc = false;
                service.Login(token, out  isSucc);
                if (!isSucc)
                {
                    // Replies after this point are wrapped in double quotes, unlike the validation
                    // messages above, so the client gets them as JSON string literals.
                    Response.Write("\"请重新登录！\"");
                    return null;

                }

                // Both passwords go through the same MD5 helper used by the login actions, so the
                // service receives only hashes from this controller.
                oldPwd = paul.validator.md5.getMd5(oldPwd);
                newPwd1 = paul.validator.md5.getMd5(newPwd1);
                // The cast is needed because userPassword is called on dbserverUser, not on the
                // servermain variable type; the new hash is passed first and the old hash second.
                string replyXml = ((paul.services.dbserverUser)service).userPassword(newPwd1, oldPwd);
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(replyXml);
                // A result of "no" is a rejection and any other text counts as success; if the
                // element is missing, Item(0) is null, and reading InnerText throws a
                // NullReferenceException that lands in the catch block.
                if (xmlDoc.GetElementsByTagName("result").Item(0).InnerText == "no")
                {
                    // A rejection with an empty message writes nothing here and falls through to
                    // return View() at the end of the method.
                    if (xmlDoc.GetElementsByTagName("message").Item(0).InnerText != "")
                    {
                        string message = xmlDoc.GetElementsByTagName("message").Item(0).InnerText;
                        Response.Write("\"" + message + "\"");
                        return null;
                    }
                }
                else
                {
                    Response.Write("\"修改密码成功\"");
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                Response.Write("内部错误");
                return null;
            }
            // Reached only when the service answered "no" with an empty message.
            return View();
        }
        /// <summary>
        /// 资金密码修改
        /// </summary>
        /// <returns></returns>
        public ActionResult ChangeFundPassword()
        {
            // Same flow as ChangePassword, but the fund password is changed through
            // userPasswordMoney and different messages are written.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Redirect("/login/index");
            }
            string oldPwd = Request["oldPwd"];
            string newPwd1 = Request["newPwd1"];
            string newPwd2 = Request["newPwd2"];
            if (string.IsNullOrEmpty(oldPwd))
            {
                Response.Write("请填写旧资金密码");
                return null;
            }
            if (string.IsNullOrEmpty(newPwd1))
            {
                Response.Write("请填写新资金密码");
                return null;
            }

            if (newPwd1 != newPwd2)
            {
                Response.Write("输入的两次资金密码不一致");
                return null;
            }
            string pwdType = Request["PassWordType"];//0=登陆密码 1=资金密码
            try
            {
                paul.services.servermain service = new paul.services.dbserverUser();
                bool isSucc = false;
                // Login binds this service instance to the stored token; userPasswordMoney below
                // is called on that same instance.
                service.Login(token, out  isSucc);
                if (!isSucc)
                {
                    Response.Write("\"请重新登录！\"");
                    return null;

                }

                oldPwd = paul.validator.md5.getMd5(oldPwd);
                newPwd1 = paul.validator.md5.getMd5(newPwd1);
                // As with userPassword, the new hash comes first and the old hash second.
                string replyXml = ((paul.services.dbserverUser)service).userPasswordMoney(newPwd1, oldPwd);
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(replyXml);
                // The same rule as in ChangePassword: "no" means rejection and anything else means
                // success.
                if (xmlDoc.GetElementsByTagName("result").Item(0).InnerText == "no")
                {
                    if (xmlDoc.GetElementsByTagName("message").Item(0).InnerText != "")
                    {
                        string message = xmlDoc.GetElementsByTagName("message").Item(0).InnerText;
                        Response.Write("\"" + message + "\"");
                        return null;
                    }
                }
                else
                {
                    Response.Write("\"资金修改密码成功\"");
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // The exception goes only to the log; the client gets a fixed message.
                Response.Write("发生了意外错误。 如果此问题仍然存在，请联系客服人员。");
                return null;
            }
            return View();
        }
        public ActionResult OutLogin()
        {
            // The token is read before ClearToken runs.
            string key = CSession.GetToken(this);
            CSession.ClearToken(this);
            // Both branches redirect to the home index, so the showweb setting does not change
            // where the user ends up.
            if (System.Configuration.ConfigurationManager.AppSettings["showweb"] != null)
            {
                bool isshowweb = System.Configuration.ConfigurationManager.AppSettings["showweb"] == "true";

                return RedirectToAction("Index", "home");
            }
            return RedirectToAction("Index", "home");
        }



        /// <summary>
        /// POST only. Each reply is JSON with Key -1 for input or server errors, 0 for a wrong
        /// verification code and 1 for success, and Value carries the message.
        /// </summary>
        [HttpPost]
        public ActionResult AjaxRegister()
        {
            #region   检测输入
            //用户名
            string username = Request["username"];
            if (String.IsNullOrWhiteSpace(username))
            {
                var result = new
                {
                    Key = -1,
                    Value = "用户名不能为空！"
                };
                return Json(result);
            }
            // With default .NET options, \d and \w are Unicode-aware and \w includes underscore,
            // so "user_01" passes if the whole name is 4 to 20 such characters.
            Regex r = new Regex("^[\\d\\w]{4,20}$");
            if (!r.IsMatch(username))
            {
                var result = new
                {
                    Key = -1,
                    Value = "用户名只能是4-20位的字母和数字！"
                };
                return Json(result);
            }

            // The lower-cased name must equal an entry exactly, so "Admin" is rejected but
            // "admin1" is not.
            var forbiddenNames = new List<string>() { "admin", "user", "administrtor", "home" };
            if (forbiddenNames.Contains(username.ToLower()))
            {
                var result = new
                {
                    Key = -1,
                    Value = "用户名包含特殊字符，请选择其他名称！"
                };
                return Json(result);
            }

            string pwd = Request["password"];
            //密码
            if (String.IsNullOrWhiteSpace(pwd))
            {
                var result = new
                {
                    Key = -1,
                    Value = "密码不能为空！"
                };
                return Json(result);
            }
            // Only ASCII letters and digits, 6 to 20 characters: "abc123" passes and "abc 123"
            // fails.
            r = new Regex("^[0-9a-zA-Z]{6,20}$");
            if (!r.IsMatch(pwd))
            {
                var result = new
                {
                    Key = -1,
                    Value = "密码只能是6-20位的字母或数字！"
                };
                return Json(result);
            }

            string password_confirm = Request["password_confirm"];
            if (String.IsNullOrWhiteSpace(password_confirm))
            {
                var result = new
                {
                    Key = -1,
                    Value = "确认密码不能为空！"
                };
                return Json(result);
            }
            // The password already matched ASCII letters and digits, so this culture-aware
            // comparison acts as a plain character-by-character match.
            if (!pwd.Equals(password_confirm, StringComparison.CurrentCulture))
            {
                var result = new
                {
                    Key = -1,
                    Value = "两次密码不一致！"
                };
                return Json(result);
            }

            string mobile_code = Request["mobile_code"];
            // The number must be exactly 11 digits, with no plus sign, spaces or separators.
            r = new Regex("^[0-9]{11}$");
            if (String.IsNullOrEmpty(mobile_code))
            {
                var result = new
                {
                    Key = -1,
                    Value = "手机号码不能为空！"
                };
                return Json(result);
            }
            if (!r.IsMatch(mobile_code))
            {
                var result = new
                {
                    Key = -1,
                    Value = "手机号码不正确！"
                };
                return Json(result);
            }

            //验证码
            string verifyCode = Request["verify_code"];
            if (String.IsNullOrEmpty(verifyCode))
            {
                var result = new
                {
                    Key = -1,
                    Value = "验证码不能为空！"
                };
                return Json(result);
            }
            // A missing session value fails the check; a present one must match the input exactly,
            // including case.
            if (Session["graphicsValidator"] == null || verifyCode != Session["graphicsValidator"].ToString())
            {
                var result = new
                {
                    Key = 0,
                    Value = "验证码错误！"
                };
                return Json(result);
            }


            //电子邮箱
            string email = Request["email"];

            if (!String.IsNullOrEmpty(email))
            {
                //验证输入数据
                r = new Regex(@"([a-zA-Z0-9_\.\-])+\@(([a-zA-Z0-9\-])+\.)+([a-zA-Z0-9]{2,5})+");
                if (!r.IsMatch(email))
                {
                    var result = new
                    {
                        Key = -1,
                        Value = "邮箱格式不正确！"
                    };
                    return Json(result);
                }
            }
            else
            {
                // A null email becomes "" so addUser receives a non-null string.
                email = "";
            }

            //介绍人
            string invite_code = Request["invite_code"];
            // A blank invite code falls back to 10214, so parsing below gives 10214 in that case.
            if (String.IsNullOrWhiteSpace(invite_code))
            {
                invite_code = "10214";
            }
            #endregion



            try
            {


                int upid = 10214;
                int.TryParse(invite_code, out upid);
                // The inviting user is loaded by id; isExist reports whether that account was
                // found, and the new account is created beneath it by addUser.
                paul.services.serverUser_sub upuser = new paul.services.serverUser_sub(upid);
                if (!upuser.isExist)
                {
                    log.Error("上级代理不存在，inviteCode=" + invite_code);
                    var result = new
                    {
                        Key = -1,
                        Value = "上级代理不存在！"
                    };
                    return Json(result);
                }

                // Every account created here gets user type "3".
                string user_type = "3";//新开用户，都是会员


                // The new account's level comes from the system configuration default and is
                // passed to addUser as text.
                int level = new ClsDatabase.CDBSystem_config().GetDefault_down_user_level();

                var user_level = level.ToString();
                // The same hash is passed as both the login password and the fifth addUser
                // argument, the slot where ajaxRegisterXB passes the fund password, so here the
                // two start out equal.
                pwd = paul.validator.md5.getMd5(pwd);

                // The username is lower-cased for storage, while the auto-login below passes the
                // username as typed.
                string addUserReply = upuser.addUser(user_type, username.ToLower(), pwd, user_level, pwd, "", mobile_code, email);
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(addUserReply);
                // On rejection, the service's message text becomes the JSON Value unchanged.
                if (xmlDoc.GetElementsByTagName("result").Item(0).InnerText == "no")
                {
                    var result = new
                    {
                        Key = -1,
                        Value = xmlDoc.GetElementsByTagName("message").Item(0).InnerText
                    };
                    return Json(result);
                }
                else
                {
                    //注册成功之后，自动登录
                    string sessionId = System.Convert.ToString(Guid.NewGuid());
                    // The session id above and this client IP go to login exactly as in the Login
                    // action.
                    string ip = CIP.GetRealIp(Request);
                    paul.services.dbserverUser service;
                    service = new paul.services.dbserverUser();

                    string Local_Addr = "";
                    if (Request.ServerVariables.Get("Local_Addr") != null)
                        Local_Addr = Request.ServerVariables.Get("Local_Addr").ToString();
                    // The source label is a prefix, the local server address, a comma, the request
                    // host, then ",User-Agent:" and the browser's user-agent string.
                    string source = "新版-手机版" + Local_Addr + "," + Request.Url.Authority + ",User-Agent:" + Request.UserAgent;
                    // IsMobileDevice comes from ASP.NET browser capability detection; when it is
                    // false, the web prefix replaces the mobile one.
                    if (Request.Browser.IsMobileDevice == false)
                    {//如果不是手机访问，则认定为网页访问
                        source = "新版-网页版" + Local_Addr + "," + Request.Url.Authority + ",User-Agent:" + Request.UserAgent;
                    }
                    bool loggedIn = false;
                    // Auto-login reuses the hash just stored; registration still reports success
                    // if loggedIn stays false, and then no token is saved.
                    service.login(ip, source, username, "", pwd, sessionId, ref loggedIn);

                    if (loggedIn)
                    {
                        //此处保存密钥
                        CSession.SetToken(this, sessionId);
                    }
                    // Regiest reads this cookie as the default invite code; removing it after
                    // sign-up stops it from prefilling the next registration form.
                    if (paul.Util.Cookie.Exists("refer_id"))
                    {
                        paul.Util.Cookie.Remove("refer_id");
                    }
                    var result = new
                    {
                        Key = 1,
                        Value = "恭喜，注册成功！祝您游戏愉快！"
                    };
                    return Json(result);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // Any exception in the block is logged together with the invite code that was in
                // use.
                log.Error("上级代理不存在，inviteCode=" + invite_code);
                var result = new
                {
                    Key = -1,
                    Value = "抱歉，注册失败，服务器内部错误！请联系客服！"
                };
                return Json(result);
            }
        }

        public ActionResult Regiest()
        {
            // Invite code order of preference: the refer_id cookie, then the intr request value,
            // then 10214; the result prefills the form through ViewData.
            string refer = paul.Util.Cookie.Get("refer_id");
            if (string.IsNullOrEmpty(refer))
            {
                refer = Request["intr"];
                if (string.IsNullOrEmpty(refer))
                    refer = "10214";
            }
            ViewData["InviteCode"] = refer;
            return View();
        }

        public ActionResult Login(TalviDor.Models.AccountModel model)
        {
            // Replies are short plain-text status words for the client script: fail, verCodefail,
            // suc, freeze or no_login.
            string username = model.username;
            string password = model.password;
            string validcode = model.validcode;
            if (string.IsNullOrEmpty(username))
                return Content("fail");
            if (string.IsNullOrEmpty(password))
                return Content("fail");
            //校验验证码
            if (!string.IsNullOrEmpty(validcode))
            {
                // The code is checked only when one was sent, so a request without a code skips
                // this check.
                if (Session["graphicsValidator"] == null || validcode != Session["graphicsValidator"].ToString())
                {
                    return Content("verCodefail");
                }
            }

            // Each login gets a new GUID; it is passed to the service and saved as the token only
            // when login succeeds.
            string sessionId = System.Guid.NewGuid().ToString();
            string ip = CIP.GetRealIp(Request);
            bool success = false;
            string pwd = paul.validator.md5.getMd5(password);
            paul.services.dbserverUser service;
            service = new paul.services.dbserverUser();
            string Local_Addr = "";
            if (Request.ServerVariables.Get("Local_Addr") != null)
                Local_Addr = Request.ServerVariables.Get("Local_Addr").ToString();
            string source = "新版-手机版" + Local_Addr + "," + Request.Url.Authority + ",User-Agent:" + Request.UserAgent;
            // The presence of a verification code is what selects the web source label instead of
            // the mobile one.
            if (!string.IsNullOrEmpty(validcode))
            {//如果存在验证码，则PC访问id设置为 新版-网页版
                source = "新版-网页版" + Local_Addr + "," + Request.Url.Authority + ",User-Agent:" + Request.UserAgent;
            }
            // The returned message is used only on failure, to pick a more specific status word.
            string loginMessage = service.login(ip, source, username, "", pwd, sessionId, ref success);

            if (success)
            {
                //此处保存密钥
                CSession.SetToken(this, sessionId);
                return Content("suc");

            }
            else
            {
                // Account-freeze detection works by looking for a fixed phrase in the service's
                // message text.
                if (loginMessage.IndexOf("您的帐号暂时无法登录") >= 0)
                {
                    return Content("freeze");
                }
                if (loginMessage.IndexOf("您的帐号暂时无法登录") >= 0)
                {
                    return Content("freeze");
                }
                // The test is > 0, so this second phrase counts only when it is not at the very
                // start of the message; a match at position 0 falls through to "fail".
                if (loginMessage.IndexOf("您的帐号在该地区暂时无法登录") > 0)
                {
                    return Content("no_login");
                }
                return Content("fail");
            }
        }

        public void ajaxAGLogin()
        {
            // Replies are Key_Json objects serialized straight to the response, with Key "ok" or
            // "error".
            Key_Json reply = new Key_Json();
            string username = Request["username"];
            string password = Request["password"];
            string verCode = Request["vercode"];
            if (string.IsNullOrEmpty(username))
            {
                reply.Key = "error";
                reply.Value = "用户名不能为空.";
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                reply.Key = "error";
                reply.Value = "密码不能为空.";
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                return;
            }
            if (string.IsNullOrEmpty(verCode))
            {
                reply.Key = "error";
                reply.Value = "验证码不能为空.";
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                return;
            }

            // Unlike Login, a verification code is required here and must match the session value
            // exactly.
            if (Session["graphicsValidator"] == null || verCode != Session["graphicsValidator"].ToString())
            {
                reply.Key = "error";
                reply.Value = "验证码错误,请重新填写.";
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                return;
            }
            // An existing session token is reused as the session id, so a user who is already
            // logged in keeps the same id; otherwise a new GUID is used. No token is saved on
            // success here.
            string sessionId = CSession.GetToken(this);
            if (string.IsNullOrEmpty(sessionId))
                sessionId = System.Guid.NewGuid().ToString();
            string ip = CIP.GetRealIp(Request);
            string Local_Addr = "";
            if (Request.ServerVariables.Get("Local_Addr") != null)
                Local_Addr = Request.ServerVariables.Get("Local_Addr").ToString();
            bool success = false;
            string pwd = paul.validator.md5.getMd5(password);
            // The source label marks this as AG login and has no mobile variant.
            string source = "新版-网页版AG登录" + Local_Addr + "," + Request.Url.Authority + ",User-Agent:" + Request.UserAgent;
            paul.services.dbserverUser service = new paul.services.dbserverUser();
            service.login(ip, source, username, "", pwd, sessionId, ref success);
            if (success)
            {
                // On success Value is a launch URL: the AG_EGAME_URL setting plus pid, DES-encoded
                // USER and AGSETTING values, fixed CNY and zh, the session id as st, an empty
                // custom parameter, and the current tick count as _t, which changes with each
                // call.
                paul.Util.DES des = new paul.Util.DES();
                reply.Key = "ok";
                //EG通道
                reply.Value = ssc.system.CSettting.getSetting("AG_EGAME_URL") + "?pid=" + ClsAppSetting.AGPID + "&u=" + des.DESEnCode(ClsAppSetting.USER) + "&k=" + des.DESEnCode(ClsAppSetting.AGSETTING) + "&cur=CNY&lang=zh&st=" + sessionId + "&custom=" + "&_t=" + System.DateTime.Now.Ticks;
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                return;
            }
            // Any failed login reports the same fixed message, whatever the service said.
            reply.Key = "error";
            reply.Value = "登录失败.用户名或密码错误.";
            Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
        }

        public void AjaxLogin()
        {
            // If the username or password is empty, the method returns without writing anything.
            string username = Request["username"];
            string password = Request["password"];
            if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                return;
            // The reply is a usermodel serialized as JSON, filled differently on success and on
            // failure.
            SSCMobile.Models.usermodel reply = new SSCMobile.Models.usermodel();
            string sessionId = System.Guid.NewGuid().ToString();
            string ip = CIP.GetRealIp(Request);
            bool success = false;
            string pwd = paul.validator.md5.getMd5(password);
            paul.services.dbserverUser service;
            service = new paul.services.dbserverUser();

            string Local_Addr = "";
            if (Request.ServerVariables.Get("Local_Addr") != null)
                Local_Addr = Request.ServerVariables.Get("Local_Addr").ToString();

            string source = "新版-网页版" + Local_Addr + "," + Request.Url.Authority + ",User-Agent:" + Request.UserAgent;


            string loginMessage = service.login(ip, source, username, "", pwd, sessionId, ref success);
            if (success)
            {
                //此处保存密钥
                CSession.SetToken(this, sessionId);
                // GetUser is called on the same service instance that just logged in, so it
                // returns that user's record.
                paul.user.userClass user = service.GetUser();
                reply.user_id = user.user_id;
                reply.user_type = user.user_type;
                // AvailablePoint = GamePoint - FreezePoint; for example, a user_money of 500 with
                // 120 frozen gives 380.
                reply.FreezePoint = user.mone_dongjie();
                reply.GamePoint = Convert.ToDouble(user.getUserInfo("user_money"));
                reply.AvailablePoint = reply.GamePoint - reply.FreezePoint;
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                return;
            }
            else
            {
                // On failure, user_id carries the service's message text instead of an id, so the
                // client tells the two cases apart by reading that field.
                reply.user_id = loginMessage;
                reply.FreezePoint = 0;
                reply.AvailablePoint = 0;
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));

            }
        }


        /// <summary>
        /// 生成验证码
        /// </summary>
        /// <returns></returns>
        public ActionResult GetValidateCode()
        {
            // ValidateCode writes its output straight to the response, so the action returns null.
            ValidateCode validateCode = new ValidateCode();
            validateCode.Response(this);
            return null;
        }

        public void ajaxRegisterXB()
        {
            // Replies are Key_Json_EX objects: Key is "no" or "ok", and Code names the form field
            // to flag, such as "userId", "password_ex" or "email".
            Key_Json_EX reply = new Key_Json_EX();
            string upid = Request["userUpId"];
            string username = Request["userId"];
            string tag_name = Request["userName"];
            string pwd = Request["password"];
            string password_confirm = Request["password_confirm"];
            string tag_phone = Request["phone"];
            string out_password = Request["out_password"];
            string email = Request["email"];
            string tag_agree = Request["agree"];
            //是否同意
            if (String.IsNullOrEmpty(tag_agree) || tag_agree != "1")
            {
                reply.Key = "no";
                reply.Code = "agree";
                reply.Value = "请查看开户协议,是否符合条件?";
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                return;
            }
            if (String.IsNullOrEmpty(username))
            {
                reply.Key = "no";
                reply.Code = "userId";
                reply.Value = "用户名不能为空.";
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                return;
            }
            // Any non-empty run of \w characters is accepted, with no length limit, and underscore
            // is allowed.
            Regex r = new Regex("^[\\w]+$");
            if (!r.IsMatch(username))
            {
                reply.Key = "no";
                reply.Code = "userId";
                reply.Value = "用户名只能是字母和数字.";
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                return;
            }


            if (String.IsNullOrEmpty(pwd))
            {
                reply.Key = "no";
                reply.Code = "password";
                reply.Value = "密码不能为空.";
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                return;
            }
            if (String.IsNullOrEmpty(password_confirm))
            {
                reply.Key = "no";
                reply.Code = "password_ex";
                reply.Value = "确认密码不能为空.";
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                return;
            }
            // This is an ordinal comparison; both values are already known to be non-empty.
            if (pwd != password_confirm)
            {
                reply.Key = "no";
                reply.Value = "两密码不一致.";
                reply.Code = "password_ex";
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                return;
            }
            //校验输入数据 电子邮箱
            if (String.IsNullOrEmpty(email))
            {
                // Unlike AjaxRegister, an email address is required here.
                reply.Key = "no";
                reply.Value = "邮箱不能为空.";
                reply.Code = "email";
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                return;
            }
            // Same unanchored pattern as in AjaxRegister, so a match anywhere in the input is
            // enough.
            r = new Regex(@"([a-zA-Z0-9_\.\-])+\@(([a-zA-Z0-9\-])+\.)+([a-zA-Z0-9]{2,5})+");
            if (!r.IsMatch(email))
            {
                reply.Key = "no";
                reply.Code = "email";
                reply.Value = "邮箱格式不正确.";
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                return;
            }

            // The fund password must be present and may not be "0000"; its format is not checked
            // further.
            if (String.IsNullOrEmpty(out_password) || out_password == "0000")
            {
                reply.Key = "no";
                reply.Code = "select_password_4";
                reply.Value = "请修改取款密码.";
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                return;
            }

            try
            {
                int upNumber = 0;
                bool isInt = false;
                // An empty upid defaults to 10214; a non-numeric upid makes isInt false, and the
                // method then ends without writing any reply.
                if (String.IsNullOrEmpty(upid))
                {
                    upNumber = 10214;
                    isInt = true;
                }
                else
                    isInt = int.TryParse(upid, out upNumber);

                if (isInt)
                {
                    // The inviting user is looked up by number, and the new account is added
                    // beneath that user.
                    paul.services.serverUser_sub upuser = new paul.services.serverUser_sub(upNumber);
                    if (!upuser.isExist)
                    {
                        reply.Key = "no";
                        reply.Code = "userUpId";
                        reply.Value = "如果不知道介绍人,请默认为空.";
                        Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                        return;
                    }


                    string user_type = "3";//新开用户，都是会员

                    var level = new ClsDatabase.CDBSystem_config().GetDefault_down_user_level();
                    var user_level = level.ToString();
                    pwd = paul.validator.md5.getMd5(pwd);
                    // Unlike AjaxRegister, the fund password is hashed separately from the login
                    // password.
                    out_password = paul.validator.md5.getMd5(out_password);

                    // The username keeps its case, the real name and phone are passed to the
                    // service, and no auto-login follows.
                    string addUserReply = upuser.addUser(user_type, username, pwd, user_level, out_password, tag_name, tag_phone, email);
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(addUserReply);
                    // A rejection with an empty message writes no reply and the method ends.
                    if (xmlDoc.GetElementsByTagName("result").Item(0).InnerText == "no")
                    {
                        if (xmlDoc.GetElementsByTagName("message").Item(0).InnerText != "")
                        {
                            reply.Key = "no";
                            reply.Code = "";
                            reply.Value = xmlDoc.GetElementsByTagName("message").Item(0).InnerText;
                            Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                            return;
                        }
                    }
                    else
                    {
                        reply.Key = "ok";
                        reply.Code = "";
                        reply.Value = "感谢您的注册." + ClsAppSetting.SYSTEM_NAME + "祝您游戏愉快!";
                        Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception goes to the log, and the client gets a generic error with an empty
                // Code.
                log.Error(ex);
                reply.Key = "no";
                reply.Code = "";
                reply.Value = "内部错误！";
                Response.Write(paul.json.JsonHelper.JsonSerializer(reply));
                return;
            }
        }
    }
}
