/*
 * Serves the mobile account pages from the session token: a paged bet history as JSON, balance and
 * profile data as JSON, a withdrawal request, the withdrawal page and the money order list. Each
 * action first reads the token through CSession.GetToken and resolves the user, by constructing
 * userClass, by a CDBUser lookup or by calling Login on serverMoney or serverLottery. When that
 * fails it stops early with an empty payload, a relogin result, a redirect or null. Data then
 * comes from manageDB queries or user helpers and is reshaped into anonymous objects, JSONObject
 * trees or models for Json, Content or a view. Exceptions from the main work are logged through
 * logger and answered with null, Content(null), an error text or a bare view.
 */
using ClsDatabase;
using log4net;
using Newtonsoft.Json;
using paul.json;
using paul.services;
using paul.SLApi;
using paul.user;
using paul.validator;
using PagedList;
using SSC.Redis;
using ssc.system;
using SSCMobile.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using System.Xml;
using Utity.Common;

namespace SSCMobile.Controllers
{
    public partial class homeController : CaiController
    {
        //获取投注记录
        public ActionResult RefreshHistoryData(int page = 1)
        {
            // Any exception in the body, such as an unparsable lottery_type or date, is logged and
            // the action returns null instead of JSON.
            try
            {
                string token = CSession.GetToken(this);
                if (string.IsNullOrEmpty(token))
                {
                    // Without a token the answer carries code 1 and an empty placeholder payload.
                    // The logged-in answer has no code field, only recentData and pageIndex.
                    object emptyData = new
                    {
                        totalPages = new string[] { },
                        totalRecords = new string[] { },
                        rows = 0,
                        lotteryNumberDict = 0
                    };
                    return Json(new { code = 1, data = emptyData, msg = "未登录" }, JsonRequestBehavior.AllowGet);
                }

                userClass user = new userClass(token, true);
                // An unknown or expired token is answered the same way as a missing one, with only
                // msg changed.
                if (!user.isExist)
                {
                    object emptyData = new
                    {
                        totalPages = new string[] { },
                        totalRecords = new string[] { },
                        rows = 0,
                        lotteryNumberDict = 0
                    };
                    return Json(new { code = 1, data = emptyData, msg = "登录过期" }, JsonRequestBehavior.AllowGet);
                }

                JSONObject response = new JSONObject();
                // Bet rows are read through a connection string chosen from the user's
                // server_zone, so different users may be served from different databases.
                manageDB sd = new manageDB { connString = CUser_lottery_pan.GetConnectionString(user.server_zone) };
                JSONArray jsonarray = new JSONArray();

                JSONObject allList = new JSONObject();
                JSONObject jsonObject = new JSONObject();


                int pageSize = 5;

                // Row numbers are 1-based and BETWEEN is inclusive, so page 1 gives rows 1 to 5
                // and page 3 gives rows 11 to 15. A page of 0 or below gives a range that ends at
                // 0 or less, which matches no rows.
                int start = (page - 1) * pageSize + 1;
                int end = (page - 1) * pageSize + pageSize;

                sd.comm.Parameters.Add("@start", SqlDbType.Int).Value = start;
                sd.comm.Parameters.Add("@end", SqlDbType.Int).Value = end;
                sd.comm.Parameters.Add("@user_id", SqlDbType.VarChar).Value = user.user_id;
                // row_number over date_time descending numbers this user's bets newest first, and
                // the outer query keeps one page of them.
                string sql = "SELECT * FROM (SELECT row_number() over (order by date_time desc) as rowId, * FROM " + ClsDatabase.CTableName.GetlotteryBetTableName() + "  WHERE [user_id]=@user_id) as NewTable where rowId between @start and @end ";
                System.Data.DataTable dt = sd.getDataTable(sql);
                // Maps "lotteryId,issue", for example "3,1001", to the open_number of the first
                // row seen for that pair. Later rows for the same issue are skipped, so each draw
                // appears once in lotteryNumberDict.
                Hashtable openNumbers = new Hashtable();
                int rownumber = 0;
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    BetOrderRecord_Json_home item = new BetOrderRecord_Json_home();
                    item.Id = dr["order_id"].ToString();
                    item.IssueNumber = dr["expect_number"].ToString();
                    string openNumber = dr["open_number"].ToString();
                    // int.Parse throws on an empty or non-numeric lottery_type, which aborts the
                    // whole page.
                    item.LotteryId = int.Parse(dr["lottery_type"].ToString());
                    string strKey = string.Format("{0},{1}", item.LotteryId, item.IssueNumber);
                    if (!openNumbers.ContainsKey(strKey))
                    {
                        openNumbers.Add(strKey, openNumber);
                    }

                    item.BetMode = int.Parse(dr["bet_mode"].ToString());
                    DateTime orderDate = DateTime.Parse(dr["date_time"].ToString());
                    item.OrderDate = string.Format("/Date({0})/", CMobileUtil.GetPhpTime(orderDate));
                    // Only a status of exactly "是" gives 1. Any other value, including empty,
                    // gives 0.
                    item.OrderStatus = dr["status"].ToString() == "是" ? 1 : 0;
                    // This value from the return_point column is only a fallback. It is
                    // overwritten from bet_record when bet_record has six or more parts.
                    item.ReturnPoint = string.IsNullOrEmpty(dr["return_point"].ToString()) ? 0.0M : CUtil.string2decimal(dr["return_point"].ToString());
                    // bet_record is split on '|'. Fields 2 to 5 are read below only when at least
                    // six parts exist, and otherwise price, count, content and bonus keep their
                    // defaults.
                    string[] openData = dr["bet_record"].ToString().Split("|".ToArray());
                    string hRemark = dr["bet_record_bz"].ToString();
                    if ( openData.Length >= 6)
                    {
                        item.BetUnitPrice = CUtil.string2decimal(openData[3]);
                        // Field 2 holds two numbers joined by '-'. "1900-0.05" gives
                        // UnitPaymentPrice 950 and ReturnPoint 0.05. Without a '-' there is no
                        // second part, and the index throws.
                        string[] bonusParts = openData[2].Split("-".ToCharArray());
                        item.UnitPaymentPrice = CUtil.string2decimal(bonusParts[0]) / 2;
                        item.ReturnPoint = CUtil.string2decimal(bonusParts[1]);
                        // Field 4 divided by field 3 gives the bet count: 20 / 2 = 10.
                        // Convert.ToInt32 rounds halves to even, so 5 / 2 gives 2. A field 3 of
                        // zero throws a divide-by-zero exception.
                        item.TotalBet = Convert.ToInt32(CUtil.string2decimal(openData[4]) / item.BetUnitPrice);
                        // Mode 1 takes the content from bet_record. Every other mode shows the
                        // bet_record_bz remark instead.
                        if (item.BetMode == 1)
                        {
                            if (item.LotteryId == CDBLottery_info.LHC_LOTTERY_TYPE || item.LotteryId == 14)
                            {
                                // Lotteries 12 and 14 keep the content as stored, and the others
                                // drop spaces and turn '-' into ';'.
                                item.BetContent = openData[5];
                            }
                            else
                            {
                                item.BetContent = openData[5].Replace(" ", "").Replace("-", ";");
                            }
                        }
                        else
                        {
                            item.BetContent = hRemark;
                        }

                        // Content over 10 characters is cut to its first 10 plus "...". A
                        // 14-character content therefore becomes 13 characters.
                        if (item.BetContent.Length > 10)
                        {
                            item.BetContent = item.BetContent.Substring(0, 10) + "...";
                        }
                        
                        // reward is read only in this branch, so a short bet_record leaves
                        // BonusMoney at the model's default.
                        item.BonusMoney = CUtil.string2decimal(dr["reward"].ToString());
                    }
                    
                    item.LotteryName = CMobileUtil.GetLotteryName(item.LotteryId);

                    item.InsertDate = DateTime.Parse(dr["date_time"].ToString()).ToString("yyyy-MM-dd HH:mm:ss");
                    item.UserName = dr["user_id"].ToString();
                    item.UserType = "会员";
                    // In mode 1 the rule name is resolved from the numeric bet_id through the
                    // lottery class and the user's lottery_pan. LHC and lottery 19 use bet_content
                    // directly. Convert.ToInt32 throws on a non-numeric bet_id.
                    if (item.BetMode == 1)
                    {
                        item.BetRuleId = dr["bet_id"].ToString();
                        if (item.LotteryId == CDBLottery_info.LHC_LOTTERY_TYPE || item.LotteryId == 19)
                        {
                            item.RuleName = dr["bet_content"].ToString();
                        }
                        else
                        {
                            int classId = settingClass.toLotteryClass(item.LotteryId);
                            item.RuleName = CMobileUtil.GetHomeRuleName(classId, user.lottery_pan, Convert.ToInt32(item.BetRuleId));
                        }
                    }
                    else
                    {
                        item.BetRuleId = dr["bet_id"].ToString();
                        item.RuleName = dr["bet_record_bz"].ToString();
                    }


                    item.OrderGuid = dr["bet_record_number"].ToString();
                    item.EncodeId = dr["order_id"].ToString();
                    item.profit = CUtil.string2decimal(dr["account"].ToString());
                    item.hasRunLottery = dr["status"].ToString() == "是" ? "是" : "否";

                    // RowNumber counts from 1 within this page only, so the first row of page 2 is
                    // also RowNumber 1.
                    rownumber = rownumber + 1;
                    item.Uid = 0;
                    item.RowNumber = rownumber;
                    // These keys define the row shape sent to the client. Description carries the
                    // untruncated bet_record_bz, and BonusTotalNumber is not assigned in this
                    // method.
                    JSONObject jo = new JSONObject();
                    jo.Add("RowNumber", item.RowNumber);
                    jo.Add("BetContent", item.BetContent);
                    jo.Add("InsertDate", item.InsertDate);
                    jo.Add("UserName", item.UserName);
                    jo.Add("UserType", item.UserType);
                    jo.Add("RuleName", item.RuleName);
                    jo.Add("LotteryName", item.LotteryName);
                    jo.Add("Id", item.Id);
                    jo.Add("Uid", item.Uid);
                    jo.Add("LotteryId", item.LotteryId);
                    jo.Add("IssueNumber", item.IssueNumber);
                    jo.Add("BetRuleId", item.BetRuleId);
                    jo.Add("BetUnitPrice", item.BetUnitPrice);
                    jo.Add("UnitPaymentPrice", item.UnitPaymentPrice);
                    jo.Add("ReturnPoint", item.ReturnPoint);
                    jo.Add("OrderDate", item.OrderDate);
                    jo.Add("OrderStatus", item.OrderStatus);
                    jo.Add("TotalBet", item.TotalBet);
                    jo.Add("OrderGuid", item.OrderGuid);
                    jo.Add("BonusTotalNumber", item.BonusTotalNumber);
                    jo.Add("Description", hRemark);
                    jo.Add("profit", item.profit);
                    jo.Add("hasRunLottery", item.hasRunLottery);
                    jo.Add("BonusMoney", item.BonusMoney);
                    jo.Add("EncodeId", item.EncodeId);
                    jsonarray.Add(jo);
                }

                string countSql = "SELECT COUNT(1) total FROM " + ClsDatabase.CTableName.GetlotteryBetTableName() + " WHERE [user_id]=@user_id ";
                // The command object is reused, so the page parameters are cleared and only
                // @user_id is added again for the count.
                sd.comm.Parameters.Clear();
                sd.comm.Parameters.Add("@user_id", SqlDbType.VarChar).Value = user.user_id;
                int totalRecords = Convert.ToInt32(sd.GetScalar(countSql));
                // The page count rounds up with a page size of 5, so 11 records give 3 pages and 0
                // records give 0 pages.
                int totalPages = int.Parse(Math.Ceiling(totalRecords / (double)pageSize).ToString());
                // Copies the collected open numbers into the JSON object, in the Hashtable's own
                // key order.
                foreach (string akey in openNumbers.Keys)
                {
                    jsonObject.Add(akey, openNumbers[akey]);
                }
                allList.Add("totalPages", totalPages);
                allList.Add("totalRecords", totalRecords);
                allList.Add("rows", jsonarray);
                allList.Add("lotteryNumberDict", jsonObject);
                // The result nests as recentData with totalPages, totalRecords, rows and
                // lotteryNumberDict, plus pageIndex echoing the requested page.
                response.Add("recentData", allList);
                response.Add("pageIndex", page);
                return Json(response, JsonRequestBehavior.AllowGet);

            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            // Reached only after an exception has been logged.
            return null;
        }

        #region 主页与总代我下线的部份--客户端
        /// <summary>
        /// 刷新用户余额
        /// </summary>
        /// <returns></returns>
        public ActionResult RefreshGamePointData()
        {


            try
            {
                string token = CSession.GetToken(this);
                if (string.IsNullOrEmpty(token))
                {
                    // Content(null) answers a missing token, an unknown token and an error alike,
                    // so the client sees an empty body in every failure case.
                    return Content(null);
                }
                CDBUser dUser = new CDBUser();
                // The user is looked up by token directly through CDBUser, without building a
                // userClass.
                System.Data.DataView userView = dUser.GetDataViewBytoken(token);
                if (userView.Table.Rows.Count > 0)
                {
                    string user_id = userView.Table.Rows[0]["user_id"].ToString();
                    decimal user_money = CUtil.string2decimal(userView.Table.Rows[0]["user_money"].ToString());
                    decimal bet_money = CUtil.string2decimal(userView.Table.Rows[0]["bet_money"].ToString());
                    // Available money is the balance minus the money held in bets: 100 - 30 = 70.
                    decimal available_money = user_money - bet_money;
                    // onlineLast is called with the user id on each successful refresh, before the
                    // JSON is returned.
                    dUser.onlineLast(user_id);
                    return Json(new
                    {
                        money = user_money,
                        availableMoney = available_money,
                        betAmount = bet_money
                    }, JsonRequestBehavior.AllowGet);
                }

                return Content(null);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, not the full exception.
                logger.Error(ex.Message);
                return Content(null);
            }


        }

        /// <summary>
        /// 我的账号信息
        /// </summary>
        /// <returns></returns>
        public ActionResult GetUserInfo()
        {
            try
            {
                // The token is read before CheckLogin, but only CheckLogin decides whether the
                // request goes on.
                string token = CSession.GetToken(this);
                if (!CheckLogin())
                {
                    // The redirect is the real response, and null is returned so that MVC writes
                    // nothing more.
                    Response.Redirect("/");
                    return null;
                }
                UseInfo_Json_home user = new UseInfo_Json_home();
                userClass _User = new userClass(token, true);
                user.Id = _User.id;
                user.username = _User.user_id;
                // uermoney and allmoney are fixed at 0.0. The real balances go into GamePoint,
                // AvailablePoint and FreezePoint below.
                user.uermoney = 0.0;
                user.allmoney = 0.0;
                // Only these three user types get a label. Any other type leaves UserType at the
                // model's default.
                if (_User.user_type == userClass.UserType.ZongDaiLi)
                {
                    user.UserType = "总代";
                }
                else if (_User.user_type == userClass.UserType.DaiLi)
                {
                    user.UserType = "代理";
                }
                if (_User.user_type == userClass.UserType.NormalMember)
                {
                    user.UserType = "会员";
                }
                // Passwords are always sent as empty strings.
                user.UserPassword = "";
                user.FundPassword = "";



                System.Data.DataTable data = _User.getUserTable();

                if (data.Rows.Count > 0)
                {
                    System.Data.DataRow dr = data.Rows[0];
                    decimal d_user_money = CUtil.string2decimal(dr["user_money"].ToString());
                    // The frozen amount from mone_dongjie is subtracted from the balance: 500 -
                    // 120 = 380 available.
                    decimal d_user_money_dongjie = Convert.ToDecimal(_User.mone_dongjie());
                    decimal d_user_money_available = d_user_money - d_user_money_dongjie;

                    user.GamePoint = d_user_money;
                    user.AvailablePoint = d_user_money_available;
                    user.FreezePoint = d_user_money_dongjie;
                    user.NickName = _User.user_id;
                    user.Pid = _User.id;
                    // ReturnPoint, Activated and the blank contact fields are fixed values, not
                    // read from the user row.
                    user.ReturnPoint = 0.035;
                    user.Activated = 1;
                    user.Email = dr["user_email"].ToString();
                    user.Phone = "";
                    user.RealName = "";
                    user.Address = "";
                    user.Token = "";
                    user.Hierarchy = "";
                    // RegistedDateTime and DateInserted both come from date_time, while
                    // DateModified comes from update_time. An empty or unparsable date throws, and
                    // the action returns null.
                    user.RegistedDateTime = string.Format("/Date({0})/", CMobileUtil.GetPhpTime(DateTime.Parse(dr["date_time"].ToString())));
                    user.UserLevel = _User.user_level;
                    user.MD5UserName = md5.getMd5(_User.user_id);
                    user.DateInserted = string.Format("/Date({0})/", CMobileUtil.GetPhpTime(DateTime.Parse(dr["date_time"].ToString())));
                    user.DateModified = string.Format("/Date({0})/", CMobileUtil.GetPhpTime(DateTime.Parse(dr["update_time"].ToString())));
                    user.VerifyCode = 0;
                    LotteryDB lotterydb = new LotteryDB();
                    // The most recent login record supplies the last logon time and IP. With no
                    // record both are empty strings.
                    System.Data.DataTable logininforDT = lotterydb.GetLastLogin_info(_User.user_id);
                    if (logininforDT.Rows.Count > 0)
                    {
                        user.LastLogonTime = string.Format("/Date({0})/", CMobileUtil.GetPhpTime(DateTime.Parse(logininforDT.Rows[0]["add_time"].ToString())));
                        user.LastLoginIp = logininforDT.Rows[0]["ip"].ToString();
                    }
                    else
                    {
                        user.LastLogonTime = "";
                        user.LastLoginIp = "";
                    }
                }

                // With no user row the JSON is still returned, but only the identity and type
                // fields are filled.
                return Json(user, JsonRequestBehavior.AllowGet);

            }

            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }

            return null;

        }


        /// <summary>
        /// 客户端--提款申请
        /// </summary>
        /// <returns></returns>   
        public ActionResult WithdrawalSubmit()
        {
            // The token is read outside the try block, so only the work after the input checks is
            // covered by the catch.
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Relogin();
            }
            string money = Request["Money"];
            string fPwd = Request["FundPassword"];
            // Only emptiness is checked here. The format and range of the amount are left to
            // moneyGet.
            if (string.IsNullOrEmpty(money))
            {
                return Content("请填写金额");
            }
            if (string.IsNullOrEmpty(fPwd))
            {
                return Content("请填写资金密码");
            }

            try
            {
                serverMoney server = new serverMoney();
                bool isExist = false;
                // Login reports through isExist whether the token maps to a user.
                server.Login(token, out isExist);
                if (!isExist)
                {
                    return Content("请重新登录");
                }
                // moneyGet receives the md5.getMd5 digest of the fund password, not the typed
                // text.
                fPwd = md5.getMd5(fPwd);
                // The first argument is the current time minus five seconds, formatted by
                // DateTime.ToString in the server's culture.
                string resultString = server.moneyGet(DateTime.Now.AddSeconds(-5).ToString(), money, fPwd);
                XmlDocument docRoot = new XmlDocument();
                docRoot.LoadXml(resultString);
                // The answer is XML. A result of "no" returns its message, and any other result
                // counts as success. A missing result or message element gives a null Item(0), and
                // the catch answers "内部错误".
                if (docRoot.GetElementsByTagName("result").Item(0).InnerText == "no")
                {
                    // Unlike the input-check texts above, these replies are wrapped in double
                    // quotes.
                    return Content("\"" + docRoot.GetElementsByTagName("message").Item(0).InnerText + "\"");
                }
                else
                {
                    return Content("\"申请成功,请等待管理员审批!\"");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return Content("内部错误");
            }
        }
        /// <summary>
        /// 提款页面
        /// </summary>
        /// <returns></returns>
        public ActionResult Withdraw()
        {
            try
            {
                string token = CSession.GetToken(this);
                if (string.IsNullOrEmpty(token))
                {
                    return Relogin();
                }
                serverLottery server = new serverLottery();
                bool isLogin = false;
                // Login reports through isLogin whether the token is valid. Failure redirects to
                // the root.
                server.Login(token, out isLogin);
                if (!isLogin)
                {
                    Response.Redirect("/");
                    return null;
                }
                userClass user = server.GetUser();

                // One call fetches several columns. bank_name is then read again separately
                // through getUserInfo.
                Dictionary<string, object> userInfos = user.GetUserInfos("user_money,bank_user,bank_name,bank_number,tixian");
                usermodel umodel = new usermodel();
                umodel.user_id = user.user_id;
                umodel.FreezePoint = user.mone_dongjie();
                umodel.GamePoint = CUtil.string2double(Convert.ToString(userInfos["user_money"]));
                // AvailablePoint is computed as a double: the balance minus the frozen amount from
                // mone_dongjie.
                umodel.AvailablePoint = umodel.GamePoint - umodel.FreezePoint;
                umodel.bank_name = user.getUserInfo("bank_name");
                umodel.bank_user = CStaticUtitl.FormatBank_user(userInfos["bank_user"].ToString());
                umodel.bank_number = CStaticUtitl.FormatBank_Number(userInfos["bank_number"].ToString());
                // The money_chongzhi setting is split on '|': part 1 is the minimum amount, part 2
                // the maximum and part 3 the daily count. A setting with fewer than four parts
                // throws.
                string mSetting = CSettting.getSetting("money_chongzhi");
                umodel.withdraw_MinWithdrawAmount = CUtil.string2double(mSetting.Split("|".ToArray())[1]);
                umodel.withdraw_MaxWithdrawAmount = CUtil.string2double(mSetting.Split("|".ToArray())[2]);

                // tixian is stored as "month-day|count", for example "3-7|5". A date other than
                // today, or an empty count, resets it to today with the configured count and saves
                // it. For example "3-6|0" read on 7 March with a configured count of 3 becomes
                // "3-7|3".
                string tixian = userInfos["tixian"].ToString();
                // No connString is set, so this update runs on manageDB's default connection.
                manageDB dbm = new manageDB();
                DateTime day = DateTime.Now;
                if (day.Month + "-" + day.Day != tixian.Split("|".ToArray())[0] || tixian.Split("|".ToArray())[1] == "")
                {

                    tixian = day.Month + "-" + day.Day + "|" + mSetting.Split("|".ToArray())[3];
                    string sql = "UPDATE [user] SET tixian=@tixian WHERE [user_id]=@user_id";
                    dbm.comm.Parameters.Clear();
                    dbm.comm.Parameters.Add("@tixian", System.Data.SqlDbType.NVarChar).Value = tixian;
                    dbm.comm.Parameters.Add("@user_id", System.Data.SqlDbType.NVarChar).Value = user.user_id;
                    dbm.excuteSQL(sql);
                }
                // The remaining count is the part after '|'. Negatives are clamped, so "-2" shows
                // 0. int.Parse throws on a non-numeric count.
                int remainCount = 0;
                if (tixian.Split("|".ToArray()).Count() > 1)
                {
                    remainCount = int.Parse(tixian.Split("|".ToArray())[1]);
                    if (remainCount < 0)
                    {
                        remainCount = 0;
                    }
                }
                umodel.withdraw_RemainWithdrawCount = remainCount;

                // Without a bank account holder or number after formatting, the WithDrawNo view
                // replaces the form. The tixian reset above has already been saved by then.
                if (string.IsNullOrEmpty(umodel.bank_user) || string.IsNullOrEmpty(umodel.bank_number))
                {
                    return View("WithDrawNo");
                }
                ViewData["user"] = umodel;
                return View();

            }

            catch (Exception ex)
            {
                logger.Error(ex.Message);
            }
            return null;
        }

        /// <summary>
        /// 订单记录
        /// </summary>
        /// <returns></returns>
        public ActionResult OrderList()
        {

            try
            {
                string token = CSession.GetToken(this);
                if (string.IsNullOrEmpty(token))
                {
                    return Relogin();
                }
                serverLottery server = new serverLottery();
                bool isLogin = false;
                server.Login(token, out isLogin);
                if (!isLogin)
                {
                    // A failed login returns null here, unlike the redirect used by Withdraw.
                    return null;
                }
                // The default window runs from yesterday to tomorrow, so on the 10th it is the 9th
                // to the 11th. The start and end parameters override each bound separately.
                string start = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
                string end = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
                if (!string.IsNullOrEmpty(Request.Params["start"]))
                {
                    start = Request.Params["start"];
                }
                if (!string.IsNullOrEmpty(Request.Params["end"]))
                {
                    end = Request.Params["end"];
                }
                userClass userInfo = server.GetUser();
                // Orders are read through the money database connection string.
                manageDB dm = new manageDB() { connString = ClsDatabase.CConnString.connString_money };
                string type = Request["type"];
                // "withdraw" selects 1, and anything else, including a missing type, selects 6.
                int orderType = 6;
                if (type == "withdraw")
                {
                    orderType = 1;
                }
                if (type == "recharge")
                {
                    orderType = 6;
                }
                string sql = "SELECT * FROM " + ClsDatabase.CTableName.money_order() + " where order_type=@order_type and [user_id]=@user_id and date_time between @startDate and @endDate ";

                dm.comm.Parameters.Add("@order_type", System.Data.SqlDbType.VarChar).Value = orderType;
                dm.comm.Parameters.Add("@user_id", System.Data.SqlDbType.VarChar).Value = userInfo.user_id;
                // The dates are passed as strings, and BETWEEN includes both bounds. An end date
                // without a time means midnight, so the default end of tomorrow covers all of
                // today.
                dm.comm.Parameters.AddWithValue("@startDate", start);
                dm.comm.Parameters.AddWithValue("@endDate", end);
                System.Data.DataTable dt = dm.getDataTable(sql);
                int sortorder = 0;
                BraveNo.Entity.RecordPager recordPager = new BraveNo.Entity.RecordPager();
                recordPager.UserProfitLossDetails = new List<BraveNo.Entity.UserProfitLossDetail>();
                // The query has no ORDER BY, so SortOrder numbers the rows 1, 2, 3 in whatever
                // order the database returns them.
                foreach (System.Data.DataRow dr in dt.Rows)
                {

                    BraveNo.Entity.UserProfitLossDetail detail = new BraveNo.Entity.UserProfitLossDetail();
                    sortorder++;
                    detail.SortOrder = sortorder;
                    detail.Source_Type = CMobileUtil.GetSourceTypeString(dr["order_type"].ToString());
                    detail.Amount = CUtil.string2decimal(dr["order_money"].ToString());
                    detail.DateInserted = DateTime.Parse(dr["date_time"].ToString());
                    string statusString = dr["Status"].ToString();
                    // "是" maps to settled (已结算), and any other status, including empty, maps to
                    // unsettled (未结算).
                    detail.Status = statusString == "是" ? "已结算" : "未结算";
                    recordPager.UserProfitLossDetails.Add(detail);
                }
                // TotalRecords is just the number of rows read. No paging is applied, so every
                // matching order is shown.
                recordPager.TotalRecords = sortorder;
                ViewData["myRecordPager"] = recordPager;
                ViewData["BeginDate"] = start;
                ViewData["EndDate"] = end;
                return View();

            }

            catch (Exception ex)
            {
                logger.Error(ex);
            }

            // After an exception the view is still rendered, but without the pager or the dates in
            // ViewData.
            return View();

        }

        #endregion
    }
}
