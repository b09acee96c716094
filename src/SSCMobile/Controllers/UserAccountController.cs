/*
 * Serves the account pages of the mobile lottery site. Each action reads the session token,
 * resolves the logged-in user through one of several server-side user objects, and then renders a
 * view, writes a plain text or JSON reply, or redirects to login. The actions cover the balance
 * summary, bank card binding and display, deposits and withdrawals, bet and funding history, the
 * delivery address, the password pages, and agent features such as adding subordinate accounts and
 * promotion links. Several backends reply in XML with "result" and "message" elements, and the
 * controller passes the message text straight to the client. Apart from the static logger, nothing
 * is shared between requests, because every action builds its own database and server objects.
 */
using ClsDatabase;
using paul;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Data;
using SSCMobile.Models;
using paul.BBINAPI;
using paul.json;
using Utity.Common;
using paul.services;
using paul.SLApi;
using paul.user;
using paul.validator;
namespace SSCMobile.Controllers
{
    /// <summary>
    /// Most actions repeat the same guard: an empty token or a failed Login leads to a login page
    /// before any user data is read. Some actions redirect through Response and return null, and
    /// others return a RedirectResult.
    /// </summary>
    public class UserAccountController : CaiController
    {
        /// <summary>
        /// A single logger shared by all instances and named after this controller type. The
        /// actions that catch exceptions write to it and show the user a short message instead of
        /// the error.
        /// </summary>
        public static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        //
        // GET: /UserAccount/

        public ActionResult Index()
        {

            //判断是否已登陆
            if (!CMobileUtil.IsWap(Request))
            {
                if (Request.Url.ToString().IndexOf("www") < 0 && Request.Url.ToString().IndexOf("localhost") < 0)
                {
                    string domain = CMobileUtil.GetUrlDomainName(Request.Url.ToString());

                    return Redirect(string.IsNullOrEmpty(domain) ? "/" : "http://www." + domain);
                }
            }

            // An empty token means no session, so the user goes to the login page before any
            // database work is done.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Redirect("/login/index");
            }

            serverLottery sl = new serverLottery();
            bool isExist = false;
            // Login reports through isExist whether the token matched a user. GetUser is only
            // trusted after this check passes.
            sl.Login(token, out isExist);
            if (!isExist)
            {
                return Redirect("/login/index");
            }


            CDBHelper helper = new CDBHelper();
            // The unread message count and the latest news text reach the view through ViewData,
            // not through the model.
            ViewData["cnt"] = helper.GetMessageCnt(sl.GetUser().user_id);
            ViewData["news_content"] = helper.GetLastNews_content();

            

            var user = sl.GetUser();
            usermodel userModel = new usermodel();
            userModel.user_id = user.user_id;
            userModel.user_type = user.user_type;
            // Frozen money comes from mone_dongjie and total money from the user_money field. For
            // example, user_money "150.5" with 50 frozen gives an AvailablePoint of 100.5.
            userModel.FreezePoint = user.mone_dongjie();
            userModel.GamePoint = CUtil.string2double(user.getUserInfo("user_money"));
            userModel.AvailablePoint = userModel.GamePoint - userModel.FreezePoint;

            string user_number = user.user_number;
            string depositUrl = ssc.system.CSettting.getSetting("SYSTEM_DEPOSIT_URL", false);
            // The user number and the raw session token are appended as query parameters to the
            // configured deposit address. The setting is read with the second argument set to
            // false.
            depositUrl = depositUrl + "?id=" + user_number + "&token=" + token;
            ViewData["depositUrl"] = depositUrl;
            
            return View(userModel);
        }
        /// <summary>
        /// Answers an AJAX check by writing the text "True" or "False" into the response body. It
        /// returns null so that no view renders after it.
        /// </summary>
        public ActionResult IsBindCard()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                // The redirect is issued on Response directly, and returning null stops the action
                // without a view result.
                Response.Redirect("/login");
                return null;
            }
            serverLottery sl = new serverLottery();
            bool isExist = false;
            sl.Login(token, out isExist);
            if (!isExist)
            {
                Response.Redirect("/login");
                return null;
            }

            var user = sl.GetUser();
            // Both bank fields pass through the formatting helpers first. The card counts as bound
            // only when both formatted values are non-empty, so a stored name with no number still
            // writes "False".
            string bank_user = CStaticUtitl.FormatBank_user(user.getUserInfo("bank_user"));
            string bank_number = CStaticUtitl.FormatBank_Number(user.getUserInfo("bank_number"));

            if(!string.IsNullOrEmpty(bank_user) && !string.IsNullOrEmpty(bank_number))
            {
                Response.Write("True");
            }
            else
            {
                Response.Write("False");
            }

            return null;
        }
        /// <summary>
        /// Builds the same balance fields as Index plus the formatted bank fields. The model is
        /// handed over as ViewData["user"] and the view is rendered without a model.
        /// </summary>
        public ActionResult BindCard()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                Response.Redirect("/login");
                return null;
            }
            serverLottery sl = new serverLottery();
            bool isExist = false;
            sl.Login(token, out isExist);
            if (!isExist)
            {
                Response.Redirect("/login");
                return null;
            }
            var user = sl.GetUser();
            var model = new usermodel();
            model.user_id = user.user_id;
            model.FreezePoint = user.mone_dongjie();
            model.GamePoint = CUtil.string2double(user.getUserInfo("user_money"));
            model.AvailablePoint = model.GamePoint - model.FreezePoint;

            model.bank_name = user.getUserInfo("bank_name");
            model.bank_user = CStaticUtitl.FormatBank_user(user.getUserInfo("bank_user"));
            model.bank_number = CStaticUtitl.FormatBank_Number(user.getUserInfo("bank_number"));
            ViewData["user"] = model;
            return View();
        }
        /// <summary>
        /// The form fields are validated in a fixed order, and only the first failure is written
        /// back as text. The token's presence is checked first, but whether it maps to a user is
        /// only checked after all field checks pass.
        /// </summary>
        public ActionResult BindUserCard()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                Response.Redirect("/login");
                return null;
            }
            string bankType = Request["BankType"];
            string accName = Request["AccName"];
            string accNo = Request["AccNo"];
            string AccNo_Confirm = Request["AccNo_Confirm"];
            string fundPassword = Request["FundPassword"];
            string FundPassword_Confirm = Request["FundPassword_Confirm"];

            if (string.IsNullOrEmpty(bankType))
            { //新建银行账户标记
                Response.Write("请选择开户银行");
                return null;
            }
            if (string.IsNullOrEmpty(accName))
            {
                Response.Write("请填写账户名称");
                return null;
            }
            if (string.IsNullOrEmpty(accNo))
            {
                Response.Write("请填写银行卡号");
                return null;
            }

            // The account number must match its confirmation exactly, so case and whitespace
            // count.
            if (accNo != AccNo_Confirm)
            {
                Response.Write("账户名称不一致");
                return null;
            }
            if (string.IsNullOrEmpty(fundPassword))
            {
                Response.Write("请填写资金密码");
                return null;
            }

            if (fundPassword != FundPassword_Confirm)
            {
                Response.Write("资金密码不一致");
                return null;
            }

            dbserverUser user = new dbserverUser();
            bool isExist = false;
            // dbserverUser is logged in separately here, because its userBank call is what saves
            // the card.
            user.Login(token, out isExist);
            if (!isExist)
            {
                Response.Write("请重新登录");
                return null;
            }
            // Only the hash produced by the md5 helper is sent to userBank, never the typed fund
            // password.
            fundPassword = md5.getMd5(fundPassword);

            string xmlStr = "";
            string mannername = "";

            // The manager name and the next two arguments are passed as empty strings. Only the
            // bank type, account number, account name and hashed password carry user input.
            xmlStr = user.userBank(mannername, "", "", bankType, accNo, accName, fundPassword);



            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
            xdoc.LoadXml(xmlStr);
            // A result of "no" with a non-empty message writes that message. Any result other than
            // "no" counts as success. A "no" with an empty message falls through to the internal
            // error text, and a reply with no "result" element throws here.
            if (xdoc.GetElementsByTagName("result").Item(0).InnerText == "no")
            {
                if (xdoc.GetElementsByTagName("message").Item(0).InnerText != "")
                {
                    string alert = xdoc.GetElementsByTagName("message").Item(0).InnerText;
                    Response.Write(alert);
                    return null;

                }
            }
            else
            {
                Response.Write("恭喜，银行卡绑定成功！");
                return null;
            }
            // Reached only when the backend said "no" and gave no message.
            Response.Write("内部错误！");
            return null;
        }
        
        #region 


        /// <summary>
        /// BBin额度转换
        /// </summary>
        /// <returns></returns>
        public ActionResult Transfer()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                Response.Redirect("/login");
                return null;
            }
            // Transfer skips the session helpers and reads the user row straight from the user
            // table by token, using a parameterized query.
            string sqlstr = "select user_id,user_up,user_type,user_money,[bbin_user_id],[bbin_pwd],uppername,is_xuxian FROM [user] where token=@token";
            ssc.system.manageDB odb = new ssc.system.manageDB();
            odb.comm.Parameters.Clear();
            odb.comm.Parameters.AddWithValue("@token", token);
            DataTable dt = odb.getDataTable(sqlstr);

            // With no matching row, the method falls through to the default view without setting
            // user_id or user_money.
            if (dt.Rows.Count > 0)
            {
                // decimal.Parse throws if user_money is empty or not numeric, because this path
                // has no catch around it.
                decimal user_money = decimal.Parse(dt.Rows[0]["user_money"].ToString());
                string user_id = dt.Rows[0]["user_id"].ToString();
                string bbin_user_id = dt.Rows[0]["bbin_user_id"].ToString();
                string bbin_pwd = dt.Rows[0]["bbin_pwd"].ToString();
                string uppername = dt.Rows[0]["uppername"].ToString();
                string is_xuxian = dt.Rows[0]["is_xuxian"].ToString();
                string user_up = dt.Rows[0]["user_up"].ToString();
                string user_type = dt.Rows[0]["user_type"].ToString();

                ViewData["user_id"] = user_id;
                ViewData["user_money"] = user_money;

                // A new external account id is built only when the user row has none yet. When one
                // exists, the page renders straight away.
                if (string.IsNullOrEmpty(bbin_user_id))
                {
                    CBBINFunction bbinFunction = new CBBINFunction();
                    string usernamePinyin = PinYinConverter.Get(user_id).ToLower();
                    CDBSystem_config sysconfig = new CDBSystem_config();
                    // The id joins the configured BBIN_TAG value, the key returned by GetAKey(4),
                    // and the lower-cased pinyin of the user id. The result is cut to 20
                    // characters, so a joined value of 24 characters keeps its first 20.
                    bbin_user_id = sysconfig.GetInfo("BBIN_TAG") + CBBINAPIUtil.GetAKey(4) + usernamePinyin;
                    if (bbin_user_id.Length > 20)
                    {
                        bbin_user_id = bbin_user_id.Substring(0, 20);
                    }
                    // The temporary password is the first 12 characters of the md5 helper's hash
                    // of a fresh Guid, so it differs on every call.
                    string stmpPWD = paul.validator.md5.getMd5(Guid.NewGuid().ToString()).Substring(0, 12);
                    // The upline check runs only when is_xuxian is non-empty and not "是". A user
                    // whose direct upline (user_up) has no bbin_uppername gets the loginfailed
                    // view. A user with no upline skips the check.
                    if (!string.IsNullOrEmpty(is_xuxian) && is_xuxian != "是")
                    {
                        string RootProxy = sysconfig.GetInfo("uppername");
                        string bbin_proxy = new paul.user.userClass(user_id).getUserInfo("user_up");
                        if (!string.IsNullOrEmpty(bbin_proxy))
                        {
                            string bbinUpperName = new paul.user.userClass(bbin_proxy).getUserInfo("bbin_uppername");
                            if (string.IsNullOrEmpty(bbinUpperName))
                            {
                                ViewData["message"] = "NG代理号设置错误！请稍后重试或联系客服专员!";
                                return View("loginfailed");
                            }
                        }
                    }


                    // The proxy user is created only when the SHOW_AG setting equals "true",
                    // compared without regard to case. Any exception from reading the settings or
                    // from the SOAP call is logged and shown as the Error view.
                    try
                    {

                        string show_ag = ssc.system.CSettting.getSetting("SHOW_AG");
                        if (!string.IsNullOrEmpty(show_ag) && "true".Equals(show_ag.ToLower()))
                        {
                            string AGCode = ssc.system.CSettting.getSetting("AG_CODE");

                            paul.ag.agSoapClient ag = new paul.ag.agSoapClient();

                            // The SOAP call receives the request key, the configured AG_CODE, the
                            // user's id, type and upline, and the generated id. The last argument
                            // is an empty string.
                            ag.initProxyUser(paul.AGApi.AGClient.AG_REQUEST_KEY, AGCode, user_id, user_type, user_up, bbin_user_id, "");
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                        ViewData["message"] = "创建BBin账号失败，请稍后重试！";
                        return View("Error");
                    }

                }
            }
            // Both the existing-id path and the successful creation path end on the default view,
            // which reads user_id and user_money from ViewData.
            return View();
        }

        #endregion
        /// <summary>
        /// 银行卡提现
        /// </summary>
        /// <returns></returns>
        public ActionResult Withdrawal()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                Response.Redirect("/login");
                return null;
            }
            serverLottery sl = new serverLottery();
            bool isExist = false;
            sl.Login(token, out isExist);
            if (!isExist)
            {
                Response.Redirect("/login");
                return null;
            }

            var user = sl.GetUser();

            var model = new usermodel();
            model.user_id = user.user_id;
            // Same balance arithmetic as Index: AvailablePoint is user_money minus the frozen
            // amount.
            model.FreezePoint = user.mone_dongjie();
            model.GamePoint = CUtil.string2double(user.getUserInfo("user_money"));
            model.AvailablePoint = model.GamePoint - model.FreezePoint;

            model.bank_name = user.getUserInfo("bank_name");
            model.bank_user = CStaticUtitl.FormatBank_user(user.getUserInfo("bank_user"));
            model.bank_number = CStaticUtitl.FormatBank_Number(user.getUserInfo("bank_number"));

            // The money_chongzhi setting is split on '|', and the parts at index 1, 2 and 3 are
            // read as the minimum amount, the maximum amount and the daily withdrawal count. For
            // "x|100|50000|3" that gives 100, 50000 and 3. A setting with fewer than four parts
            // throws.
            string moneyParam = ssc.system.CSettting.getSetting("money_chongzhi");

            model.withdraw_MinWithdrawAmount = System.Convert.ToDouble(moneyParam.Split(new char[] { '|' })[1]);
            model.withdraw_MaxWithdrawAmount = System.Convert.ToDouble(moneyParam.Split(new char[] { '|' })[2]);
            int withdrawCount = System.Convert.ToInt32(moneyParam.Split(new char[] { '|' })[3]);
            // tixian is also split on '|', and its second part is read as today's count of
            // withdrawals. With "x|2" and a daily limit of 3, one withdrawal remains. With no '|',
            // today's count is 0. A negative count is clamped to 0, and a non-numeric second part
            // makes int.Parse throw.
            string tixian = user.getUserInfo("tixian");
            int todayCount = 0;
            if (tixian.Split(new char[] { '|' }).Count() > 1)
            {
                todayCount = int.Parse(tixian.Split(new char[] { '|' })[1]);
                if (todayCount < 0)
                {
                    todayCount = 0;
                }
            }

            model.withdraw_RemainWithdrawCount = withdrawCount - todayCount;


            // This check runs after all the balance and limit work. A user without a bound card is
            // sent to the relative "bindCard" page instead of the withdrawal form.
            if (string.IsNullOrEmpty(model.bank_user) || string.IsNullOrEmpty(model.bank_number))
            {
                Response.Redirect("bindCard");
                return null;
            }
            return View(model);
        }

        /// <summary>
        /// 投注记录
        /// </summary>
        /// <returns></returns>
        public ActionResult BettingRecord(string type)
        {

            //判断是否登录
            string token = CSession.GetToken(this);

            if (string.IsNullOrEmpty(token))
            {
                Response.Redirect("/login");
                return null;
            }


            serverLottery sl = new serverLottery();
            bool isExist = false;
            sl.Login(token, out isExist);

            if (!isExist)
            {
                Response.Redirect("/login");
                return null;
            }
            string TypeName = "全部订单";
            
            // The type argument only decides whether the label changes. The label itself is chosen
            // from Request["type"]: "wait" gives the pending orders label, "win" the winning
            // orders label, and any other value keeps the all orders label. The records themselves
            // load later through BettingRecordList.
            if(!string.IsNullOrEmpty(type))
            {
                if (Request["type"].ToString() == "wait")
                {
                    TypeName = "待开奖订单";
                }
                else if (Request["type"].ToString() == "win")
                {
                    TypeName = "中奖订单";
                }
            }
            var user = sl.GetUser();
            // The balance here comes from GetAvailablePoint and not from the manual subtraction
            // used in Index.
            ViewData["UserBalance"] = user.GetAvailablePoint();
            ViewData["FrozenMoney"] = user.mone_dongjie();
            // GetLotteryTypes returns only the open, non-HK6 lottery types, sorted by SortId, for
            // the filter list in the view.
            ViewData["LotteryTypes"] = GetLotteryTypes();
            ViewData["LotteryId"] = 0;
            ViewData["TypeName"] = TypeName;

            string user_number = user.user_number;
            string depositUrl = ssc.system.CSettting.getSetting("SYSTEM_DEPOSIT_URL", false);
            depositUrl = depositUrl + "?id=" + user_number + "&token=" + token;
            ViewData["depositUrl"] = depositUrl;
            return View();
        }


        /// <summary>
        /// Serves one page of the user's bet orders as JSON. By default page is 1, rows is 15 and
        /// type is "all".
        /// </summary>
        public ActionResult BettingRecordList(int page = 1, int rows = 15, string type = "all")
        {

            //判断是否登录
            string token = CSession.GetToken(this);

            if (string.IsNullOrEmpty(token))
            {
                Response.Redirect("/login");
                return null;
            }


            serverLottery sl = new serverLottery();
            bool isExist = false;
            sl.Login(token, out isExist);

            if (!isExist)
            {
                Response.Redirect("/login");
                return null;
            }
            var user = sl.GetUser();
            // The default filter uses only user_id. The values "wait", "win" and "all" add the
            // lottery_pan filter. Any other non-empty type keeps the bare user_id filter, even
            // though @lottery_pan is still added as a parameter.
            string whereStr = "user_id=@user_id";
            if (!string.IsNullOrEmpty(type))
            {
                if (type == "wait")
                {
                    // status '否' marks orders not yet settled. The win filter requires status '是'
                    // and a reward above zero.
                    whereStr = "user_id=@user_id and status='否' and lottery_pan=@lottery_pan";
                }
                else if (type == "win")
                {
                    whereStr = "user_id=@user_id and status='是' and reward>0 and lottery_pan=@lottery_pan";
                }
                else if (type == "all")
                {
                    whereStr = "user_id=@user_id and lottery_pan=@lottery_pan";
                }
            }
            // The page size is capped at 15, so 40 becomes 15. Zero or negative values pass
            // through unchanged to the paging query.
            rows = rows > 15 ? 15 : rows;
            ssc.system.manageDB db = new ssc.system.manageDB();
            // Bet tables live in a database chosen by the user's server zone, so this connection
            // string overrides the default set by manageDB.
            db.connString = CUser_lottery_pan.GetConnectionString(user.server_zone);
            db.comm.Parameters.Clear();
            db.comm.Parameters.AddWithValue("@lottery_pan", user.lottery_pan);

            db.comm.Parameters.AddWithValue("@user_id", user.user_id);
            string fields = "order_id,[lottery_type],[expect_number],[bet_money],[reward],[account],[bet_record],[bet_content],[open_number],[status]";
            // Returns the requested page of the bet table, newest first by id, with only the
            // listed columns.
            DataTable dt = db.GetListByPageByWhere4(CTableName.GetlotteryBetTableName(), fields, rows, page, whereStr, "id", "desc");
            List<bettingRecord>  records=new List<bettingRecord>();
            ssc.system.settingClass sc = new ssc.system.settingClass();
            foreach (DataRow dr in dt.Rows)
            {

              
                bettingRecord record=new bettingRecord();
                record.order_id=dr["order_id"].ToString();
                // lottery_type is a 1-based index into lotteryNamerray, so type 3 reads element 2.
                // A value of 0 or one past the end of the array throws.
                record.lottery_type=sc.lotteryNamerray[Convert.ToInt32(dr["lottery_type"].ToString())-1];
                record.expect_number=dr["expect_number"].ToString();
                record.bet_money = CUtil.string2decimal(dr["bet_money"].ToString());
                // The reward is formatted with two decimals, so 12.5 becomes "12.50".
                record.reward = string.Format("{0:F}", CUtil.string2decimal(dr["reward"].ToString()));

                string status = dr["status"].ToString();
                decimal account = CUtil.string2decimal(dr["account"].ToString());
                // Settled orders with no open_number are shown as cancelled with status -1.
                // Settled orders with a positive account are wins with status 1. Settled orders
                // with an account of zero or less are losses with status -1. Anything not settled
                // is status 0.
                if ("是".Equals(status))
                {
                    if (string.IsNullOrEmpty(dr["open_number"].ToString()))
                    {
                        record.status = -1;
                        record.account = "已撤单";
                    }
                    else
                    {
                        if (account > 0)
                        {
                            record.status = 1;
                            record.account = string.Format("赢:{0:F}元", account);
                        }
                        else
                        {
                            record.status = -1;
                            record.account = string.Format("亏:{0:F}元", account);
                        }
                    }
                }
                else {
                    record.status = 0;
                    record.account = "未结算";
                }

                record.bet_name = dr["bet_content"].ToString();
                records.Add(record)
                    ;
              
            }
            // AllowGet is needed because this list is fetched with GET. Without it, MVC refuses to
            // return JSON to a GET request.
            return Json(records, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// 投注记录详情
        /// </summary>
        /// <param name="id">订单id</param>
        /// <returns></returns>
        public ActionResult BettingRecordDetail(string id)
        {
            // A missing order id goes back to the list page before any login work.
            if (string.IsNullOrEmpty(id))
            {
                return Redirect("/userAccount/bettingRecord");
            }

            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Redirect("/login");
            }

            serverLottery sl = new serverLottery();
            bool isExist = false;
            sl.Login(token, out isExist);

            if (!isExist)
            {
                return Redirect("/login");
            }
            var user = sl.GetUser();
            // CDBLotteryBet is bound to the logged-in user and looks the order up by its id.
            DataView data = new CDBLotteryBet(user).GetBettingRecordDetail(id);
            var model = new bettingDetail();
            ssc.system.settingClass sc= new ssc.system.settingClass();
            if (data.Table.Rows.Count > 0)
            {
                var row = data.Table.Rows[0];

                decimal reward = CUtil.string2decimal(row["reward"].ToString());
                decimal bet_money = CUtil.string2decimal(row["bet_money"].ToString());
                decimal account = CUtil.string2decimal(row["account"].ToString());
                // The first comma part of bet_record_bz is compared with bet_content. If they are
                // equal, the content is used. If the part contains "撤单", the text between its
                // first and second ')' is used, so "撤单(x)B" yields "B"; in that case it needs at
                // least one ')'. Otherwise content and part are joined with '-'.
                string bet_name = row["bet_record_bz"].ToString().Split(',')[0];
                string bet_name1 = row["bet_content"].ToString();
                string bet_content = "";
                if (bet_name == bet_name1)
                {
                    bet_content = bet_name1;
                }
                else if (bet_name.IndexOf("撤单") >= 0)
                {
                    bet_content = bet_name.Split(')')[1];
                }
                else
                {
                    bet_content = bet_name1 + "-" + bet_name;
                }

                model.order_id = row["order_id"].ToString();
                model.lottery_id = row["lottery_type"].ToString();
                // The same 1-based lottery_type lookup as in the list: a value outside the array
                // bounds throws.
                model.lottery_type = sc.lotteryNamerray[Convert.ToInt32(row["lottery_type"].ToString())-1];
                model.expect_number = row["expect_number"].ToString();
                model.user_id = row["user_id"].ToString();
                model.bet_record = row["bet_record"].ToString();
                model.expect_number = row["expect_number"].ToString();
                // The "N" format adds group separators and two decimals, so 1234.5 shows as
                // "1,234.50" under a culture that uses commas.
                model.bet_money = string.Format("{0:N}", bet_money);

                model.reward = string.Format("{0:N}", reward);

                // An empty account column stays an empty string, so an unsettled order does not
                // show "0.00".
                model.account = string.IsNullOrEmpty(row["account"].ToString()) ? "" : string.Format("{0:N}", account);
                model.return_point = row["return_point"].ToString();
                model.open_number = row["open_number"].ToString();
                model.status = row["status"].ToString();
                model.date_time = row["date_time"].ToString();
                model.bet_name = bet_content;

                // bet_record is '|' separated. Field 2 holds "odds-returnpoint" and field 5
                // replaces the shown bet record. For "a|b|1.95-0.05|c|d|e", the odds become 1.95,
                // the return point 0.05 and the bet record "e". This needs at least six fields and
                // a '-' in field 2.
                char[] splitChar = "|".ToCharArray();
                char[] splitChar2 = "-".ToCharArray();
                string[] betRecords = model.bet_record.Split(splitChar);
                string[] peilvList = betRecords[2].Split(splitChar2);
                model.bet_record = betRecords[5];
                model.bet_peilv = peilvList[0];
                // This replaces the return_point column value assigned a few lines above with the
                // one taken from the bet record.
                model.return_point = peilvList[1];

            }
            // When no row is found, an empty bettingDetail is rendered.
            return View(model);
        }

        /// <summary>
        /// 提交订单
        /// </summary>
        /// <returns></returns>
        public ActionResult SubmitCharge()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                Response.Redirect("/login");
                return null;
            }

            // The bank is looked up from the bank_no request value. The page renders even when no
            // bank matches, just without ViewData["model"]. Only the token's presence is checked
            // here, not whether it maps to a user.
            string bank_no = Request["bank_no"];
            CDBBank bank = new CDBBank();
            System.Data.DataTable dt = bank.getbank_no(bank_no);
            if (dt.Rows.Count > 0)
            {
                System.Data.DataRow dr = dt.Rows[0];
                BankInfo model = new BankInfo()
                {
                    bank_no = dr["bank_no"].ToString(),
                    bank_name = dr["bank_name"].ToString(),
                    bank_number = dr["bank_number"].ToString(),
                    bank_user = dr["bank_user"].ToString(),
                    pay_url = dr["pay_url"].ToString()
                };

                ViewData["model"] = model;

            }
            return View();
        }

        /// <summary>
        /// 充值账户
        /// </summary>
        /// <returns></returns>
        public ActionResult Charge()
        {

            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                Response.Redirect("/login");
                return null;
            }


             string amount = Request["amount"];

            dbserverUser sl = new dbserverUser();
            bool isExist = false;
            sl.Login(token, out isExist);

            if (!isExist)
            {
                // This reply is a quoted string, so it can be read as a JSON string literal.
                Response.Write("\"请重新登录！\"");
                return null;
            }
            var user = sl.GetUser();
            // A second existence check on the user object itself, after Login has already
            // succeeded.
            if (!user.isExist)
            {
                Response.Redirect("/login");
                return null;
            }

            try
            {
                // Banks are listed by the user's bank tier. When that tier has no banks, the
                // shared tier "A" is used instead.
                string level = user.getBank_ceng();

                CDBBank bank = new CDBBank();
                System.Data.DataTable dt = new System.Data.DataTable();
                dt = bank.getAllBank(level);
                if (dt.Rows.Count <= 0)
                {//如果没有对应的银行，改为读取共用银行
                    dt = bank.getAllBank("A");
                }


                List<BankInfo> banks = new List<BankInfo>();
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    BankInfo model = new BankInfo()
                    {
                        bank_no = dr["bank_no"].ToString(),
                        bank_name = dr["bank_name"].ToString(),
                        bank_number = dr["bank_number"].ToString(),
                        bank_user = dr["bank_user"].ToString(),
                        pay_url = dr["pay_url"].ToString()
                    };
                    banks.Add(model);
                }
                // GetUser is called again here for the user number that the deposit view displays.
                ViewData["user_number"] = sl.GetUser().user_number;
                ViewData["list"] = banks;
            }
            catch (Exception ex)
            {
                // Any failure while loading banks is logged only. The view still renders, without
                // a bank list or user number.
                log.Error(ex);
            }
            return View();
        }


        /// <summary>
        /// 账户明细
        /// </summary>
        /// <returns></returns>
        public ActionResult FundingDetails()
        {
            string token = CSession.GetToken(this);

            if (string.IsNullOrEmpty(token))
            {
                return Redirect("/login");
            }

            serverLottery sl = new serverLottery();
            bool isExist = false;
            sl.Login(token, out isExist);

            if (!isExist)
            {
                return Redirect("/login");
            }
            var user = sl.GetUser();
            ViewData["UserBalance"] = user.GetAvailablePoint();
            ViewData["FrozenMoney"] = user.mone_dongjie();
            ViewData["LotteryTypes"] = GetLotteryTypes();
            ViewData["LotteryId"] = 0;
            string user_number = user.user_number;
            string depositUrl = ssc.system.CSettting.getSetting("SYSTEM_DEPOSIT_URL", false);
            depositUrl = depositUrl + "?id=" + user_number + "&token=" + token;
            ViewData["depositUrl"] = depositUrl;
            return View();
        }

        /// <summary>
        /// Serves one page of the user's money movements as JSON. By default page is 1 and rows is
        /// 20.
        /// </summary>
        public ActionResult FundingList(int page = 1, int rows = 20)
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                Response.Redirect("/login");
                return null;
            }

            serverLottery sl = new serverLottery();
            bool isExist = false;
            sl.Login(token, out isExist);

            if (!isExist)
            {
                Response.Redirect("/login");
                return null;
            }
            // Any size above 50 resets to 20 instead of being capped at 50, so 60 becomes 20 while
            // 50 and 30 stay as they are.
            rows = rows > 50 ? 20 : rows;
            var user = sl.GetUser();
            string whereStr = "user_id=@user_id";
            ssc.system.manageDB db = new ssc.system.manageDB();
            // Money orders live in the separate money database, not in the zone-based bet
            // database.
            db.connString = CConnString.connString_money;
            db.comm.Parameters.Clear();
            db.comm.Parameters.AddWithValue("@user_id", user.user_id);
            
            string fields = "[order_money],user_money,[money_from],date_time";
            // Rows come from the money order table, newest first by id. Both amounts are formatted
            // with "N" before they go into the JSON.
            DataTable dt = db.GetListByPageByWhere4(CTableName.money_order(), fields, rows, page, whereStr, "id", "desc");
            List<money_order> orders = new List<money_order>();
            foreach (DataRow dr in dt.Rows)
            {
                money_order order = new money_order();
                decimal order_money = CUtil.string2decimal(dr["order_money"].ToString());
                decimal user_money = CUtil.string2decimal(dr["user_money"].ToString());
                order.money_from = dr["money_from"].ToString();
                order.order_money = string.Format("{0:N}", order_money);
                order.user_money = string.Format("{0:N}", user_money);
                order.date_time = dr["date_time"].ToString();
                orders.Add(order);
            }
            return Json(orders, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// 用户统计
        /// </summary>
        /// <returns></returns>
        public ActionResult UserStats()
        {
            string token = CSession.GetToken(this);


            if (string.IsNullOrEmpty(token))
            {
                return Redirect("/login");
            }

            serverLottery sl = new serverLottery();
            bool isExist = false;
            sl.Login(token, out isExist);

            if (!isExist)
            {
                return Redirect("/login");
            }
            var user = sl.GetUser();
            ViewData["UserBalance"] = user.GetAvailablePoint();
            ViewData["FrozenMoney"] = user.mone_dongjie();
            ViewData["LotteryTypes"] = GetLotteryTypes();
            ViewData["LotteryId"] = 0;
            string user_number = user.user_number;
            string depositUrl = ssc.system.CSettting.getSetting("SYSTEM_DEPOSIT_URL", false);
            depositUrl = depositUrl + "?id=" + user_number + "&token=" + token;
            ViewData["depositUrl"] = depositUrl;
            return View();
        }

        /// <summary>
        /// 查看银行账号
        /// </summary>
        /// <returns></returns>
        public ActionResult ShowCardDetail()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                Response.Redirect("/login");
                return null;
            }
            serverLottery sl = new serverLottery();
            bool isExist = false;
            sl.Login(token, out isExist);
            if (!isExist)
            {
                Response.Redirect("/login");
                return null;
            }
            var user = sl.GetUser();
            var model = new usermodel();
            model.user_id = user.user_id;
            model.FreezePoint = user.mone_dongjie();
            model.GamePoint = CUtil.string2double(user.getUserInfo("user_money"));
            model.AvailablePoint = model.GamePoint - model.FreezePoint;

            model.bank_name = user.getUserInfo("bank_name");
            model.bank_user = CStaticUtitl.FormatBank_user(user.getUserInfo("bank_user"));
            model.bank_number = CStaticUtitl.FormatBank_Number(user.getUserInfo("bank_number"));

            // A user without a bound card is sent to the relative "BindCard" page instead of the
            // detail view.
            if (string.IsNullOrEmpty(model.bank_user) || string.IsNullOrEmpty(model.bank_number))
            {
                Response.Redirect("BindCard");
                return null;
            }
            return View(model);
        }

        /// <summary>
        /// 修改收货地址
        /// </summary>
        /// <returns></returns>
        public ActionResult ChangeUserAddress()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                Response.Redirect("/login");
                return null;
            }

            // serverUser resolves the token in its constructor, and isExist tells whether it
            // matched a user.
            serverUser server = new serverUser(token);
            if (!server.isExist)
            {
                Response.Redirect("/login");
                return null;
            }
            string user_id = server.GetUser().user_id;
            CDBRegister_record registerRecord = new CDBRegister_record();
            // A non-empty realUserName marks a save request. Without it, the action only displays
            // the stored address.
            if (!string.IsNullOrEmpty(Request["realUserName"]))
            {

                string realUserName = Request["realUserName"];
                string userTel = Request["userTel"];
                string address = Request["address"];

                // Values containing '*' after their first character are rejected, so the user has
                // to retype them. IndexOf(...) > 0 does not catch a '*' in the very first
                // position.
                if (userTel.IndexOf("*") > 0)
                {
                    return Content("请重新填写联系电话");
                }

                if (address.IndexOf("*") > 0)
                {
                    return Content("请重新填写收货地址");
                }
                // A new register record is inserted when the user has none, and otherwise the
                // existing one is updated. Both calls pass empty strings for the three fields that
                // this form does not collect.
                if (registerRecord.loadRegisterRecord4UserId(user_id) == null)
                {
                    registerRecord.addRegisterRecord(realUserName, userTel, address, "", "", user_id, "");
                }
                else
                {

                    registerRecord.updateRegisterRecord(realUserName, userTel, address, "", "", user_id, "");
                }
                return Content("登记成功");
            }
            else
            {
                System.Data.DataRow dr = registerRecord.loadRegisterRecord4UserId(user_id);
                if (dr != null)
                {
                    ViewData["realUserName"] = dr["name"];
                    // The stored phone and address are shown through the format helpers, not as
                    // raw values.
                    ViewData["userTel"] = CStaticUtitl.FormatTel(dr["phone"].ToString());
                    ViewData["address"] = CStaticUtitl.FormatAddress(dr["address"].ToString());
                }
            }

            return View();
        }


        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="id">若为空，则修改登陆密码，否则修改资金密码</param>
        /// <returns></returns>
        public ActionResult ChangePassword(string id)
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                Response.Redirect("/login");
                return null;
            }
            // Any non-empty id renders the fund password view instead of the login password view.
            if(!string.IsNullOrEmpty(id))
            {
                return View("ChangeFundPassword");
            }
            return View();
        }

        /// <summary>
        /// 获取方案列表
        /// </summary>
        /// <returns></returns>
        public ActionResult GetBettingRecord()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                Response.Redirect("/login");
                return null;
            }

            serverLottery sl = new serverLottery();
            bool isExist = false;
            sl.Login(token, out isExist);

            if (!isExist)
            {
                Response.Redirect("/login");
                return null;
            }

            userClass user = sl.GetUser();



            // These filter strings carry their own "where" keyword and the table alias "a".
            // Unknown or missing types keep the user-only filter, and the @user_id value is bound
            // inside CDBLotteryBet.
            string whereStr = "where user_id like @user_id";
            if (Request["type"] != null)
            {
                if (Request["type"].ToString() == "wait")
                {
                    whereStr = "where user_id like @user_id and status='否' and a.lottery_pan=@lottery_pan";
                }
                else if (Request["type"].ToString() == "win")
                {
                    whereStr = "where user_id like @user_id and status='是' and reward>0 and a.lottery_pan=@lottery_pan";
                }
                else if (Request["type"].ToString() == "all")
                {
                    whereStr = "where user_id like @user_id and a.lottery_pan=@lottery_pan";
                }
            }
            DataView data = new CDBLotteryBet(user).GetBettingRecord4Where(whereStr);

            var model = new records_detail();
            ssc.system.settingClass sc = new ssc.system.settingClass();
            foreach (DataRow dr in data.Table.Rows)
            {
                var record = new record_detail();
                record.Id = dr["order_id"].ToString();
                record.EncodeId.Add(dr["order_id"].ToString());
                record.LotteryId = dr["lottery_type"].ToString();
                record.LotteryName.Add(sc.lotteryNamerray[Convert.ToInt32(dr["lottery_type"].ToString())-1]);
                record.IssueNumber = dr["expect_number"].ToString();
                record.BetRuleName.Add(dr["bet_content"].ToString());

                decimal reward = CUtil.string2decimal(dr["reward"].ToString());
                decimal account = CUtil.string2decimal(dr["account"].ToString());
                // The '|' string is turned into a char array so that Split can take it. Orders
                // with six or fewer fields keep only their id, lottery, issue and rule name.
                string[] betRecords = dr["bet_record"].ToString().Split(("|").ToArray());
                if (betRecords.Length > 5)
                {
                    decimal totalBetMoney = CUtil.string2decimal(betRecords[4]);
                    record.BetRuleId = betRecords[1];
                    record.BonusAmount = CUtil.string2decimal(dr["reward"].ToString());
                    record.BetUnitPrice = CUtil.string2decimal(betRecords[3]);
                    string[] peilvList = betRecords[2].Split("-".ToCharArray());
                    // The unit payment is the first comma part of the odds, halved, so "1.95,…"
                    // gives 0.975.
                    record.UnitPaymentPrice = CUtil.string2decimal(peilvList[0].Split(',')[0]) / 2;
                    record.ReturnPoint = CUtil.string2decimal(peilvList[1]);
                    // The winning count is reward divided by unit payment times unit price, then
                    // rounded. A reward of 19.5 with a unit payment of 0.975 and a unit price of 2
                    // gives 10. Zero odds or a zero unit price make the decimal division throw.
                    record.BonusTotalNumber = Convert.ToInt32(Math.Round((record.BonusAmount / (record.UnitPaymentPrice * record.BetUnitPrice))));
                    // The total bet count is field 4 divided by the unit price, so a total of 20
                    // at a unit price of 2 gives 10.
                    record.TotalBet = Convert.ToDecimal(CUtil.string2decimal(betRecords[4]) / record.BetUnitPrice);
                    // A positive account is labelled a win, zero is labelled unsettled, and a
                    // negative value is labelled a loss. The raw signed value appears inside the
                    // brackets.
                    if (account > 0)
                    {
                        record.BonusMoneyInfo.Add("赢(" + account + ")");
                    }
                    else if (account == 0)
                    {
                        record.BonusMoneyInfo.Add("未结算");
                    }
                    else
                    {
                        record.BonusMoneyInfo.Add("亏(" + account + ")");
                    }
                }
                // The same constant is assigned on every pass, so after the loop the model holds
                // it only if at least one row exists.
                model.newLastSeen = 214593;
                model.records.Add(record);
            }
            // The JSON is written by hand and null is returned, so no MVC result or view runs
            // after it.
            string json = JsonHelper.JsonSerializer(model);

            Response.Write(json);

            return null;
        }

        /// <summary>
        /// 提现
        /// </summary>
        /// <returns></returns>
        public ActionResult WithdrawalSubmit()
        {
            // Every outcome of this action is plain text returned through Content, so the client
            // reads the message directly.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Content("请重新登录！");
            }
            
            string Money = Request["Money"];
            string FundPassword = Request["FundPassword"];

            if (string.IsNullOrEmpty(Money))
            {
                return Content("请填写金额！");
            }
            if (string.IsNullOrEmpty(FundPassword))
            {
                return Content("请填写资金密码！");
            }
            

            try {

                serverMoney server = new serverMoney();
                bool isExist = false;
                server.Login(token, out isExist);
                if (!isExist)
                {
                    return Content("请重新登录！");
                }

                FundPassword = md5.getMd5(FundPassword);
                // moneyGet receives a timestamp five seconds before now, formatted with the
                // server's current culture, the amount as typed, and the hashed fund password.
                string xmlStr = server.moneyGet(System.DateTime.Now.AddSeconds(-5).ToString(), Money.ToString(), FundPassword);
                System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
                xdoc.LoadXml(xmlStr);
                // A "no" result returns the backend's message. Any other result is reported as a
                // successful request awaiting approval.
                if (xdoc.GetElementsByTagName("result").Item(0).InnerText == "no")
                {
                    xmlStr = xdoc.GetElementsByTagName("message").Item(0).InnerText;
                    return Content(xmlStr);
                }
                return Content("申请提现成功，请等待管理员审批！");
            }
            catch (Exception ex)
            {
                log.Error(ex);
                return Content("系统错误，请稍后重试！");
            }
        }

        /// <summary>
        /// 团队代理
        /// </summary>
        /// <returns></returns>
        public ActionResult TeamProxy()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Redirect("/login");
            }

            serverUser server = new serverUser(token);
            if (!server.isExist)
            {
                return Redirect("/login");
            }

            userClass user = server.GetUser();
            // A normal member who reaches this page is logged under a suspicious-behaviour entry
            // with the URL and client IP. They get an inline HTML message with a back link instead
            // of the view.
            if (user.user_type == userClass.UserType.NormalMember)
            {
                CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面" + Request.Url, CIP.GetRealIp(Request));
                return Content("<h3 style='font-size:2rem'>抱歉，您不是代理身份，无法访问此页面！</h3><a style='font-size:2rem' href='javascript:history.go(-1);'>返回上一页</a>");
            }
            ViewData["UserId"] = user.user_id;
            return View();
        }

        public ActionResult UserProxyAdd()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return this.RedirectToAction("index", "login");
            }

            serverUser server = new serverUser(token);
            if (!server.isExist)
            {
                return this.RedirectToAction("index", "login");
            }
            // Only non-member user types can add subordinates. Members get an inline HTML message.
            if (server.GetUser().user_type == userClass.UserType.NormalMember)
            {
                return Content("<h3 style='font-size:2rem'>您是会员，没有权限添加下级用户。</h3><a style='font-size:2rem' href='javascript:history.go(-1);'>返回上一页</a>");
            }
            var userInfo = server.GetUserInfoWithoutSetting();
            var returnPoint = userInfo.ReturnPoint;

            System.Text.StringBuilder sbOption = new System.Text.StringBuilder();
            // The options run from the agent's own return point down to 0.045 in steps of 0.001. A
            // second pass steps down by 0.005 from the same start and adds only the values below
            // 0.045, down to 0.035. For 0.05, this gives 0.050 to 0.045 and then 0.040 and 0.035.
            // A return point below 0.035 yields no options.
            for (decimal i = userInfo.ReturnPoint; i >= 0.045M; i -= 0.001M)
            {
                sbOption.AppendFormat("<option value='{0}'>{0}</option>", i);
            }

            for (decimal i = userInfo.ReturnPoint; i >= 0.035M; i -= 0.005M)
            {
                if (i < 0.045M)
                {

                    sbOption.AppendFormat("<option value='{0}'>{0}</option>", i);
                }

            }

            ViewData["Option"] = sbOption.ToString();
            return View();
        }

        /// <summary>
        /// Every reply is a q pair of code and text. The code is -1 for local validation errors, 0
        /// when the backend refuses, and 1 on success.
        /// </summary>
        [HttpPost]
        public ActionResult UserProxyRegister(int userType = -1, string username = "", string password = "", decimal returnPoint = 0.0M)
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Json(new q<int, string>(-1, "您未登录或登录信息已过期，请重新登录！"));
            }
            if (userType == -1)
            {
                return Json(new q<int, string>(-1, "请选择要注册的用户类型！"));
            }

            if (string.IsNullOrWhiteSpace(username))
            {
                return Json(new q<int, string>(-1, "用户名不能为空！"));
            }

            // \d\w accepts letters, digits and the underscore, and in .NET any Unicode word
            // character, with a length of 4 to 20.
            System.Text.RegularExpressions.Regex usernameValidator = new System.Text.RegularExpressions.Regex(@"^[\d\w]{4,20}$");
            if (!usernameValidator.IsMatch(username))
            {
                return Json(new q<int, string>(-1, "用户名只能是4-20位的字母和数字！"));
            }
            // The reserved-name check is exact and case-sensitive on the name as typed.
            // Lower-casing happens only later, at addUser.
            List<string> forbiddenNames = new List<string>() { "admin", "user", "administrtor" };
            if (forbiddenNames.Contains(username))
            {
                return Json(new q<int, string>(-1, "用户名包含特殊字符，请选择其他名称！"));
            }
            if (string.IsNullOrWhiteSpace(password))
            {
                return Json(new q<int, string>(-1, "密码不能为空！"));
            }


            // Passwords are limited to 6 to 20 ASCII letters and digits, and only their md5 hash
            // is sent on.
            System.Text.RegularExpressions.Regex passwordValidator = new System.Text.RegularExpressions.Regex(@"^[0-9a-zA-Z]{6,20}$");
            if (!passwordValidator.IsMatch(password))
            {
                return Json(new q<int, string>(-1, "密码只能是6-20位的字母或数字！"));
            }
            // A return point of exactly zero is treated as no choice made.
            if (returnPoint == 0M)
            {
                return Json(new q<int, string>(-1, "请选择用户返点！"));
            }
            password = md5.getMd5(password);
            serverUser server = new serverUser(token);
            var currentUser = server.GetUser();
            var currentUserLevel = currentUser.user_level;
            // The new user's level comes from the chosen return point and must not be above the
            // current agent's level. An agent at level 5 cannot create a level 6 user.
            var targetUserLevel = server.getLevelByReturnPoint(returnPoint);
            if (targetUserLevel > currentUserLevel)
            {
                return Json(new q<int, string>(-1, "用户返点选择错误！") );
            }

            // The user type is sent as its number in string form, the username lower-cased, and
            // the password already hashed.
            var result = server.addUser(userType.ToString(), username.ToLower(), password, targetUserLevel.ToString());

            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
            xdoc.LoadXml(result);
            // The backend's message is returned in both outcomes, under code 0 on "no" and code 1
            // otherwise.
            if (xdoc.GetElementsByTagName("result").Item(0).InnerText == "no")
            {
                return Json(new q<int, string>(0, xdoc.GetElementsByTagName("message").Item(0).InnerText));
            }

            
            return Json(new q<int, string>(1, xdoc.GetElementsByTagName("message").Item(0).InnerText));
        }

        /// <summary>
        /// 营销推广
        /// </summary>
        /// <returns></returns>
        public ActionResult Marketing()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return this.RedirectToAction("index", "Login");
            }

            serverUser server = new serverUser(token);
            if (!server.isExist)
            {
                return this.RedirectToAction("index", "Login");
            }

            userClass user = server.GetUser();


            ViewData["UserId"] = user.user_id;
            // The site base is everything in AbsoluteUri before RawUrl begins, meaning scheme,
            // host and port. The registration path with the user number as "intr" is then
            // appended.
            var longUrl=Request.Url.AbsoluteUri.Substring(0, Request.Url.AbsoluteUri.IndexOf(Request.RawUrl))
                              +"/home/regiest?intr=" + user.user_number;
            ViewData["long_url"] = longUrl;
            // A short URL already stored on the user is reused, so the shortening service is only
            // called when the field is empty.
            var short_url=user.getUserInfo("tuiguang_short_url");
            if(string.IsNullOrEmpty(short_url))
            {
                string url = ClsAppSetting.SHORT_URL_SERVER + "api.php?do=create";
                // The long URL is appended to the form body as it is, together with the token
                // field.
                string postStr = "token=YOUR_SHORT_URL_TOKEN&short_url=" + longUrl;
                Newtonsoft.Json.Linq.JObject reply = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(paul.Util.HttpUtil.Post(url, postStr));
                // The service replies with JSON whose boolean "status" signals success and whose
                // "message" holds the new short URL. That URL is stored on the user row so later
                // visits skip the call.
                if (reply.Value<bool>("status"))
                {
                    string newShortUrl = reply.Value<string>("message");
                    ViewData["short_url"] = newShortUrl;
                    ssc.system.manageDB db = new ssc.system.manageDB();
                    db.comm.Parameters.Clear();
                    db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar);
                    db.comm.Parameters["@user_id"].Value = user.user_id;
                    db.comm.Parameters.Add("@tuiguang_short_url", SqlDbType.NVarChar);
                    db.comm.Parameters["@tuiguang_short_url"].Value = newShortUrl;
                    string sql = "UPDATE [user] SET [tuiguang_short_url]=@tuiguang_short_url where user_id=@user_id";
                    db.excuteSQL(sql);
                }
                else
                {
                    // On failure nothing is stored, so the next visit tries the service again.
                    ViewData["short_url"] = "";
                }
            }
            else
            {
                ViewData["short_url"] = short_url;
            }
                
            

            return View();
        }

        /// <summary>
        /// 团队统计
        /// </summary>
        /// <returns></returns>
        public ActionResult TeamStats()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return this.RedirectToAction("index", "Login");
            }

            serverUser server = new serverUser(token);
            if (!server.isExist)
            {
                return this.RedirectToAction("index", "Login");
            }

            userClass user = server.GetUser();
            // The same agent-only gate and suspicious-access log as TeamProxy.
            if (user.user_type == userClass.UserType.NormalMember)
            {
                CDBSystemLog.addlog(user.user_id, "行为可疑", "尝试访问代理页面" + Request.Url, CIP.GetRealIp(Request));
                return Content("<h3 style='font-size:2rem'>抱歉，您不是代理身份，无法访问此页面！</h3><a style='font-size:2rem' href='javascript:history.go(-1);'>返回上一页</a>");
            }

            return View();
        }

        /// <summary>
        /// 获取彩种列表
        /// </summary>
        /// <returns></returns>
        private List<TalviDor.Models.LotteryType> GetLotteryTypes()
        {
            // Returns null without a session instead of an empty list.
            if (string.IsNullOrEmpty(CSession.GetToken(this))) return null;

            var cachedTypes = paul.system.Lottery_type_Cache.getAll();
            List<TalviDor.Models.LotteryType> ltList = new List<TalviDor.Models.LotteryType>();
            foreach (var lt in cachedTypes)
            {
                // Only types that are open, have IS_StopBet set, and do not use the "HK6" template
                // are listed.
                if (lt.isOpen && lt.IS_StopBet && lt.template!="HK6")
                {
                    var lotteryType = new TalviDor.Models.LotteryType
                    {
                        Id = lt.lottery_id.ToString(),
                        Code = lt.lottery_code,
                        Name = lt.lottery_name,
                        Template=lt.template,SortId=lt.SortId
                        ,ClassId=ssc.system.settingClass.toLotteryClass(lt.template)
                    };
                    ltList.Add(lotteryType);
                }
            }
            // The list is returned sorted by SortId, whatever the order of the cache.
            return ltList.OrderBy(p=>p.SortId).ToList();
        }
    }
}
