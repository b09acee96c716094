/*
 * Serves the mobile home controller's account, settings and lottery-data actions. Most actions
 * read a session token with CSession.GetToken and log a server object in with it (serverLottery,
 * dbserverUser or serverUser_sub), and they stop early with a relogin result, a quoted message or
 * null when either step fails. Data comes from parameterized SQL on a manageDB command, from the
 * CDB* helper classes, or from XML replies of server calls. In those replies a "result" element
 * equal to "no" marks a refusal, and the "message" element carries the text shown to the user.
 * Results leave as views fed through ViewData, as quoted strings through Content, as JSON, or as
 * raw text written to Response.
 */
using ClsDatabase;
using TalviDor;
using TalviDor.ViewModels;
using CymeVex.Views.Home;
using paul;
using paul.json;
using paul.services;
using paul.user;
using paul.Util;
using paul.validator;
using SSCMobile.Models;
using ssc.system;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using log4net;
using System.Data;
using System.Xml;
using Utity.Common;

namespace SSCMobile.Controllers
{
    public partial class homeController : CaiController
    {
        //添加输赢报表
        public ActionResult UserProfitLossDetail()
        {
            // Builds one 20-row page of the logged-in user's money_order rows for a date range,
            // plus a page subtotal and a grand total, and passes them to the default view through
            // ViewData. Any exception, including a bad start or end date, is logged and the action
            // returns null.
            try
            {
                string token = CSession.GetToken(this);
                if (string.IsNullOrEmpty(token))
                {
                    return Relogin();
                }
                serverLottery server = new serverLottery();
                bool islog;
                server.Login(token, out islog);
                if (!islog)
                {
                    // A failed login ends with a null result here, while an empty token gets the
                    // Relogin result above.
                    return null;
                }
                int RECORD_PER_PAGE = 20;
                int pageIndex = 1;
                // When pageIndex is missing or not a number, int.TryParse sets it to 0 and
                // overwrites the initial 1, so the check below is what brings it back to page 1.
                int.TryParse(Request["pageIndex"], out pageIndex);
                if (pageIndex < 1)
                {
                    pageIndex = 1;
                }
                // Zero-based offset of the first row on the page: page 3 gives 20 * (3 - 1) = 40,
                // so the page shows rows 41 to 60.
                int startRow = RECORD_PER_PAGE * (pageIndex - 1);
                string MyHierarchy = "";
                // With no start or end in the request, the range runs from yesterday to tomorrow.
                // The values are date-only strings, so any time part a client sends is dropped by
                // the formatting below.
                string beginTime = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
                string endTime = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
                if (Request["start"] != null)
                {
                    // DateTime.Parse throws on text it can't read, and the outer catch turns that
                    // into a logged error and a null result.
                    DateTime dtBeginTime = DateTime.Parse(Request["start"]);
                    beginTime = dtBeginTime.ToString("yyyy-MM-dd");
                }
                if (Request["end"] != null)
                {
                    DateTime dtEndTime = DateTime.Parse(Request["end"]);
                    endTime = dtEndTime.ToString("yyyy-MM-dd");
                }

                BraveNo.Entity.RecordPager pager = new BraveNo.Entity.RecordPager();
                pager.TotalRecords = 0;
                pager.PageSize = RECORD_PER_PAGE;
                pager.PageIndex = pageIndex;
                // MyHierarchy is never filled in, so UserHierarchy always becomes "&&".
                pager.UserHierarchy = "&" + MyHierarchy + "&";

                manageDB db = new manageDB();
                db.connString = CConnString.connString_money;
                // The count, page and totals queries below all run on this manageDB instance and
                // use the @user_id, @startDate and @endDate parameters added to its command here.
                // Any new filter in wherestr must use one of these names or add its own parameter.
                db.comm.Parameters.Add("@user_id", System.Data.SqlDbType.VarChar).Value = server.GetUser().user_id;

                db.comm.Parameters.AddWithValue("@startDate", beginTime);
                db.comm.Parameters.AddWithValue("@endDate", endTime);
                string wherestr = "a.user_id=@user_id and a.date_time between @startDate and @endDate";
                // Counts the rows under the same filter as the page query, so pager.TotalRecords
                // covers the whole range and not only this page.
                string countSql = "SELECT COUNT(a.id) AS cnt FROM " + CTableName.money_order() + " as a where " + wherestr;

                pager.TotalRecords = Convert.ToInt32(db.GetScalar(countSql));
                List<BraveNo.Entity.UserProfitLossDetail> detailsList = new List<BraveNo.Entity.UserProfitLossDetail>();
                int limitEnd = startRow + RECORD_PER_PAGE;
                // ROW_NUMBER numbers the filtered rows from 1 with the newest date_time first, and
                // BETWEEN includes both ends. The bounds startRow + 1 to limitEnd therefore take
                // exactly one page: page 2 gives rowid 21 to 40. Only these two integers are
                // joined into the SQL text; the filter values stay as parameters.
                string sql = @"SELECT * FROM (SELECT ROW_NUMBER() over (order by date_time desc) as rowId, a.* from " + CTableName.money_order() + @" as a  
                               where a.date_time BETWEEN @startDate and @endDate and a.user_id=@user_id) as c where rowid between " + (startRow + 1) + " and " + limitEnd;

                DataTable dt = db.getDataTable(sql);
                int sortOrder = 0;
                decimal totalPrice = 0;
                decimal totalKzPrice = 0;
                foreach (DataRow row in dt.Rows)
                {
                    // SortOrder restarts at 1 on every page, so it gives a row's position within
                    // the page and not within the whole range.
                    sortOrder++;
                    BraveNo.Entity.UserProfitLossDetail detail = new BraveNo.Entity.UserProfitLossDetail();
                    detail.id = CUtil.string2int(row["id"].ToString());
                    detail.order_id = row["order_id"].ToString();
                    detail.Uid = 0;
                    detail.NickName = row["user_id"].ToString();
                    detail.Source_Type = CMobileUtil.GetSourceTypeString(row["order_type"].ToString());
                    detail.SortOrder = sortOrder;
                    detail.binding_id = row["bet_order_id"].ToString();
                    detail.Amount = CUtil.string2decimal(row["order_money"].ToString());
                    detail.RORAmount = decimal.Zero;
                    detail.RequireBetAmount = decimal.Zero;
                    detail.Description = row["order_bz"].ToString();
                    detail.NickName = row["user_id"].ToString();
                    detail.DateInserted = DateTime.Parse(row["date_time"].ToString());
                    detail.RestPoint = CUtil.string2decimal(row["user_money"].ToString());
                    detailsList.Add(detail);
                    // These running sums cover only the rows of the current page and feed the
                    // page-subtotal row. The grand total below comes from a separate SUM query.
                    totalPrice += detail.Amount;
                    totalKzPrice += detail.RestPoint;
                }
                pager.UserProfitLossDetails = detailsList;

                BraveNo.Entity.UserProfitLossDetail pageSubtotal = new BraveNo.Entity.UserProfitLossDetail();
                pageSubtotal.NickName = "本页小计";
                pageSubtotal.Amount = totalPrice;
                pageSubtotal.RestPoint = totalKzPrice;

                BraveNo.Entity.UserProfitLossDetail grandTotal = new BraveNo.Entity.UserProfitLossDetail();
                grandTotal.NickName = "总合计";
                // The sums use the same wherestr, so they cover every row in the range no matter
                // which page is shown. When no rows match, SUM yields NULL, and DBNull.ToString()
                // passes an empty string to CUtil.string2decimal.
                DataTable dtTotal = db.getDataTable("SELECT SUM(a.order_money) AS order_money, SUM(a.user_money) AS user_money FROM " + CTableName.money_order() + " as a where " + wherestr);
                grandTotal.Amount = CUtil.string2decimal(dtTotal.Rows[0]["order_money"].ToString());
                grandTotal.RestPoint = CUtil.string2decimal(dtTotal.Rows[0]["user_money"].ToString());
                ViewData["myUserProfitLossDetail_current_page"] = pageSubtotal;
                this.ViewData["myUserProfitLossDetail_total"] = grandTotal;

                ViewData["myRecordPager"] = pager;
                //网页参数
                ViewData["gamerecord_BeginDate"] = beginTime;
                ViewData["gamerecord_EndDate"] = endTime;
                // Gives the view an entity-encoded anchor that carries user_name and page_index
                // attributes and the class GetDataByPage, followed by the trail text.
                ViewData["gamerecord_Hierarchy"] = string.Format("&lt;a user_name=&#39;{0}&#39; page_index =&#39;{1}&#39; class =&#39;GetDataByPage&#39; href=&#39;javascript:&#39;&gt;本级&lt;/a&gt; &gt; 记录明细", server.GetUser().user_id, pageIndex);
                ViewData["gamerecord_username"] = server.GetUser().user_id;
                return View();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// 修改前台登录密码
        /// </summary>
        /// <returns></returns>
        public ActionResult ChangePassword()
        {
            // Checks the three form fields in a fixed order before contacting the server, so an
            // empty old password is reported before an empty or mismatched new one. These field
            // messages go back unquoted, while the login, server and success messages are wrapped
            // in double quotes.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Content("\"请重新登录！\"");
            }
            string oldPwd = Request["oldPwd"];
            string newPwd1 = Request["newPwd1"];
            string newPwd2 = Request["newPwd2"];
            if (string.IsNullOrEmpty(oldPwd))
            {
                return Content("请填写原始密码");
            }
            if (string.IsNullOrEmpty(newPwd1))
            {
                return Content("请填写新密码");
            }
            if (newPwd1 != newPwd2)
            {
                return Content("新密码与确认密码不一致");
            }
            try
            {
                dbserverUser server = new dbserverUser();
                bool islog;
                server.Login(token, out islog);
                if (!islog)
                {
                    return Content("\"请重新登录！\"");
                }

                // Both passwords are MD5-hashed before the call. userPassword takes the new hash
                // first and the old hash second.
                oldPwd = md5.getMd5(oldPwd);
                newPwd1 = md5.getMd5(newPwd1);

                string xmlstr = server.userPassword(newPwd1, oldPwd);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlstr);
                // Any value of "result" other than "no" counts as success. If the reply has no
                // "result" or "message" element, Item(0) is null and the dereference throws, which
                // the catch turns into the internal-error text.
                if (doc.GetElementsByTagName("result").Item(0).InnerText == "no")
                {
                    return Content("\"" + doc.GetElementsByTagName("message").Item(0).InnerText + "\"");
                }
                return Content("\"修改密码成功\"");
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return Content("内部错误");
            }
            
        }

        /// <summary>
        /// 修改前台资金密码
        /// </summary>
        /// <returns></returns>
        public ActionResult ChangeFundPassword()
        {
            // Follows the same steps as ChangePassword but changes the fund password through
            // userPasswordMoney, and its messages name the fund password.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Content("\"请重新登录！\"");
            }
            string oldPwd = Request["oldPwd"];
            string newPwd1 = Request["newPwd1"];
            string newPwd2 = Request["newPwd2"];
            if (string.IsNullOrEmpty(oldPwd))
            {
                return Content("请填写旧资金密码");
            }
            if (string.IsNullOrEmpty(newPwd1))
            {
                return Content("请填写新资金密码");
            }
            if (newPwd1 != newPwd2)
            {
                return Content("输入的两次资金密码不一致");
            }
            try
            {
                dbserverUser server = new dbserverUser();
                bool islog;
                server.Login(token, out islog);
                if (!islog)
                {
                    return Content("\"请重新登录！\"");
                }

                oldPwd = md5.getMd5(oldPwd);
                newPwd1 = md5.getMd5(newPwd1);

                // New hash first and old hash second, the same argument order as userPassword.
                string xmlstr = server.userPasswordMoney(newPwd1, oldPwd);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlstr);
                if (doc.GetElementsByTagName("result").Item(0).InnerText == "no")
                {
                    return Content("\"" + doc.GetElementsByTagName("message").Item(0).InnerText + "\"");
                }
                return Content("\"资金修改密码成功\"");
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // Any exception from login, hashing, the server call or XML parsing ends here with
                // a generic unquoted message after logging.
                return Content("发生了意外错误。如果此问题仍然存在，请联系客服人员。");
            }
        }

        /// <summary>
        /// 保存用户左侧菜单设置
        /// </summary>
        /// <returns></returns>
        public ActionResult SetUserLeftSideSetting(string id)
        {
            // An empty token returns null, which gives an empty response, while a failed login
            // returns a quoted message. After SaveSetting returns, the reply is always the quoted
            // "OK".
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            serverUser_sub server = new serverUser_sub();
            bool islog;
            server.Login(token, out islog);
            if (!islog)
            {
                return Content("\"请重新登录！\"");
            }
            // The raw setting value from the request is stored as it is, under both Category and
            // Name "UserLeftSideSetting", with no parsing or check.
            string setting = Request["setting"];
            BraveNo.Entity.UserSetting userSetting = new BraveNo.Entity.UserSetting();
            userSetting.Category = "UserLeftSideSetting";
            userSetting.Name = "UserLeftSideSetting";
            userSetting.Value = setting;
            server.SaveSetting(userSetting);
            return Content("\"OK\"");
        }

        /// <summary>
        /// 保存返水設置
        /// </summary>
        /// <returns></returns>
        public ActionResult SetUserReturnPoint(string id)
        {
            // Stores the id argument as the string value of the "GlobalReturnPoint" setting in the
            // "CustomBetTypeReturnPoint" category. It is not parsed or range-checked, and "OK"
            // follows whenever SaveSetting returns.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            serverUser_sub server = new serverUser_sub();
            bool islog;
            server.Login(token, out islog);
            if (!islog)
            {
                return Content("\"请重新登录！\"");
            }
            BraveNo.Entity.UserSetting userSetting = new BraveNo.Entity.UserSetting();
            userSetting.Category = "CustomBetTypeReturnPoint";
            userSetting.Name = "GlobalReturnPoint";
            userSetting.Value = id;
            server.SaveSetting(userSetting);
            return Content("\"OK\"");
        }

        /// <summary>
        /// 获取注册链接
        /// </summary>
        /// <returns></returns>
        public ActionResult Genlink()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Relogin();
            }
            serverLottery server = new serverLottery();
            bool islog;
            server.Login(token, out islog);
            if (!islog)
            {
                return null;
            }
            // The address is taken from the first non-empty of three sources: the user's own
            // tuiguang_url, then the tuiguang_url of the user named by the user's user_up, then
            // the system config value.
            CDBSystem_config config = new CDBSystem_config();
            string defaultUrl = config.GetInfo("tuiguang_url");
            userClass user = server.GetUser();
            string url = user.getUserInfo("tuiguang_url");
            if (string.IsNullOrEmpty(url))
            {
                // The upline user is loaded only when the user's own address is empty.
                string upUserUrl = new userClass(user.getUserInfo("user_up")).getUserInfo("tuiguang_url");
                if (string.IsNullOrEmpty(upUserUrl))
                {
                    url = defaultUrl;
                }
                else
                {
                    url = upUserUrl;
                }
            }
            // With a resolved address U and user_number 1001, the result is U +
            // "/home/regiest?intr=1001", sent back in double quotes.
            string genlink = url + "/home/regiest?intr=" + user.user_number;
            return Content("\"" + genlink + "\"");
        }

        /// <summary>
        /// 找回密碼
        /// </summary>
        /// <returns></returns>
        public ActionResult GetPassword()
        {
            return Content("\"suc\"");
        }

        /// <summary>
        /// 添加用户
        /// </summary>
        /// <returns></returns>
        public ActionResult AddUserMember()
        {
            // Creates a sub-account under the logged-in user and reports the outcome as a
            // serialized SubmitRegiestResult. The token-missing and intrfail cases return early
            // with other responses.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Relogin();
            }
            string userName = Request["userName"];
            // returnPoint stays 0 when the field is absent, and TryParse also leaves it 0 when the
            // text isn't a number.
            double returnPoint = 0;
            if (Request["returnPoint"] != null)
            {
                double.TryParse(Request["returnPoint"], out returnPoint);
            }
            string userType = Request["userType"];
            string userPassword = Request["userPassword"];
            // The result object is filled on every path past this point, including the catch, and
            // is always serialized at the end.
            SubmitRegiestResult result = new SubmitRegiestResult();
            try
            {
                paul.services.serverUser_sub server = new paul.services.serverUser_sub(token);
                // isExist being false ends the call with the quoted "intrfail" string instead of a
                // JSON result.
                if (!server.isExist)
                {
                    return Content("\"intrfail\"");
                }
                string db_type = "3";
                string sql_type = "8";
                // The codes start as "3" and "8". When userType equals "代理商" they switch to "2"
                // and "10", and returnPoint is forced to 0.045, overriding any value from the
                // request.
                if (userType == "代理商")
                {
                    db_type = "2";
                    sql_type = "10";
                    returnPoint = 0.045;
                }
                // The same MD5 hash is passed to addUser twice, as the fourth and sixth arguments.
                userPassword = md5.getMd5(userPassword);

                string resultxml = server.addUser(db_type, userName, userPassword, sql_type, userPassword, "", "", "");

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(resultxml);
                string msg = "";
                if (doc.GetElementsByTagName("result").Item(0).InnerText == "no")
                {
                    msg = doc.GetElementsByTagName("message").Item(0).InnerText;
                    result.ErrNum = -1;
                    result.Message = msg;
                    result.ReturnContent = msg;
                }
                else
                {
                    // The return point is written only after the server reports success, and it is
                    // keyed by the requested userName.
                    new CDBUser().update_user_returnPoint(userName, returnPoint);
                    msg = doc.GetElementsByTagName("message").Item(0).InnerText;
                    result.ErrNum = 0;
                    result.Message = msg;
                    result.ReturnContent = msg;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                result.ErrNum = -1;
                // Message is not set on this path; only ErrNum and ReturnContent are.
                result.ReturnContent = "内部错误！";
            }
            return Content(JsonHelper.JsonSerializer<SubmitRegiestResult>(result));
        }

        /// <summary>
        /// 历史开奖
        /// </summary>
        /// <returns></returns>
        public ActionResult HistoryBonusNums()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Relogin();
            }
            serverLottery server = new serverLottery();
            bool islog;
            server.Login(token, out islog);
            if (!islog)
            {
                return null;
            }
            manageDB db = new manageDB();
            string lotteryId = Request["lotteryId"];
            // Defaults are lottery type "1" and today's date from ToShortDateString, whose format
            // follows the server's current culture.
            if (string.IsNullOrEmpty(Request["lotteryId"]))
            {
                lotteryId = "1";
            }
            string time = Request["sDate"];
            if (string.IsNullOrEmpty(Request["sDate"]))
            {
                time = DateTime.Today.ToShortDateString();
            }
            db.comm.Parameters.Add("@lottery_type", System.Data.SqlDbType.VarChar).Value = lotteryId;
            db.comm.Parameters.AddWithValue("@sDate", time);
            // The upper bound is the same date text with " 23:59:59" appended, so a date D covers
            // D through D 23:59:59, the whole day.
            db.comm.Parameters.AddWithValue("@sDate2", time + " 23:59:59");
            string sql = "SELECT * FROM lottery_info WHERE lottery_type=@lottery_type AND open_time BETWEEN @sDate AND @sDate2 ORDER BY open_time DESC ";
            // For lottery types "10" and "11" the date filter is dropped and every row of that
            // type is returned, newest first.
            if (lotteryId == "10" || (lotteryId == "11"))
            {
                sql = "SELECT * FROM lottery_info WHERE lottery_type=@lottery_type ORDER BY open_time DESC ";
            }
            DataTable dt = db.getDataTable(sql);
            List<HistoryBonusNums> list = new List<HistoryBonusNums>();
            foreach (DataRow row in dt.Rows)
            {
                string id = row["Id"].ToString();
                HistoryBonusNums history = new HistoryBonusNums();
                // int.Parse throws if Id is not an integer, and nothing here catches it.
                // IssueOrder and Status are fixed at 1, and both time fields take open_time.
                history.Id = int.Parse(id);
                history.LotteryId = row["lottery_type"].ToString();
                history.IssueOrder = 1;
                history.IssueNumber = row["expect_number"].ToString();
                history.BonusNumber = row["open_number"].ToString();
                history.BonusDateTime = Convert.ToDateTime(row["open_time"]);
                history.DateInserted = Convert.ToDateTime(row["open_time"]);
                history.Status = 1;
                list.Add(history);
            }
            // AllowGet lets MVC return JSON to GET requests; without it MVC refuses JSON on GET.
            return Json(list, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Writes an alert script that then navigates one page back in history, and Response.End
        /// stops any further output for the request.
        /// </summary>
        private void SendError(string message)
        {
            Response.Write("<script>alert('" + message + "');history.go(-1)</script>");
            Response.End();
        }

        /// <summary>
        /// 撤单
        /// </summary>
        /// <returns></returns>
        public ActionResult CancelOrder()
        {
            // Every reply is JSON with result 1 for success or 0 for failure, and msg holds the
            // text. This overload of Login also takes the lottery id and returns the message used
            // when login fails.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Json(new { result = 0, msg = "请先登录！" }, JsonRequestBehavior.AllowGet);
            }
            string orderId = Request["orderId"];
            string lotteryId = Request["lotteryId"];
            serverLottery server = new serverLottery();
            bool islog;
            string loginMessage = server.Login(token, lotteryId, out islog);
            if (!islog)
            {
                return Json(new { result = 0, msg = loginMessage }, JsonRequestBehavior.AllowGet);
            }
            try
            {
                // chedan replies with XML in the same result/message form. Both the refusal and
                // the success messages are passed through to msg.
                string resultxml = server.chedan(orderId);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(resultxml);
                if (doc.GetElementsByTagName("result").Item(0).InnerText == "no")
                {
                    return Json(new { result = 0, msg = doc.GetElementsByTagName("message").Item(0).InnerText }, JsonRequestBehavior.AllowGet);
                }
                return Json(new { result = 1, msg = doc.GetElementsByTagName("message").Item(0).InnerText }, JsonRequestBehavior.AllowGet);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return Json(new { result = 0, msg = "抱歉，撤单失败！error." }, JsonRequestBehavior.AllowGet);
            }
        }

        /// <summary>
        /// 获取六合彩号码
        /// </summary>
        /// <returns></returns>
        public ActionResult LoadLHCNo()
        {
            // The list first holds the bet_name/bet_bz rows from getLHCNos for the user's
            // lottery_pan, then one entry per getZodiacNo key. Entries are only appended, so a
            // name present in both sources appears twice.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Relogin();
            }
            serverLottery server = new serverLottery();
            bool islog;
            server.Login(token, out islog);
            if (!islog)
            {
                return Content("\"请重新登录！\"");
            }
            CDBlottery_setting db = new CDBlottery_setting();
            DataTable codeDt = null;
            codeDt = db.getLHCNos(server.GetUser().lottery_pan);
            List<LHCNos> list = new List<LHCNos>();
            foreach (DataRow row in codeDt.Rows)
            {
                LHCNos no = new LHCNos();
                no.name = row["bet_name"].ToString();
                no.nos = row["bet_bz"].ToString();
                list.Add(no);
            }
            var nos = LHCUtil.getZodiacNo();
            foreach (var item in nos.Keys)
            {
                LHCNos no = new LHCNos();
                no.name = item;
                no.nos = nos[item];
                list.Add(no);
            }
            return Content(JsonHelper.JsonSerializer<List<LHCNos>>(list));
        }

        /// <summary>
        /// 获取单个六合彩赔率
        /// </summary>
        /// <returns></returns>
        public ActionResult LoadBetRate()
        {
            // Request["betId"] being absent makes the ToString call throw, and int.Parse throws on
            // non-numeric text. Neither is caught in this action.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Relogin();
            }
            serverLottery server = new serverLottery();
            bool islog;
            server.Login(token, out islog);
            if (!islog)
            {
                return Content("\"请重新登录！\"");
            }
            CDBlottery_setting db = new CDBlottery_setting();
            int betId = int.Parse(Request["betId"].ToString());
            DataTable dt = db.getLHCRate(betId, server.GetUser().lottery_pan);
            if (dt != null && dt.Rows.Count > 0)
            {
                // The first row's bet_peilv is written raw to the response, and returning null
                // adds nothing more. When no row is found, the body is empty.
                Response.Write(dt.Rows[0]["bet_peilv"]);
            }
            return null;
        }

        /// <summary>
        /// 获取多个六合彩赔率
        /// </summary>
        /// <returns></returns>
        public ActionResult LoadBetRates()
        {
            // bool.Parse accepts only "true" or "false" in any case and throws otherwise. A
            // missing hasMore or menuBetTypeId throws before the query runs.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Relogin();
            }
            serverLottery server = new serverLottery();
            bool islog;
            server.Login(token, out islog);
            if (!islog)
            {
                return Content("\"请重新登录！\"");
            }
            CDBlottery_setting db = new CDBlottery_setting();
            int menuBetTypeId = int.Parse(Request["menuBetTypeId"].ToString());
            bool hasMore = bool.Parse(Request["hasMore"].ToString());
            DataTable dt = db.getLHCRates(menuBetTypeId, server.GetUser().lottery_pan, hasMore);
            if (dt != null && dt.Rows.Count > 0)
            {
                List<LHCBet> list = new List<LHCBet>();
                foreach (DataRow row in dt.Rows)
                {
                    LHCBet lbet = new LHCBet();
                    lbet.betName = row["betName"].ToString();
                    lbet.betId = int.Parse(row["betId"].ToString());
                    lbet.betRate = double.Parse(row["betRate"].ToString());
                    lbet.betNo = row["betNo"].ToString();
                    lbet.betRateMore = row["betRateMore"].ToString();
                    // With hasMore set, the rows must also have betId1 to betId6 and betRate1 to
                    // betRate6, and each must parse, or the whole call throws.
                    if (hasMore)
                    {
                        lbet.betId1 = int.Parse(row["betId1"].ToString());
                        lbet.betRate1 = double.Parse(row["betRate1"].ToString());
                        lbet.betId2 = int.Parse(row["betId2"].ToString());
                        lbet.betRate2 = double.Parse(row["betRate2"].ToString());
                        lbet.betId3 = int.Parse(row["betId3"].ToString());
                        lbet.betRate3 = double.Parse(row["betRate3"].ToString());
                        lbet.betId4 = int.Parse(row["betId4"].ToString());
                        lbet.betRate4 = double.Parse(row["betRate4"].ToString());
                        lbet.betId5 = int.Parse(row["betId5"].ToString());
                        lbet.betRate5 = double.Parse(row["betRate5"].ToString());
                        lbet.betId6 = int.Parse(row["betId6"].ToString());
                        lbet.betRate6 = double.Parse(row["betRate6"].ToString());
                    }
                    list.Add(lbet);
                }

                // The JSON is written straight to the response, so the null return adds no further
                // output. With no rows, the body stays empty.
                string json = JsonHelper.JsonSerializer<List<LHCBet>>(list);
                Response.Write(json);
            }
            return null;
        }

        /// <summary>
        /// 获取六合彩开奖记录
        /// </summary>
        /// <returns></returns>
        public ActionResult LoadLHCHistoryRecord()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Relogin();
            }
            serverLottery server = new serverLottery();
            bool islog;
            server.Login(token, out islog);
            if (!islog)
            {
                return Content("\"请重新登录！\"");
            }
            CDBlottery_setting db = new CDBlottery_setting();
            // The lookup starts from getZodiacNo. Database rows are added only under names it
            // doesn't already hold, so on a name collision the getZodiacNo value wins.
            DataTable codeDt = db.getLHCNos(server.GetUser().lottery_pan);
            var zodiacs = LHCUtil.getZodiacNo();
            foreach (DataRow row in codeDt.Rows)
            {
                string name = row["bet_name"].ToString();
                string bz = row["bet_bz"].ToString();
                if (!zodiacs.ContainsKey(name))
                {
                    zodiacs.Add(name, bz);
                }
            }
            // items comes from a second getZodiacNo call and is the only source for sxNo below.
            // The merged zodiacs dictionary supplies all the other categories.
            var items = LHCUtil.getZodiacNo();
            // The defaults are 10 rows on page 1. int.Parse throws on a non-numeric page or rows
            // value, and nothing in this action catches it.
            int rows = 10;
            int page = 1;
            string searchIssueNo = Request["searchIssueNo"];
            if (!string.IsNullOrEmpty(Request["page"]))
            {
                page = int.Parse(Request["page"].ToString());
            }
            if (!string.IsNullOrEmpty(Request["rows"]))
            {
                rows = int.Parse(Request["rows"].ToString());
            }
            CDBLottery_info lottery = new CDBLottery_info();
            // The total is counted with the same searchIssueNo filter, so it matches the paged
            // rows.
            int total = lottery.loadLHCOpenRecordTotal(searchIssueNo);
            DataTable table = lottery.loadLHCOpenRecord(searchIssueNo, rows, page);
            LHCPage pageView = new LHCPage();
            List<rows> list = new List<rows>();
            foreach (DataRow row in table.Rows)
            {
                rows view = new rows();
                view.lhxId = row["id"].ToString();
                view.issueNo = row["expect_number"].ToString();
                view.openDate = DateTime.Parse(row["open_time"].ToString()).ToString("yyyy-MM-dd");
                // open_number must hold at least seven comma-separated integers. Fewer parts throw
                // IndexOutOfRangeException, and non-numeric parts throw FormatException.
                string[] nos = row["open_number"].ToString().Split(new char[] { ',' });
                int n1 = int.Parse(nos[0]);
                int n2 = int.Parse(nos[1]);
                int n3 = int.Parse(nos[2]);
                int n4 = int.Parse(nos[3]);
                int n5 = int.Parse(nos[4]);
                int n6 = int.Parse(nos[5]);
                int n7 = int.Parse(nos[6]);
                view.no1 = nos[0];
                view.no2 = nos[1];
                view.no3 = nos[2];
                view.no4 = nos[3];
                view.no5 = nos[4];
                view.no6 = nos[5];
                view.no7 = nos[6];

                // The sum of all seven numbers feeds totalNo, totalDsNo and totalDxNo below.
                int totalNo = n1 + n2 + n3 + n4 + n5 + n6 + n7;
                // These indexers throw KeyNotFoundException if any of the sixteen names is missing
                // from the merged dictionary, so getZodiacNo or the database must provide each of
                // them.
                string dx = zodiacs["大"];
                string xx = zodiacs["小"];
                string dd = zodiacs["单"];
                string ds = zodiacs["双"];
                string lb = zodiacs["蓝"];
                string gb = zodiacs["绿"];
                string rb = zodiacs["红"];
                string jin = zodiacs["金"];
                string mu = zodiacs["木"];
                string shui = zodiacs["水"];
                string huo = zodiacs["火"];
                string tu = zodiacs["土"];
                string hdx = zodiacs["和大"];
                string hxx = zodiacs["和小"];
                string hdd = zodiacs["和单"];
                string hds = zodiacs["和双"];

                // IndexOf is a substring test on the seventh number's text, so "1" also matches an
                // entry whose text contains "11". The loop doesn't stop at the first hit, so the
                // last matching key decides sxNo.
                foreach (var item in items.Keys)
                {
                    if (items[item].IndexOf(view.no7) >= 0)
                    {
                        view.sxNo = item;
                    }
                }
                // The 单 set is tried first, then the 双 set, and "和" is used only when n7 is 49 and
                // neither set contains it. When nothing matches, dsNo stays unset.
                if (dd.IndexOf(view.no7) >= 0)
                {
                    view.dsNo = "单";
                }
                else if (ds.IndexOf(view.no7) >= 0)
                {
                    view.dsNo = "双";
                }
                else if (n7 == 49)
                {
                    view.dsNo = "和";
                }
                if (dx.IndexOf(view.no7) >= 0)
                {
                    view.dxNo = "大";
                }
                else if (xx.IndexOf(view.no7) >= 0)
                {
                    view.dxNo = "小";
                }
                else if (n7 == 49)
                {
                    view.dxNo = "和";
                }
                // Unlike the other categories, wave and element have no "和" fallback, so a number
                // found in none of their sets leaves bdNo or wxNo unset.
                if (lb.IndexOf(view.no7) >= 0)
                {
                    view.bdNo = "蓝波";
                }
                else if (gb.IndexOf(view.no7) >= 0)
                {
                    view.bdNo = "绿波";
                }
                else if (rb.IndexOf(view.no7) >= 0)
                {
                    view.bdNo = "红波";
                }
                if (jin.IndexOf(view.no7) >= 0)
                {
                    view.wxNo = "金";
                }
                else if (mu.IndexOf(view.no7) >= 0)
                {
                    view.wxNo = "木";
                }
                else if (shui.IndexOf(view.no7) >= 0)
                {
                    view.wxNo = "水";
                }
                else if (huo.IndexOf(view.no7) >= 0)
                {
                    view.wxNo = "火";
                }
                else if (tu.IndexOf(view.no7) >= 0)
                {
                    view.wxNo = "土";
                }
                view.totalNo = totalNo;
                view.totalDsNo = totalNo % 2 == 0 ? "双" : "单";
                // The split point is 175: for example 10 + 20 + 30 + 40 + 45 + 5 + 25 = 175 gives
                // 大 and, being odd, 单, while a sum of 174 gives 小 and 双.
                view.totalDxNo = totalNo >= 175 ? "大" : "小";
                // Same pattern as above, using the 和大 and 和小 sets and falling back to "和" for 49.
                if (hdx.IndexOf(view.no7) >= 0)
                {
                    view.hsDxNo = "大";
                }
                else if (hxx.IndexOf(view.no7) >= 0)
                {
                    view.hsDxNo = "小";
                }
                else if (n7 == 49)
                {
                    view.hsDxNo = "和";
                }
                if (hdd.IndexOf(view.no7) >= 0)
                {
                    view.hsDsNo = "单";
                }
                else if (hds.IndexOf(view.no7) >= 0)
                {
                    view.hsDsNo = "双";
                }
                else if (n7 == 49)
                {
                    view.hsDsNo = "和";
                }
                list.Add(view);
            }
            pageView.rows = list;
            pageView.total = total;
            // Serialized as an object with rows and total.
            return Content(JsonHelper.JsonSerializer<LHCPage>(pageView));
        }

        public ActionResult LhcRecord()
        {
            // Renders the LHCHistoryRecord view with no model and no session check.
            return View("LHCHistoryRecord");
        }

        /// <summary>
        /// AG娱乐城
        /// </summary>
        /// <returns></returns>
        public ActionResult AGIndex()
        {
            // When there is no token or SHOW_AG is off, the alert script is written to the
            // response before the GameIndex view renders.
            if (string.IsNullOrEmpty(CSession.GetToken(this)))
            {
                Response.Write("<script>alert('请重新登录.')</script>");
                return View("GameIndex");
            }
            if (!ClsAppSetting.SHOW_AG)
            {
                Response.Write("<script>alert('即将开启.')</script>");
                return View("GameIndex");
            }
            return View("AGIndex");
        }

        /// <summary>
        /// PT娱乐城
        /// </summary>
        /// <returns></returns>
        public ActionResult PTIndex()
        {
            // The SHOW_PT check runs before the login attempt, so a disabled switch shows the
            // alert even for an expired session. A missing token or failed login gets the login
            // view.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return View("login");
            }
            if (!ClsAppSetting.SHOW_PT)
            {
                Response.Write("<script>alert('即将开启.')</script>");
                return View("GameIndex");
            }
            serverUser_sub server = new serverUser_sub();
            bool islog;
            server.Login(token, out islog);
            if (!islog)
            {
                return View("login");
            }
            userClass user = server.GetUser();
            usermodel model = new usermodel();
            model.user_id = user.user_id;
            model.user_type = user.user_type;
            model.FreezePoint = user.mone_dongjie();
            model.GamePoint = CUtil.string2double(user.getUserInfo("user_money"));
            // Available balance is user_money minus the frozen amount: 500 with 120 frozen gives
            // 380.
            model.AvailablePoint = model.GamePoint - model.FreezePoint;
            model.bank_name = user.getUserInfo("bank_name");
            model.bank_user = CStaticUtitl.FormatBank_user(user.getUserInfo("bank_user"));
            model.bank_number = CStaticUtitl.FormatBank_Number(user.getUserInfo("bank_number"));
            // The user id, type and number are each encrypted with SafeClass.default_key before
            // they reach the view.
            model.encryt_user_id = SafeClass.Encrypt(user.user_id, ssc.system.SafeClass.default_key);
            model.encryt_user_type = SafeClass.Encrypt(user.user_type.ToString(), ssc.system.SafeClass.default_key);
            model.encryt_user_number = SafeClass.Encrypt(user.user_number, ssc.system.SafeClass.default_key);

            model.userPaymentType = CMobileUtil.GetbankInfoPayType(model.bank_name);
            model.userPaymentTypeName = model.bank_name;
            ViewData["user"] = model;

            // The menu always starts with the two fixed entries ptNew and ptHot, then one entry
            // per PT menu row. A null table leaves only those two.
            DataTable dt = new CDBPT_menu().loadAllPTMenu();
            List<PTMenuView> viewList = new List<PTMenuView>();
            PTMenuView newPT = new PTMenuView();
            newPT.menuCode = "ptNew";
            newPT.menuName = "最新游戏";
            viewList.Add(newPT);

            PTMenuView hotPT = new PTMenuView();
            hotPT.menuCode = "ptHot";
            hotPT.menuName = "最热游戏";
            viewList.Add(hotPT);
            if (dt != null)
            {
                foreach (DataRow row in dt.Rows)
                {
                    PTMenuView view = new PTMenuView();
                    view.menuCode = row["pt_menu_code"].ToString();
                    view.menuName = row["pt_menu_name"].ToString();
                    viewList.Add(view);
                }
            }
            ViewData["PTMenus"] = viewList;
            // The same list is given to the view both as ViewData["PTMenus"] and as the model.
            return View("PTIndex", viewList);
        }
    }
}
