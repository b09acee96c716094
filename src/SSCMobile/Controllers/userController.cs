/*
 * Serves a logged-in user's account screens and JSON endpoints: deleting and paging messages,
 * listing subordinate accounts, editing address, name, passwords and bank details, building a
 * referral link, showing odds, adding a subordinate and changing a subordinate's type and return
 * point, and summing personal and team report figures. Many actions read the session token with
 * CSession.GetToken, wrap it in serverUser and stop early with a JSON reply or the nomessage view
 * when the token is empty or isExist is false. Calls on serverUser that return XML are read
 * through the first "result" and "message" elements, where "no" in result marks failure. Direct
 * SQL goes through a fresh manageDB, whose comm parameters must be added before the SQL text that
 * uses them runs. List gets its rows from GetUsers, which pulls its filters and sort order
 * straight from Request.
 */
using ClsDatabase;
using TalviDor.Attribute;
using log4net;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using paul;
using paul.json;
using paul.services;
using paul.user;
using paul.Util;
using paul.validator;
using SSCMobile.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using System.Xml;
using BraveNo.Entity;
using Utity.Common;

namespace SSCMobile.Controllers
{
    /// <summary>
    /// Holds the per-user actions; the static log records exceptions caught in UserSetting, and
    /// GetUsers and GetMessages are public helpers that return a RecordPager and also write
    /// ViewData as a side effect.
    /// </summary>
    public class userController : CaiController
    {
        // GET: user
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public int Pagecount = 10;
        public ActionResult Index()
        {
            return View();
        }

        /// <summary>
        /// 删除留言
        /// </summary>
        /// <returns></returns>
        public ActionResult DeleteMessage()
        {
            // A missing token ends the request with success = "no" before any account lookup is
            // done.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Json(new { success = "no", message = "请重新登录!" }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                serverUser server = new serverUser(token);
                if (!server.isExist)
                {
                    return Json(new { result = "no", message = "账号已过期，请重新登录！" }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    // The message id comes from the query or form key id rather than an action
                    // parameter.
                    string mid = Request["id"];
                    if (!string.IsNullOrEmpty(mid))
                    {
                        CDBMessage message = new CDBMessage();
                        // Convert.ToInt32 throws on non-numeric text; DeleteById gets the caller's
                        // user_id along with the message id.
                        message.DeleteById(Convert.ToInt32(mid), server.GetUser().user_id);
                    }
                    // This success reply is sent whether or not an id was supplied.
                    return Json(new { success = "ok", message = "删除成功!" }, JsonRequestBehavior.AllowGet);
                }
            }

        }


        /// <summary>
        /// Unlike DeleteMessage, this action reports result as a boolean, not as an "ok"/"no"
        /// string.
        /// </summary>
        [CheckTokenFilter]
        public ActionResult DeleteMessages(string ids)
        {
            // ids is a comma-separated list of message ids, and an empty value is refused before
            // any lookup.
            if (string.IsNullOrEmpty(ids))
            {
                return Json(new { result = false, message = "请选择要删除的消息！" }, JsonRequestBehavior.AllowGet);
            }
            else
            {
                serverUser server = new serverUser(CSession.GetToken(this));
                if (!server.isExist)
                {
                    return Json(new { result = false, message = "账号已过期，请重新登录！" }, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    try {

                        CDBMessage message = new CDBMessage();
                        // The whole ids string goes to DeleteByIds unchanged, together with the
                        // caller's user_id.
                        message.DeleteByIds(ids, server.GetUser().user_id);
                        // The count in the reply is just the number of comma-separated pieces:
                        // "3,5,9" reports 3 items whether or not each one existed or belonged to
                        // the caller.
                        int sub = ids.Split(',').Length;
                        return Json(new { result = true, message = string.Format("共{0}项，删除完成！",sub) }, JsonRequestBehavior.AllowGet);
                    }
                    catch
                    {
                        // Any exception from DeleteByIds is turned into a generic failure reply
                        // and is not logged.
                        return Json(new { result = false, message = "删除失败，请重新操作！" }, JsonRequestBehavior.AllowGet);
                    }
                }
            }

        }

        /// <summary>
        /// 取得下级列表
        /// </summary>
        /// <returns></returns>
        public ActionResult List()
        {
            // Answers with a UserPage holding rows and total, the shape a paged grid client reads.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Json(new { success = "no", message = "请重新登录!" }, JsonRequestBehavior.AllowGet);
            }

            // page and rows default to 1 and 10; int.Parse throws when either is present but not a
            // number.
            int PageIndex = 1;
            string eUserName = Request["userName"];


            if (!string.IsNullOrEmpty(Request["page"]))
            {
                PageIndex = int.Parse(Request["page"].ToString());
            }

            int PageSize = 10;
            if (!string.IsNullOrEmpty(Request["rows"]))
            {
                // GetUsers caps the page size at 20, so rows=50 still yields at most 20 users per
                // page.
                PageSize = int.Parse(Request["rows"].ToString());
            }
            // GetUsers takes its real filters (username, userUp, online, orderbyColumn) from
            // Request itself; eUserName and this empty string are passed in but the query does not
            // depend on them.
            string userUp = "";
            BraveNo.Entity.RecordPager recordpager = this.GetUsers(token, eUserName, PageSize, PageIndex, userUp);
            UserPage userPage = new UserPage();
            userPage.rows = recordpager.Users;
            userPage.total = recordpager.TotalRecords;
            // total is the count of all matching users, not just this page.
            return Json(userPage, JsonRequestBehavior.AllowGet);

        }

        //我的地址
        public ActionResult UserAddress()
        {
            // Shows the caller's single register_record entry and can update it first; a missing
            // token gets JSON, an expired account the nomessage view.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Json(new { success = "no", message = "请重新登录!" }, JsonRequestBehavior.AllowGet);
            }
            serverUser server = new serverUser(token);
            if (!server.isExist)
            {
                return View("nomessage");
            }

            string userId = server.GetUser().user_id;

            CDBRegister_record register_record = new CDBRegister_record();
            // With flag=update the posted fields are saved before the reload below, so the page
            // shows the new values.
            if (!string.IsNullOrEmpty(Request["flag"]) && Request["flag"] == "update")
            {
                string realUserName = Request["realUserName"];
                string userTel = Request["userTel"];

                string address = Request["address"];


                // The view shows phone and address masked by FormatTel and FormatAddress; a posted
                // value with '*' after its first character is taken as that masked echo and the
                // save is skipped. IndexOf gives -1 when there is no '*' and 0 for a leading one,
                // and both pass, while "138****5678" gives 3 and is skipped.
                if (userTel.IndexOf("*") <= 0 && address.IndexOf("*") <= 0)
                {
                    // Inserts when the user has no row yet and updates otherwise, keyed by userId;
                    // the empty strings fill the other parameters of both calls.
                    if (register_record.loadRegisterRecord4UserId(userId) == null)
                    {
                        register_record.addRegisterRecord(realUserName, userTel, address, "", "", userId, "");
                    }
                    else
                    {
                        register_record.updateRegisterRecord(realUserName, userTel, address, "", "", userId, "");
                    }
                }
            }


            // Reloaded after any save; with no row the view gets no name, phone or address data.
            DataRow record = register_record.loadRegisterRecord4UserId(userId);

            if (record != null)
            {
                ViewData["realUserName"] = record["name"];
                // Phone and address are shown only in formatted form, which is what the '*' check
                // above relies on.
                ViewData["userTel"] = CStaticUtitl.FormatTel(record["phone"].ToString());
                ViewData["address"] = CStaticUtitl.FormatAddress(record["address"].ToString());
            }
            return View("useraddress");
        }



        /// <summary>
        /// 修改姓名
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public ActionResult ChangeName(SSCMobile.Models.Account_detail data)
        {
            // Changes the caller's user_name and reports through the error view, used here as a
            // plain message page.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Json(new { success = "no", message = "请重新登录!" }, JsonRequestBehavior.AllowGet);
            }
            serverUser server = new serverUser(token);
            if (!server.isExist)
            {
                return View("nomessage");
            }
            // A non-empty flag other than "update" leaves ViewData["message"] unset; only an empty
            // flag sets the failure text.
            if (!string.IsNullOrEmpty(data.flag))
            {
                if (data.flag == "update")
                {
                    paul.user.userClass user = server.GetUser();
                    CDBUser dbUser = new ClsDatabase.CDBUser();
                    string realUserName = data.user_name;
                    // The new name is taken from the posted model's user_name field and written
                    // for the caller's user_id.
                    dbUser.UpdateUser_name(user.user_id, realUserName);
                    ViewData["message"] = "修改成功";
                }
            }
            else
            {
                ViewData["message"] = "修改失敗";
            }

            return View("error");
        }

        /// <summary>
        /// 推广
        /// </summary>
        /// <returns></returns>
        [CheckTokenFilter]
        public ActionResult Marketing()
        {
            // Builds the caller's referral link and a cached short form of it; normal members are
            // sent to the Forbiden view instead.
            serverUser server = new serverUser(CSession.GetToken(this));

            ViewBag.ActionName = "团队推广设定";
            paul.user.userClass user = server.GetUser();
            ViewBag.UserType = user.user_type;
            // Only UserType.NormalMember is refused, so every other user type may see and create
            // the link.
            if (user.user_type == userClass.UserType.NormalMember)
            {
                ViewBag.Message = "抱歉，您不是代理不能设置推广连接！";
                return View("Forbiden");
            }
            // The long link uses the scheme and host of this request, so it points at whichever
            // host served the page, with the caller's user_number as intr.
            string long_url = Request.Url.Scheme + "://" + Request.Url.Authority + "/home/regiest?intr=" + user.user_number;

            ViewData["long_url"] = long_url;
            // The short link is cached in the user's tuiguang_short_url field, so the outside
            // service is called only while that field is empty.
            string shortUrl = user.getUserInfo("tuiguang_short_url");

            if (string.IsNullOrEmpty(shortUrl))
            {

                // Posts form data to the short URL service's create endpoint; the JSON reply's
                // status flag decides success and its message field carries the short link itself.
                string url = ClsAppSetting.SHORT_URL_SERVER + "api.php?do=create";
                string data = "token=YOUR_SHORT_URL_TOKEN&short_url=" + long_url;
                // The reply is cast to JObject with as, so a body that is not a JSON object leaves
                // reply null and the next line throws.
                JObject reply = JsonConvert.DeserializeObject(HttpUtil.Post(url, data)) as JObject;
                if (reply.Value<bool>("status"))
                {
                    string message = reply.Value<string>("message");
                    ViewData["short_url"] = message;
                    // Stores the new short link on the user row, keyed by user_id, so the cached
                    // branch is taken on the next visit.
                    ssc.system.manageDB m = new ssc.system.manageDB();
                    m.comm.Parameters.Clear();
                    m.comm.Parameters.Add("@user_id", SqlDbType.NVarChar);
                    m.comm.Parameters["@user_id"].Value = user.user_id;
                    m.comm.Parameters.Add("@tuiguang_short_url", SqlDbType.NVarChar);
                    m.comm.Parameters["@tuiguang_short_url"].Value = message.ToString();

                    string sql = "UPDATE [user] SET [tuiguang_short_url]=@tuiguang_short_url where user_id=@user_id";

                    m.excuteSQL(sql);
                }
                else
                {
                    // On a failed create the page shows an empty short link and nothing is stored,
                    // so the next visit tries again.
                    ViewData["short_url"] = "";
                }
            }
            else
            {
                ViewData["short_url"] = shortUrl;
            }
            return View();
        }
        /// <summary>
        /// 修改登录密码
        /// </summary>
        /// <returns></returns>
        [CheckTokenFilter]
        public ActionResult ChangeLoginPass(SSCMobile.Models.Account_detail data)
        {
            // Changes either the login password or the funds password, chosen by changetype, and
            // shows the service's answer in the error view.
            serverUser server = new serverUser(CSession.GetToken(this));
            if (!server.isExist)
            {
                return View("nomessage");
            }
            string flag = data.flag;

            string changetype = data.changetype;
            // Without both flag and changetype, or with a flag other than "changepwd", the empty
            // form view is shown.
            if (!string.IsNullOrEmpty(flag) && !string.IsNullOrEmpty(changetype))
            {
                if (flag == "changepwd")
                {
                    // changetype must be "loginpass" or "secpass", because only those branches
                    // fill xmlString and LoadXml below cannot parse an empty string.
                    string xmlString = "";
                    if (changetype == "loginpass")
                    { //登录密码
                        string oldpwd = data.oldpwd;
                        string newpwd = data.newpwd;
                        if (string.IsNullOrEmpty(oldpwd) || string.IsNullOrEmpty(newpwd))
                        {
                            ViewData["message"] = "请输入密码";
                            return View("error");

                        }
                        else
                        {
                            // Both passwords are hashed with md5.getMd5 before userPassword, which
                            // receives the new hash first and the old one second.
                            oldpwd = md5.getMd5(oldpwd);
                            newpwd = md5.getMd5(newpwd);
                            xmlString = server.userPassword(newpwd, oldpwd);
                        }
                    }


                    // The funds password uses oldsecpwd as its old value but shares the newpwd
                    // field with the login branch.
                    if (changetype == "secpass")
                    {//安全密码
                        string oldsecpwd = data.oldsecpwd;
                        string newpwd = data.newpwd;
                        if (string.IsNullOrEmpty(oldsecpwd) || string.IsNullOrEmpty(newpwd))
                        {
                            ViewData["message"] = "请输入密码";
                            return View("error");

                        }
                        else
                        {
                            oldsecpwd = md5.getMd5(oldsecpwd);
                            newpwd = md5.getMd5(newpwd);
                            xmlString = server.userPasswordMoney(newpwd, oldsecpwd);
                        }
                    }

                    // The reply is XML; only the first result and message elements are read.
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(xmlString);
                    string result = "";
                    // On "no" the service message is shown only when non-empty, otherwise the page
                    // shows an empty message; on any other result the message is shown as is.
                    if (doc.GetElementsByTagName("result").Item(0).InnerText == "no")
                    {
                        if (doc.GetElementsByTagName("message").Item(0).InnerText != "")
                        {
                            result = doc.GetElementsByTagName("message").Item(0).InnerText;
                        }
                    }
                    else
                    {
                        result = doc.GetElementsByTagName("message").Item(0).InnerText;
                    }
                    ViewData["message"] = result;
                    return View("error");
                }
            }


            return View("changeloginpass");

        }
        /// <summary>
        /// 代理添加会员页面
        /// </summary>
        /// <returns></returns>
        public ActionResult AddUser()
        {
            // Shows the form for adding a subordinate, with return-point options computed from the
            // caller's own return point; normal members are refused.
            serverUser server = new serverUser(CSession.GetToken(this));
            if (!server.isExist)
            {
                return View("nomessage");
            }
            if (server.GetUser().user_type == userClass.UserType.NormalMember)
            {
                ViewData["message"] = "您是会员，无权添加下级。请升级为代理后再操作！";
                return View("error");
            }
            // ReturnPoint is a fraction such as 0.048, and no option can exceed it.
            BraveNo.Entity.User user = server.GetUserInfoWithoutSetting();
            StringBuilder sb = new StringBuilder();


            // The first list steps down by 0.001 from the caller's ReturnPoint to 0.045: from
            // 0.048 it gives 0.048, 0.047, 0.046, 0.045. If ReturnPoint is below 0.045 this loop
            // adds nothing.
            for (decimal i = user.ReturnPoint; i >= 0.045M; i = i - 0.001M)
            {
                sb.AppendFormat(" <option value={0}>{0}</option>\r\n", i);

            }

            // The second loop steps by 0.005 from the same start but only writes values below
            // 0.045, down to 0.035. The steps keep the start's alignment: from 0.050 it adds 0.040
            // and 0.035, while from 0.048 it adds 0.043 and 0.038 and stops before 0.033.
            for (decimal i = user.ReturnPoint; i >= 0.035M; i = i - 0.005M)
            {
                if (i < 0.045M)
                {
                    sb.AppendFormat(" <option value={0}>{0}</option>\r\n", i);
                }

            }

            // The options are passed to the view as ready-made HTML text.
            ViewData["option"] = sb.ToString();
            return View("adduser");

        }
        /// <summary>
        /// 添加会员
        /// </summary>
        /// <returns></returns>
        public ActionResult InsertUser()
        {
            // Creates a subordinate account from posted form fields and replies with JSON holding
            // result and msg.
            serverUser server = new serverUser(CSession.GetToken(this));
            if (!server.isExist)
            {
                return View("nomessage");
            }
            string usertype = Request["usertype"];
            string userName = Request["username"];
            string userPass = Request["userpass"];
            string keepPoint = Request["keeppoint"];
            // The plain password is hashed before it is sent; a missing userpass goes to getMd5 as
            // null.
            userPass = md5.getMd5(userPass);

            // keeppoint is converted to decimal and mapped to a level number, which addUser
            // receives as text.
            int level_1000 = server.getLevelByReturnPoint(CUtil.string2decimal(keepPoint));
            string xmlString = server.addUser(usertype, userName, userPass, level_1000.ToString());

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlString);
            string message = "";
            JSONObject jsonObj = new paul.json.JSONObject();
            // When the result is "no" and the message is empty, result is never added, so the JSON
            // carries only msg as an empty string.
            if (doc.GetElementsByTagName("result").Item(0).InnerText == "no")
            {
                if (doc.GetElementsByTagName("message").Item(0).InnerText != "")
                {
                    jsonObj.Add("result", false);
                    message = doc.GetElementsByTagName("message").Item(0).InnerText;
                }
            }
            else
            {
                jsonObj.Add("result", true);
                message = doc.GetElementsByTagName("message").Item(0).InnerText;
            }

            string json = string.Empty;
            // msg is added after result, so a normal reply has both keys in that order.
            jsonObj.Add("msg", message);
            json = JSONConvert.SerializeObject(jsonObj);

            return Content(json, "application/json");
        }

        /// <summary>
        /// 查看赔率
        /// </summary>
        /// <returns></returns>
        public ActionResult LotteryPeilv()
        {
            // Lists the odds of every bet in the caller's lottery_pan, adjusted by the caller's
            // level value.
            serverUser server = new serverUser(CSession.GetToken(this));
            if (!server.isExist)
            {
                return View("nomessage");
            }

            //取得该彩种的设定
            string sql = "select * from [lottery_setting] where lottery_pan=@lottery_pan order by lottery_type,bet_id asc";
            // settingclass supplies lotteryClassArray, which maps the stored lottery_type number
            // to its display name.
            ssc.system.settingClass settingclass = new ssc.system.settingClass();
            ssc.system.manageDB m = new ssc.system.manageDB();
            // The rows are filtered by the caller's lottery_pan, bound as NChar, and ordered by
            // lottery_type then bet_id.
            m.comm.Parameters.Add("@lottery_pan", SqlDbType.NChar).Value = server.GetUser().lottery_pan;
            List<LotteryPeilv_Model> list = new List<LotteryPeilv_Model>();

            DataTable dtable = m.getDataTable(sql);
            // The caller's level_value is read once and applied to every row.
            double uservalue = server.GetUser().level_value();
            foreach (DataRow row in dtable.Rows)
            {
                // lottery_type is stored 1-based and is overwritten in the row with its name from
                // lotteryClassArray; a value of 0 or past the array's end throws.
                row["lottery_type"] = settingclass.lotteryClassArray[Convert.ToInt32(row["lottery_type"]) - 1];
                string distance = row["bet_peilv_distance"].ToString();
                double dis = 0;
                double.TryParse(distance, out dis);
                // Shown odds = bet_peilv − 6 × distance + distance × level_value × 100; with
                // bet_peilv 9.8, distance 0.1 and level_value 0.05 this gives 9.8 − 0.6 + 0.5 =
                // 9.7. A blank or non-numeric distance leaves dis at 0, so the base odds show
                // unchanged.
                double kuanxi = double.Parse(row["bet_peilv"].ToString()) - dis * 6 + dis * uservalue * 100;
                LotteryPeilv_Model item = new LotteryPeilv_Model();
                item.id = row["id"].ToString();
                item.lottery_type = row["lottery_type"].ToString();
                item.bet_id = row["bet_id"].ToString();
                item.bet_name = row["bet_name"].ToString();
                item.bet_peilv = kuanxi.ToString();
                item.bet_peilv_distance = row["bet_peilv_distance"].ToString();
                list.Add(item);



            }
            // The view reads the list from ViewData rather than from a model.
            ViewData["list"] = list;
            return View("lotteryPeilv");
        }


        /// <summary>
        /// 设置银行账号
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CheckTokenFilter]
        public ActionResult UserBankInfo(Bankinfo data)
        {
            // Saves the bank name, account number and holder from the posted model; the three
            // leading empty strings fill the other parameters of userBank.
            var server = new serverUser(CSession.GetToken(this));
            var resultStr = string.Empty;

            var ret = new JObject();
            if (!server.isExist)
            {
                // icon "2" marks failure and "1" success, both as strings, alongside msg.
                ret.Add("msg", "设定银行卡失败！");
                ret.Add("icon", "2");
            }
            else
            {
                // The XML answer of userBank decides the outcome below.
                string xmlString = server.userBank("", "", "", data.bank_name, data.bank_number, data.bank_user);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlString);
                // msg is taken from the reply before result is checked, so both outcomes show the
                // service's own text.
                ret.Add("msg", doc.GetElementsByTagName("message").Item(0).InnerText);
                if (doc.GetElementsByTagName("result").Item(0).InnerText == "no")
                {
                    ret.Add("icon", "2");
                }
                else
                {
                    ret.Add("icon", "1");
                }
            }
            // The JObject is serialized by hand and returned as application/json content.
            resultStr = JsonConvert.SerializeObject(ret);


            return Content(resultStr, "application/json");
        }


        /// <summary>
        /// 检查密码格式
        /// </summary>
        /// <returns></returns>
        public ActionResult CheckPwd()
        {
            // Returns "0" when pwd is 6 to 20 ASCII letters or digits and "1" otherwise;
            // Regex.IsMatch throws when pwd is missing.
            string pwd = Request["pwd"];
            Regex charReg = new Regex(@"^[0-9a-zA-Z]{6,20}$");
            if (!charReg.IsMatch(pwd))
            {
                return Content("1");
            }
            return Content("0");


        }

        /// <summary>
        /// 检查会员账号
        /// </summary>
        /// <returns></returns>
        public ActionResult UserCheck()
        {
            // Returns "0" when the name is free and "1" when it is empty, malformed, reserved or
            // already taken.
            string userName = Request["username"];
            if (string.IsNullOrEmpty(userName))
            {
                return Content("1");
            }
            // In .NET \w also matches underscore and Unicode letters such as Chinese characters,
            // so those names pass this check; the reserved-name test that follows is exact and
            // case-sensitive, so "Admin" is not caught by it.
            Regex charReg = new Regex(@"^[\d\w]{4,20}$");
            if (!charReg.IsMatch(userName))
            {
                return Content("1");
            }
            //不能是敏感词汇
            if ((new List<string>() { "admin", "user", "administrtor", "home" }).Contains(userName))
            {
                return Content("1");
            }
            //检查用户是否存在
            ssc.system.manageDB m = new ssc.system.manageDB();
            // user_id is bound as NVarChar(20), matching the 20-character cap of the pattern.
            m.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 20).Value = userName;
            string sql = "SELECT COUNT(id) AS cnt FROM [user] WHERE [user_id]=@user_id";
            object count = m.GetScalar(sql);
            // A null scalar falls through to "0", the same answer as a free name.
            if (count != null)
            {
                if (Convert.ToInt32(count) == 0)
                {
                    return Content("0");
                }

                return Content("1");
            }
            return Content("0");


        }
        /// <summary>
        /// 彩票投注时设置
        /// 投注时是否显示提示
        /// 投注时是否显示确认框
        /// 这2个都是写在[user]表里
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        [CheckTokenFilter]
        public ActionResult UserSetting(Setting_detail data)
        {
            // Saves one of two per-user bet options chosen by Setting_type; Setting_value is
            // passed on as given.
            var resultStr = string.Empty;
            var reply = new JObject();
            serverUser server = new serverUser(CSession.GetToken(this));
            CDBUser dbUser = new CDBUser();
            // Blank type or value gets the failure reply; here status is a string and icon a
            // number, unlike UserBankInfo's string icons.
            if (string.IsNullOrWhiteSpace(data.Setting_type) || string.IsNullOrWhiteSpace(data.Setting_value))
            {
                reply.Add("status", "0");
                reply.Add("msg", "设置失败");
                reply.Add("icon", 2);
            }
            else if (data.Setting_type == "check_bet_alert")
            {
                try
                {
                    // check_bet_alert writes the bet alert option for the caller's user_id.
                    dbUser.update_user_bet_alert(server.GetUser().user_id, data.Setting_value);
                    reply.Add("status", "1");
                    reply.Add("msg", "设置成功");
                    reply.Add("icon", 1);
                }
                catch (Exception ex)
                {
                    reply.Add("status", "0");
                    reply.Add("msg", "设置失败");
                    reply.Add("icon", 2);
                    // Exceptions are logged and answered with the same failure reply as invalid
                    // input.
                    log.Error(ex);
                }
            }
            else if (data.Setting_type == "check_show_betconfirm")
            {
                try
                {
                    // check_show_betconfirm writes the bet confirm option in the same way.
                    dbUser.update_user_show_betconfirm(server.GetUser().user_id, data.Setting_value);
                    reply.Add("status", "1");
                    reply.Add("msg", "设置成功");
                    reply.Add("icon", 1);
                }
                catch (Exception ex)
                {
                    reply.Add("status", "0");
                    reply.Add("msg", "设置失败");
                    reply.Add("icon", 2);
                    log.Error(ex);
                }
            }
            else
            {
                reply.Add("status", "0");
                reply.Add("msg", "设置失败");
                reply.Add("icon", 2);

            }

            // Any other Setting_type falls to the failure reply above, so reaching here means the
            // reply is already filled.
            resultStr = JsonConvert.SerializeObject(reply);

            return Content(resultStr, "application/json");
        }
        public ActionResult UserStats(string beginDate, string endDate)
        {
            // Sums the caller's own report rows over a date window; without a token the action
            // returns null, giving an empty response.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            // Dates arrive as yyyy-MM-dd and are widened to whole days; when both are blank the
            // window is yesterday from 00:00:00 to 23:59:59.
            if (string.IsNullOrWhiteSpace(beginDate))
            {
                beginDate = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd 00:00:00");
            }
            else
            {
                beginDate += " 00:00:00";
            }
            // A given endDate becomes its day's 23:59:59, so a one-day window needs the same date
            // in both fields.
            if (string.IsNullOrWhiteSpace(endDate))
            {
                endDate = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd 23:59:59");
            }
            else
            {
                endDate += " 23:59:59";
            }
            // The user object is built straight from the token and supplies both user_id and the
            // current balance.
            paul.user.userClass user = new paul.user.userClass(token, true);

            // user_money is the live balance, not a sum over the window.
            decimal myMoney = CUtil.string2decimal(user.getUserInfo("user_money").ToString());

            ssc.system.manageDB m = new ssc.system.manageDB();
            m.comm.Parameters.Clear();
            m.comm.Parameters.AddWithValue("@user_id", user.user_id);
            m.comm.Parameters.AddWithValue("@beginDate", beginDate);
            m.comm.Parameters.AddWithValue("@endDate", endDate);
            string sql = "";
            // One row of sums for this user, with date_time compared to the two strings bound
            // above.
            sql = "select sum(chongzhi) as chongzhi,sum(tixian) as tixian,sum(bet) as bet,sum(caijin) as caijin,sum(acount) as acount,sum(return_point) as return_point from report where [user_id]=@user_id and date_time between @beginDate AND @endDate;";
            DataTable dt = m.getDataTable(sql);

            // Each sum is read as text and converted with string2decimal, which is also how a SUM
            // over no rows reaches the reply.
            decimal chongzhi = CUtil.string2decimal(dt.Rows[0]["chongzhi"].ToString());
            decimal tixian = CUtil.string2decimal(dt.Rows[0]["tixian"].ToString());
            decimal bet = CUtil.string2decimal(dt.Rows[0]["bet"].ToString());
            decimal return_point = CUtil.string2decimal(dt.Rows[0]["return_point"].ToString());
            decimal caijin = CUtil.string2decimal(dt.Rows[0]["caijin"].ToString());
            decimal acount = CUtil.string2decimal(dt.Rows[0]["acount"].ToString());


            //游戏币转入游戏：
            CDBMoney_order money_order = new CDBMoney_order();
            // The same manageDB, with the parameters already bound, is switched to the money
            // connection for the second query.
            m.connString = CConnString.connString_money;
            // The table name comes from CTableName.money_order(); only orders with money_from '下注'
            // and a positive order_money are counted.
            sql = "select SUM(order_money) from " + CTableName.money_order() + " where [user_id]=@user_id and money_from='下注' and order_money>0 and date_time between @beginDate AND @endDate;";
            // The result is reported as OutTo next to the report sums.
            decimal outto = m.getDecimalQuantity(sql);


            var reply = new
            {
                result = new
                {
                    MyMoney = myMoney,
                    Chongzhi = chongzhi,
                    Tixian = tixian,
                    ReturnPoint = return_point,
                    Bet = bet,
                    Caijin = caijin,
                    Acount = acount,
                    OutTo = outto,
                },
            };

            // All figures are nested under a single result key.
            return Json(reply, JsonRequestBehavior.AllowGet);
        }
        public ActionResult GroupUserStats(string beginDate, string endDate)
        {
            // Same token check and date window as UserStats, but reads the team (_tuandui) sums
            // plus return_point_other and fenhong from the caller's own report rows.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            // A blank date defaults to yesterday, a given date is widened to its whole day.
            if (string.IsNullOrWhiteSpace(beginDate))
            {
                beginDate = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd 00:00:00");
            }
            else
            {
                beginDate += " 00:00:00";
            }
            if (string.IsNullOrWhiteSpace(endDate))
            {
                endDate = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd 23:59:59");
            }
            else
            {
                endDate += " 23:59:59";
            }
            paul.user.userClass user = new paul.user.userClass(token, true);

            decimal myMoney = CUtil.string2decimal(user.getUserInfo("user_money").ToString());

            ssc.system.manageDB m = new ssc.system.manageDB();
            m.comm.Parameters.Clear();
            m.comm.Parameters.AddWithValue("@user_id", user.user_id);
            m.comm.Parameters.AddWithValue("@beginDate", beginDate);
            m.comm.Parameters.AddWithValue("@endDate", endDate);
            string sql = "";
            // Columns are aliased to the same names UserStats uses, so the reading code below
            // matches.
            sql = "select sum(chongzhi_tuandui) as chongzhi,sum(tixian_tuandui) as tixian,sum(bet_tuandui) as bet,sum(caijin_tuandui) as caijin,sum(acount_tuandui) as acount,sum(return_point_tuandui) as return_point,sum(return_point_other) as return_point_other,sum(fenhong_tuandui) as fenhong from report where [user_id]=@user_id and date_time between @beginDate AND @endDate ";
            DataTable dt = m.getDataTable(sql);

            decimal chongzhi = CUtil.string2decimal(dt.Rows[0]["chongzhi"].ToString());
            decimal tixian = CUtil.string2decimal(dt.Rows[0]["tixian"].ToString());
            decimal bet = CUtil.string2decimal(dt.Rows[0]["bet"].ToString());
            decimal caijin = CUtil.string2decimal(dt.Rows[0]["caijin"].ToString());
            decimal return_point = CUtil.string2decimal(dt.Rows[0]["return_point"].ToString());
            decimal return_point_other = CUtil.string2decimal(dt.Rows[0]["return_point_other"].ToString());
            decimal acount = CUtil.string2decimal(dt.Rows[0]["acount"].ToString());
            // acount_tuandui is read from the same acount alias as acount, so AcountTuandui and
            // Acount carry the same team total.
            decimal acount_tuandui = CUtil.string2decimal(dt.Rows[0]["acount"].ToString());
            decimal fenhong_tuandui = CUtil.string2decimal(dt.Rows[0]["fenhong"].ToString());


            // MyMoney is the caller's live balance, as in UserStats.
            var reply = new
            {
                result = new
                {
                    MyMoney = myMoney,
                    Chongzhi = chongzhi,
                    Tixian = tixian,
                    ReturnPoint = return_point,
                    ReturnPointOther = return_point_other,
                    Bet = bet,
                    Caijin = caijin,
                    Acount = acount,
                    AcountTuandui = acount_tuandui,
                    FenhongTuandui = fenhong_tuandui,
                },
            };

            return Json(reply, JsonRequestBehavior.AllowGet);
        }
        [CheckTokenFilter]
        public ActionResult LoadMessages(int page = 1, int pageSize = 15)
        {
            // Returns one page of the caller's messages with page, page_cnt, data and rowCount.
            List<Message_Model> list = new List<Message_Model>();
            string token = CSession.GetToken(this);
            paul.services.serverUser_sub server = new paul.services.serverUser_sub();
            bool sessionOk = false;
            // serverUser_sub.Login checks the token and reports the outcome through sessionOk.
            server.Login(token, out sessionOk);
            if (!sessionOk)
            {
                // A failed session gets an empty page with page 1 and zero counts rather than an
                // error message.
                return Json(new { page = 1, page_cnt = 0, data = list, rowCount = 0 }, JsonRequestBehavior.AllowGet);
            }

            paul.user.userClass user = server.GetUser();
            CDBMessage message = new CDBMessage();
            // page and pageSize are passed to getUserMessages as given, with no clamping here.
            DataTable dt = message.getUserMessages(user.user_id, pageSize, page);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    Message_Model item = new Message_Model()
                    {
                        id = Convert.ToString(dr["id"]),
                        user_id = Convert.ToString(dr["user_id"]),
                        message_type = Convert.ToString(dr["message_type"]),
                        message_title = Convert.ToString(dr["message_title"]),
                        message_content = Convert.ToString(dr["message_content"]),
                        date_time = Convert.ToString(dr["date_time"])
                    };
                    list.Add(item);
                }
            }
            // The total comes from a separate count, so it covers all of the caller's messages,
            // not just this page.
            int total = message.getUserMessagesCount(user.user_id);
            // page_cnt is total divided by pageSize rounded up: 31 messages at 15 per page give 3;
            // a pageSize of 0 throws DivideByZeroException.
            int page_cnt = (total % pageSize) == 0 ? (total / pageSize) : (total / pageSize + 1);
            return Json(new { page = page, page_cnt = page_cnt, data = list, rowCount = total }, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// 取得信息列表
        /// </summary>
        /// <param name="token"></param>
        /// <param name="eUsername"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageIndex"></param>
        /// <param name="searchKeyword"></param>
        /// <returns></returns>
        public BraveNo.Entity.RecordPager GetMessages(string token, string eUsername, int pageSize, int pageIndex, string searchKeyword)
        {
            // Clamps the size to at most 20 and the index to at least 1.
            if (pageSize > 20)
            {
                pageSize = 20;
            }
            if (pageIndex < 1)
            {
                pageIndex = 1;
            }
            // count is the number of rows to skip: page 3 at size 20 skips 40.
            int count = pageSize * (pageIndex - 1);

            BraveNo.Entity.RecordPager pager = new BraveNo.Entity.RecordPager();
            pager.PageIndex = pageIndex;
            pager.PageSize = pageSize;

            // The session is checked with serverLottery.Login before any query runs.
            paul.services.serverLottery server = new paul.services.serverLottery();

            bool sessionOk = false;
            server.Login(token, out sessionOk);
            if (!sessionOk)
            {
                // A failed session returns an empty Users list with TotalRecords left at its
                // default.
                pager.Users = new List<BraveNo.Entity.User>();
                return pager;
            }

            List<Message_Model> list = new List<Message_Model>();
            //查询本站所有会员信息
            ssc.system.manageDB m = new ssc.system.manageDB();

            //where
            string userId = server.GetUser().user_id;
            // The filter is always the caller's own user_id, bound as VarChar; eUsername and
            // searchKeyword are not part of it.
            string whereString = " user_id=@user_id";
            m.comm.Parameters.Add("@user_id", SqlDbType.VarChar).Value = userId;

            //总共多少记录            
            string sqlstring = "SELECT COUNT(id) AS cnt FROM [message] WHERE " + whereString;

            // The total is read from the first cell of the count result.
            DataTable dt = m.getDataTable(sqlstring);
            if (dt.Rows.Count > 0)
            {
                pager.TotalRecords = int.Parse(dt.Rows[0][0].ToString());
            }

            //分页需要，因为要返回总记录，总页数
            sqlstring = "SELECT TOP " + pageSize + " * from [message] as a where " + whereString + " and a.id not in (select top "+ count+" id from [message] where " + whereString +" )";

            // The page skips the first count ids through NOT IN over a TOP count subquery; neither
            // query has an ORDER BY, so which rows form each page depends on the order SQL Server
            // returns them.
            DataTable dtb = m.getDataTable(sqlstring);
            foreach (DataRow dr in dtb.Rows)
            {
                Message_Model message = new Message_Model();
                message.id = dr["id"].ToString();
                message.message_title = dr["message_title"].ToString();
                message.message_content = dr["message_content"].ToString();
                message.date_time = dr["date_time"].ToString();
                list.Add(message);
            }

            // The messages go to ViewData["list"], not into the pager, which carries only index,
            // size and total.
            ViewData["user_name"] = userId;
            ViewData["list"] = list;

            return pager;
        }
        /// <summary>
        /// 取得用户列表
        /// </summary>
        /// <param name="token"></param>
        /// <param name="eUsername"></param>
        /// <param name="PageSize"></param>
        /// <param name="PageIndex"></param>
        /// <param name="searchKeyword"></param>
        /// <returns></returns>
        public BraveNo.Entity.RecordPager GetUsers(string token, string eUsername, int PageSize, int PageIndex, string searchKeyword)
        {
            // Clamps the size to at most 20 and the index to at least 1.
            if (PageSize > 20)
            {
                PageSize = 20;
            }
            if (PageIndex < 1)
            {
                PageIndex = 1;
            }
            // start and end are 1-based row numbers, both inclusive: page 2 at size 10 gives rows
            // 11 to 20.
            int start = (PageIndex - 1) * PageSize + 1;
            int end = (PageIndex - 1) * PageSize + PageSize;

            BraveNo.Entity.RecordPager pager = new BraveNo.Entity.RecordPager();
            pager.PageIndex = PageIndex;
            pager.PageSize = PageSize;

            // The session is checked with serverLottery.Login; on failure an empty list is
            // returned.
            paul.services.serverLottery server = new paul.services.serverLottery();

            bool sessionOk = false;
            server.Login(token, out sessionOk);
            if (!sessionOk)
            {
                pager.Users = new List<BraveNo.Entity.User>();
                return pager;
            }

            List<BraveNo.Entity.User> list = new List<BraveNo.Entity.User>();

            //查询本站所有会员信息
            ssc.system.manageDB m = new ssc.system.manageDB();

            //where
            string username = server.GetUser().user_id;
            string whereString = "";

            // online and orderbyColumn are read from Request, not from parameters.
            string online = Request["online"];
            string orderbyColumn = Request["orderbyColumn"];
            string orderby = "";
            if (string.IsNullOrEmpty(orderbyColumn))
            {
                orderbyColumn = "2";
            }
            // orderbyColumn "1" sorts by user_id and "3" by onlineLastTime; anything else,
            // including the default "2", sorts by date_time, all descending.
            if (orderbyColumn== "1")
            {
                orderby = " order by a.user_id desc ";
            }
            else if (orderbyColumn == "3")
            {
                orderby = " order by a.onlineLastTime desc ";
            }else
            {
                orderby = " order by a.date_time desc ";
            }

            // row_number over the chosen order numbers the filtered users so the outer query can
            // take the start-to-end window; the user_level join supplies level_value.
            string sqlstring = @"select * from (select row_number() over( " + orderby+@") as rowId, a.*, b.level_value from [user]  as a 
                            left join user_level as b on a.user_level=b.level_id where ";
            //指定会员
            if (!string.IsNullOrEmpty(Request["username"]) && Request["username"] != username)
            {
                // A named user other than the caller is returned only when that user's user_up is
                // the caller, so the result is zero or one direct subordinate.
                username = Request["username"].ToString();
                m.comm.Parameters.AddWithValue("@user_up", server.GetUser().user_id);
                m.comm.Parameters.AddWithValue("@user_id", username);
                whereString = " (user_up=@user_up and user_id=@user_id)";
            }
            else//查所有下级
            {
                // With no userUp, the caller plus every user whose user_up is the caller are
                // listed.
                string myusername = server.GetUser().user_id;
                if (string.IsNullOrEmpty(Request["userUp"]))
                {
                    m.comm.Parameters.AddWithValue("@user_up", myusername);
                    m.comm.Parameters.AddWithValue("@user_id", username);
                    whereString = " (user_up=@user_up or user_id=@user_id)";

                }
                else
                {
                    myusername = Request["userUp"];
                    // With userUp given, an empty list is returned unless userUp is the caller or
                    // IsUserUpChildren(userUp, caller) is true.
                    if (myusername != username && !new CDBUser().IsUserUpChildren(myusername, username))
                    {
                        pager.Users = new List<BraveNo.Entity.User>();
                        return pager;
                    }

                    // When userUp is the caller, the caller and its direct subordinates are
                    // listed; otherwise only userUp's direct subordinates, without userUp itself.
                    if (username == myusername)
                    {
                        m.comm.Parameters.AddWithValue("@user_up", myusername);
                        m.comm.Parameters.AddWithValue("@user_id", myusername);
                        whereString = " (user_up=@user_up or user_id=@user_id)";
                    }
                    else
                    {
                        // Only @user_up is bound in this branch, matching the single placeholder
                        // in its filter.
                        m.comm.Parameters.AddWithValue("@user_up", myusername);
                        whereString = " (user_up=@user_up)";
                    }


                }
            }

            // online is compared as text with the online column.
            if (!string.IsNullOrEmpty(online))
            {
                m.comm.Parameters.AddWithValue("@online", online);
                whereString += " and online=@online ";
            }


            // The window placeholders are added to the same command, so both queries below run
            // with every parameter bound.
            sqlstring += whereString + " ) as c where rowId between @start and @end ";
            m.comm.Parameters.Add("@start", SqlDbType.Int);
            m.comm.Parameters["@start"].Value = start;
            m.comm.Parameters.Add("@end", SqlDbType.Int);
            m.comm.Parameters["@end"].Value = end;

            // ViewData gets the effective username, which is the requested one when a specific
            // subordinate was asked for.
            ViewData["user_name"] = username;




            //总共多少记录
            string countSql = "select  count(id) as cnt from [user] where " + whereString;
            // The count query reuses whereString and the bound parameters, so its total matches
            // the filter of the paged query.
            DataTable dt = m.getDataTable(countSql);
            if (dt.Rows.Count > 0)
            {
                pager.TotalRecords = int.Parse(dt.Rows[0][0].ToString());
            }

            //分页需要，因为要返回总记录，总页数
            DataTable table = m.getDataTable(sqlstring);

            int rowId = 0;
            // Rows arrive in the row_number order chosen above.
            foreach (DataRow dr in table.Rows)
            {
                // Only id, user_id, online, level_value, user_type, user_money, lock,
                // onlineLastTime and date_time come from the row; the other fields get fixed
                // values.
                BraveNo.Entity.User tuser = new BraveNo.Entity.User();
                tuser.Id = int.Parse(dr["id"].ToString());
                tuser.Username = dr["user_id"].ToString();
                tuser.Address = "";
                tuser.UserMoney = decimal.Zero;
                tuser.AllMoney = decimal.Zero;
                tuser.Online = dr["online"].ToString();
                tuser.ReturnPoint = CUtil.string2decimal(dr["level_value"].ToString());
                tuser.UserType = Utity.Common.Function.GetUserTypeString(dr["user_type"].ToString());
                tuser.GamePoint = CUtil.string2decimal(dr["user_money"].ToString());
                // GamePoint and AvailablePoint both show user_money.
                tuser.AvailablePoint = CUtil.string2decimal(dr["user_money"].ToString());

                tuser.FreezePoint = decimal.Zero;
                tuser.NickName = dr["user_id"].ToString();

                // lock equal to "否" gives Activated 1; any other value, empty included, gives 0.
                if (dr["lock"].ToString() == "否")
                {
                    tuser.Activated = 1;
                }
                else
                {
                    tuser.Activated = 0;
                }
                // An empty onlineLastTime falls back to the current time, so such users show now
                // as their last logon.
                if (string.IsNullOrEmpty(dr["onlineLastTime"].ToString()))
                {
                    tuser.LastLogonTime = DateTime.Now;
                }
                else
                {
                    tuser.LastLogonTime = DateTime.Parse(dr["onlineLastTime"].ToString());
                }
                tuser.LastLogonTimeStr = tuser.LastLogonTime.ToString("yyyy-MM-dd HH:mm");
                tuser.LastOnlineTime = DateTime.Now;
                tuser.dateTime = dr["date_time"].ToString();
                tuser.ChildCount = 0;
                tuser.SortOrder = rowId;
                tuser.UserSettings = new List<BraveNo.Entity.UserSetting>();
                tuser.SocketPort = 0;

                list.Add(tuser);

            }

            pager.Users = list;
            return pager;
        }

        /// <summary>
        /// 加载要修改的下级
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult LoadUser(int id = 0)
        {
            // Loads one subordinate for the edit form; every error reply uses success = -1.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Json(new { success = -1, message = "请先登录！" }, JsonRequestBehavior.AllowGet);
            }
            // id 0 is the default when none is posted and is refused.
            if (id == 0)
            {
                return Json(new { success = -1, message = "提交参数有误！" }, JsonRequestBehavior.AllowGet);
            }

            serverUser server = new serverUser(token);
            if (!server.isExist)
            {
                return Json(new { success = -1, message = "您的账号登录已过期，请重新登录！" }, JsonRequestBehavior.AllowGet);
            }

            // maxReturnPoint is the caller's own return point in percent: 0.050 becomes 5.000.
            decimal maxReturnPoint = server.GetUserInfoWithoutSetting().ReturnPoint * 100;
            CDBUser dbUser = new CDBUser();

            // The row is looked up by id together with the caller's user_id.
            DataTable dt = dbUser.GetUserByIdAndUserUp(id, server.GetUser().user_id);
            if (dt.Rows.Count == 0)
            {
                // With no row, the reply has empty userId and userType and returnPoint "0.0", with
                // no success key.
                return Json(new { id = id, userId = "", userType = "", maxReturnPoint = maxReturnPoint, returnPoint = "0.0" });
            }
            string userId = dt.Rows[0]["user_id"].ToString();
            string userLevel = dt.Rows[0]["user_level"].ToString();
            string userType = dt.Rows[0]["user_type"].ToString();
            // returnPoint is the level_value fraction for the user's level, shown in percent with
            // one decimal: 0.048 becomes "4.8".
            double returnPoint = (new CDBUser_level()).getLevelValueBylevel_id(int.Parse(userLevel));
            return Json(new { id = id, userId = userId, userType = userType, maxReturnPoint = maxReturnPoint, returnPoint = (returnPoint * 100).ToString("F1") });


        }

        /// <summary>
        /// 更新下级类型，返点
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="userType"></param>
        /// <param name="returnPoint"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult UpdateChildReturnPoint(string userId, string userType = "3", decimal returnPoint = 4.5M)
        {
            // Changes a direct subordinate's type and return point; returnPoint arrives in
            // percent, with 4.5 when it is not posted.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Json(new { success = "no", message = "请重新登录!" });
            }
            // A returnPoint of 0 counts as missing.
            if (returnPoint == 0M || string.IsNullOrEmpty(userType) || string.IsNullOrEmpty(userId))
            {
                return Json(new { success = "no", message = "必填项不能为空!" });
            }
            // Only type "2" (agent) and type "3" (member) can be set.
            if (userType != "2" && userType != "3")
            {
                return Json(new { success = "no", message = "只有代理和会员才能修改!" });
            }

            serverUser server = new serverUser(token);
            if (!server.isExist)
            {
                return Json(new { success = "no", message = "请重新登录!" }); ;
            }
            string mainUserId = server.GetUser().user_id;

            // The caller cannot change their own account.
            if (mainUserId == userId)
            {
                return Json(new { success = "no", message = "自己账号不能修改!" });
            }
            // In percent, members need at least 4.0 and agents 4.5 to 5.0, both bounds inclusive.
            if (userType == "3" && returnPoint < 4.0M)
            {
                return Json(new { success = "no", message = "会员返点不低于4.0!" });
            }

            if (userType == "2")
            {
                if (returnPoint > 5.0M || returnPoint < 4.5M)
                {
                    return Json(new { success = "no", message = "代理返点只能在4.5~5.0之间!" });
                }
            }

            CDBUser dbUser = new CDBUser();
            // The target must exist and its user_up must equal the caller.
            DataView userView = dbUser.GetDataViewByUser_Id(userId);
            if (userView != null && userView.Table.Rows.Count > 0)
            {
                string userUp = userView.Table.Rows[0]["user_up"].ToString();
                if (mainUserId != userUp)
                {
                    return Json(new { success = "no", message = "只有自己的下级才能修改!" });
                }
            }
            else
            {
                return Json(new { success = "no", message = "账号不存在!" });
            }

            // The percent is turned into a fraction before comparing with the caller's own
            // ReturnPoint: 4.8 becomes 0.048 and is refused if the caller has 0.047.
            decimal newReturnPoint = returnPoint / 100.0M;
            decimal ownReturnPoint = server.GetUserInfoWithoutSetting().ReturnPoint;
            if (ownReturnPoint.CompareTo(newReturnPoint) < 0)
            {
                return Json(new { success = "no", message = "返点不能大于上级!" });
            }
            // The level id for that fraction is what UpdateUser stores together with the new type.
            int level_1000 = (new CDBUser_level()).getLevelByReturnPoint(newReturnPoint);

            dbUser.UpdateUser(userId, userType, level_1000);

            // The system log records the client IP, the server address, the request host and port,
            // the target, and the type and level just applied.
            string strIP = CIP.GetRealIp(Request);
            string strServerIPAddress = "";
            // The Local_Addr server variable is read only when present, otherwise the address
            // stays empty.
            if (Request.ServerVariables.Get("Local_Addr") != null)
            {
                strServerIPAddress = Request.ServerVariables.Get("Local_Addr").ToString();
            }
            string msgLog = string.Format("网页版，IP：{0}，来路：{1}:{2}，会员：{3}，调整前内容：类型 {4},返点级别 {5}", strServerIPAddress, Convert.ToString(Request.Url.Host),
                   Convert.ToString(Request.Url.Port), userId, userType, level_1000);
            CDBSystemLog.addlog(mainUserId, "调整会员类型和返点", msgLog, strIP);

            return Json(new { success = "ok", message = "修改成功!" });

        }
    }
}
