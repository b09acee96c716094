using ClsDatabase;
using log4net;
using paul;
using paul.json;
using paul.services;
using paul.SLApi;
using paul.user;
using ssc.system;

using Newtonsoft.Json;
using PagedList;
using StackExchange.Exceptional;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using BraveNo.Entity;
using Utity.Common;

namespace SSCMobile.Controllers
{
    public partial class homeController : CaiController
    {
        public ActionResult GetBetOrderRecord()
        {
            //投注记录
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Relogin();
            }
            //验证token
            serverLottery slv = new serverLottery();
            bool ret;
            slv.Login(token, out ret);
            if (!ret)
            {
                return null;
            }
            manageDB mdb = new manageDB();
            mdb.connString = CUser_lottery_pan.GetConnectionString(((paul.services.servermain)slv).GetUser().server_zone);

            string sql = "";

            bool isSingleOrderQuery = false;
            int page = 1;
            int totalRecoreds = 5;

            if (Request["orderId"] != null)
            {
                //单个订单查询

                isSingleOrderQuery = true;

                mdb.comm.Parameters.Add("@order_id", SqlDbType.VarChar).Value = Request["orderId"];
                mdb.comm.Parameters.Add("@user_id", SqlDbType.VarChar).Value = ((paul.services.servermain)slv).GetUser().user_id;
                sql = "select top 1 * from " + CTableName.GetlotteryBetTableName() + " where order_id=@order_id and [user_id]=@user_id ";
            }
            else
            {
                //全部订单查询
                int pagesize = 5;
                sql = "SELECT COUNT(*) totalRecord FROM " + CTableName.GetlotteryBetTableName() + " WHERE [user_id]=@user_id ";
                mdb.comm.Parameters.Clear();
                mdb.comm.Parameters.Add("@user_id", SqlDbType.VarChar).Value = ((paul.services.servermain)slv).GetUser().user_id;
                object ss = mdb.GetScalar(sql);
                totalRecoreds = Convert.ToInt32(ss);
                int totalPages = Convert.ToInt32(Math.Ceiling((decimal)totalRecoreds / pagesize));

                if (!string.IsNullOrEmpty(Request["page"]))
                {
                    int.TryParse(Request["page"], out page);
                }


                int startnum = (page - 1) * pagesize + 1;
                int endnum = (page - 1) * pagesize + pagesize;

                sql = "SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY date_time DESC) AS rowId, * "
                 + " FROM " + CTableName.GetlotteryBetTableName()
                 + " WHERE [user_id]=@user_id) AS c  "
                 + " WHERE rowId BETWEEN @start AND @end ";

                mdb.comm.Parameters.Clear();
                mdb.comm.Parameters.Add("@start", SqlDbType.Int).Value = startnum;
                mdb.comm.Parameters.Add("@end", SqlDbType.Int).Value = endnum;
                mdb.comm.Parameters.Add("@user_id", SqlDbType.VarChar).Value = ((paul.services.servermain)slv).GetUser().user_id;
            }
            JSONObject tsll = new JSONObject();
            JSONArray arr = new JSONArray();
            Hashtable htLotteryNumber = new Hashtable();
            //查询
            int rindex = 0;
            foreach (DataRow dr in mdb.getDataTable(sql).Rows)
            {
                BetOrderRecord_Json_home tlm = new BetOrderRecord_Json_home();
                tlm.Id = dr["order_id"].ToString();
                tlm.IssueNumber = dr["expect_number"].ToString();
                string kj = dr["open_number"].ToString();//投注后面的那个开奖结果
                tlm.LotteryId = int.Parse(dr["lottery_type"].ToString());

                string key = string.Format("{0},{1}", tlm.LotteryId, tlm.IssueNumber);
                if (!htLotteryNumber.ContainsKey(key))
                {
                    htLotteryNumber.Add(key, kj);
                }

                tlm.BetMode = int.Parse(dr["bet_mode"].ToString());
                DateTime jt = DateTime.Parse(dr["date_time"].ToString());
                tlm.OrderDate = string.Format("/Date({0})/", CMobileUtil.GetPhpTime(jt));
                tlm.OrderStatus = dr["status"].ToString() == "是" ? 1 : 0;
                if (string.IsNullOrEmpty(dr["return_point"].ToString()))
                {
                    tlm.ReturnPoint = 0;
                }
                else
                {
                    tlm.ReturnPoint = CUtil.string2decimal(dr["return_point"].ToString());
                }
                string[] jm = dr["bet_record"].ToString().Split("|".ToArray());
                string HrfgId = dr["bet_record_bz"].ToString();
                if (jm.Length >= 6)
                {
                    tlm.BetUnitPrice = CUtil.string2decimal(jm[3]);
                    string[] jp = jm[2].Split("-".ToCharArray());
                    tlm.UnitPaymentPrice = CUtil.string2decimal(jp[0]) / 2;
                    tlm.ReturnPoint = CUtil.string2decimal(jp[1]);
                    tlm.TotalBet = Convert.ToInt32(CUtil.string2decimal(jm[4]) / tlm.BetUnitPrice);
                    //投注内容
                    if (tlm.BetMode == 1)
                    {
                        if (tlm.LotteryId == 12 || tlm.LotteryId == 14)
                        {
                            tlm.BetContent = jm[5];
                        }
                        else
                        {
                            tlm.BetContent = jm[5].Replace(" ", "").Replace("-", ";");
                        }
                    }
                    else
                    {
                        tlm.BetContent = HrfgId;
                    }
                    if (!isSingleOrderQuery && tlm.BetContent.Length > 10)
                    {
                        tlm.BetContent = tlm.BetContent.Substring(0, 10) + "...";
                    }
                    decimal jq = CUtil.string2decimal(dr["reward"].ToString());
                    tlm.BonusMoney = jq;
                }
                tlm.LotteryName = CMobileUtil.GetLotteryName(tlm.LotteryId);
                tlm.InsertDate = DateTime.Parse(dr["date_time"].ToString()).ToString();
                tlm.UserName = dr["user_id"].ToString();
                tlm.UserType = "会员";
                if (tlm.BetMode == 1)
                {
                    tlm.BetRuleId = dr["bet_id"].ToString();
                    if (tlm.LotteryId == 12 || tlm.LotteryId == 19)
                    {
                        tlm.RuleName = dr["bet_content"].ToString();
                    }
                    else
                    {
                        int dz = settingClass.toLotteryClass(tlm.LotteryId);
                        tlm.RuleName = CMobileUtil.GetHomeRuleName(dz, ((paul.services.servermain)slv).GetUser().lottery_pan, Convert.ToInt32(tlm.BetRuleId));
                    }
                }
                else
                {
                    tlm.BetRuleId = dr["bet_id"].ToString();
                    tlm.RuleName = dr["bet_record_bz"].ToString();
                }
                tlm.OrderGuid = dr["bet_record_number"].ToString();
                String oidstr = dr["order_id"].ToString();
                tlm.EncodeId = oidstr;
                tlm.profit = CUtil.string2decimal(dr["account"].ToString());
                tlm.hasRunLottery = dr["status"].ToString() == "是" ? "是" : "否";

                rindex = rindex + 1;
                tlm.Uid = 0;
                tlm.RowNumber = rindex;

                JSONObject jsmaster = new JSONObject();
                jsmaster.Add("RowNumber", tlm.RowNumber);
                jsmaster.Add("BetContent", tlm.BetContent);
                jsmaster.Add("InsertDate", tlm.InsertDate);
                jsmaster.Add("UserName", tlm.UserName);
                jsmaster.Add("UserType", tlm.UserType);
                jsmaster.Add("RuleName", tlm.RuleName);
                jsmaster.Add("LotteryName", tlm.LotteryName);
                jsmaster.Add("Id", tlm.Id);
                jsmaster.Add("Uid", tlm.Uid);
                jsmaster.Add("LotteryId", tlm.LotteryId);
                jsmaster.Add("IssueNumber", tlm.IssueNumber);
                jsmaster.Add("BetRuleId", tlm.BetRuleId);
                jsmaster.Add("BetUnitPrice", tlm.BetUnitPrice);
                jsmaster.Add("UnitPaymentPrice", tlm.UnitPaymentPrice);
                jsmaster.Add("ReturnPoint", tlm.ReturnPoint);
                jsmaster.Add("OrderDate", tlm.OrderDate);
                jsmaster.Add("OrderStatus", tlm.OrderStatus);
                jsmaster.Add("TotalBet", tlm.TotalBet);
                jsmaster.Add("OrderGuid", tlm.OrderGuid);
                jsmaster.Add("BonusTotalNumber", tlm.BonusTotalNumber);
                jsmaster.Add("Description", HrfgId);
                jsmaster.Add("profit", tlm.profit);
                jsmaster.Add("hasRunLottery", tlm.hasRunLottery);
                jsmaster.Add("BonusMoney", tlm.BonusMoney);
                jsmaster.Add("EncodeId", tlm.EncodeId);
                arr.Add(jsmaster); // 在这填充数据
            }

            JSONObject lotteryNumberDict = new JSONObject();
            foreach (string lkey in htLotteryNumber.Keys)
            {
                lotteryNumberDict.Add(lkey, htLotteryNumber[lkey]);
            }

            tsll.Add("totalPages", Convert.ToInt32(Math.Ceiling((decimal)totalRecoreds / 5)));
            tsll.Add("totalRecords", totalRecoreds);
            tsll.Add("rows", arr);
            tsll.Add("lotteryNumberDict", lotteryNumberDict);
            return Json(tsll, JsonRequestBehavior.AllowGet);
        }
        public ActionResult MemberDetail()
        {
            try
            {
                string token = CSession.GetToken(this);
                serverUser_sub su = new serverUser_sub();
                if (string.IsNullOrEmpty(token) || !su.CheckLoginStatus(token))
                {
                    return Relogin();
                }
                string username = Request["username"];
                CDBUser db = new CDBUser();
                DataTable dt = db.GetUserByUserID(username, su.GetUser().user_id);
                if (dt.Rows.Count > 0)
                {
                    ViewData["user_id"] = dt.Rows[0]["user_id"].ToString();
                    switch (dt.Rows[0]["user_type"].ToString())
                    {
                        case "1":
                            ViewData["user_type"] = "总代理";
                            break;
                        case "2":
                            ViewData["user_type"] = "代理";
                            break;
                        case "3":
                            ViewData["user_type"] = "会员";
                            break;
                    }
                    ViewData["user_email"] = dt.Rows[0]["user_email"].ToString();
                    ViewData["user_qq"] = dt.Rows[0]["user_qq"].ToString();
                    ViewData["user_tel"] = dt.Rows[0]["user_tel"].ToString();
                    ViewData["bank_name"] = dt.Rows[0]["bank_name"].ToString();
                    ViewData["bank_user"] = dt.Rows[0]["bank_user"].ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                return null;
            }
            return View();
        }

        public ActionResult MemberManage()
        {
            try
            {
                string token = CSession.GetToken(this);

                if (string.IsNullOrEmpty(token))
                {
                    return Relogin();
                }
                //验证token
                serverLottery slv = new serverLottery();
                bool ret;
                slv.Login(token, out ret);
                if (!ret)
                {
                    return null;
                }
                int pageSize = 15;
                int.TryParse(Request["rows"], out pageSize);
                if (pageSize < 1)
                {
                    pageSize = 15;
                }
                int pageIndex = 1;
                int.TryParse(Request["page"], out pageIndex);
                if (pageIndex < 1)
                {
                    pageIndex = 1;
                }
                string query = Request["QueryName"] ?? "";

                string user_id = ((paul.services.servermain)slv).GetUser().user_id;
                RecordPager myRecordPager = new RecordPager();

                List<User> myUsers = new List<User>();
                myRecordPager.PageSize = pageSize;
                myRecordPager.PageIndex = pageIndex;
                myRecordPager.UserHierarchy = ("&" + user_id) + "&";
                CDBUser db = new CDBUser();
                int count = db.GetUserCount(user_id, query);
                myRecordPager.TotalRecords = count;
                DataTable dt = db.GetDataViewByUser_up(pageIndex, pageSize, user_id, query);
                int fianlRowNum = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    fianlRowNum = fianlRowNum + 1;
                    String user_id1 = dr["user_id"].ToString();
                    string userType = dr["user_type"].ToString();

                    string money = dr["user_money"].ToString();
                    string onlineFlag = dr["online"].ToString();
                    string onlineTime = dr["onlineLastTime"].ToString();
                    string dateTime = dr["date_time"].ToString();
                    string onlyPoint = dr["level_value"].ToString();

                    User itemUser = new User();
                    itemUser.NickName = user_id1;
                    itemUser.Username = user_id1;
                    itemUser.UserType = CMobileUtil.GetUserTypeString(userType);
                    itemUser.GamePoint = CUtil.string2decimal(money);
                    itemUser.Activated = (onlineFlag == "是") ? 2 : -1;

                    DateTime lastLogonTime = DateTime.Now;
                    DateTime.TryParse(onlineTime, out lastLogonTime);
                    DateTime registerTime = DateTime.Now;
                    DateTime.TryParse(dateTime, out registerTime);
                    itemUser.LastLogonTime = registerTime;
                    itemUser.LastOnlineTime = lastLogonTime;
                    itemUser.ReturnPoint = CUtil.string2decimal(onlyPoint);
                    itemUser.SortOrder = fianlRowNum;

                    myUsers.Add(itemUser);
                }
                myRecordPager.Users = myUsers;
                ViewData["myRecordPager"] = myRecordPager;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
            return View();
        }

        public ActionResult GameRecord()
        {
            try
            {
                string token = CSession.GetToken(this);

                if (string.IsNullOrEmpty(token))
                {
                    return Relogin();
                }
                //验证token
                serverLottery slv = new serverLottery();
                bool ret;
                slv.Login(token, out ret);
                if (!ret)
                {
                    return null;
                }
                int pageSize = 15;
                int pageIndex = 1;
                int.TryParse(Request["pageIndex"], out pageIndex);
                if (pageIndex < 1)
                {
                    pageIndex = 1;
                }
                string query = Request["username"] ?? "";
                string kw = Request["keyword"] ?? "";
                string fromDate = System.DateTime.Today.AddDays(-1d).ToString("yyyy-MM-dd");
                string toDate = System.DateTime.Today.AddDays(1d).ToString("yyyy-MM-dd");
                if (Request["start"] != null)
                {
                    fromDate = DateTime.Parse(Request["start"]).ToString("yyyy-MM-dd");
                }
                if (Request["end"] != null)
                {
                    toDate = DateTime.Parse(Request["end"]).ToString("yyyy-MM-dd");
                }
                RecordPager myRecordPager = new RecordPager();

                myRecordPager.PageSize = pageSize;
                myRecordPager.PageIndex = pageIndex;
                myRecordPager.UserHierarchy = ("&" + query) + "&";
                userClass curentUserClass = ((paul.services.servermain)slv).GetUser();
                if (string.IsNullOrEmpty(query))
                {
                    query = ((paul.services.servermain)slv).GetUser().user_id;
                }
                userClass queryUserClass = new userClass(query);
                if (curentUserClass.user_id != query && !queryUserClass.isMyUserUp(curentUserClass.user_id))
                {
                    logger.Error("UserProfitLoss 无效" + query);
                    return null;
                }
                if (string.IsNullOrEmpty(query))
                {
                    query = ((paul.services.servermain)slv).GetUser().user_id;
                }
                CReport report = new CReport();
                myRecordPager.TotalRecords = report.getUserReportCount(query, fromDate, toDate);
                DataTable dt = report.getUserReport(pageIndex, pageSize, query, fromDate, toDate);
                DataTable dt2 = report.getUserReportSum(query, fromDate, toDate);

                List<UserLotterySummary> myUserLotterySummarys = new List<UserLotterySummary>();
                int rindex = 0;

                decimal allbet_current = 0;
                decimal accaoumt_current = 0;

                foreach (DataRow dr in dt.Rows)
                {
                    rindex = rindex + 1;
                    String user_id = dr["user_id"].ToString();
                    string userType = dr["user_type"].ToString();
                    decimal acount_ = CUtil.string2decimal(dr["acount_tuandui"].ToString());
                    decimal bet_ = CUtil.string2decimal(dr["bet_tuandui"].ToString());

                    UserLotterySummary item = new UserLotterySummary();
                    item.NickName = user_id;
                    item.Username = user_id;
                    item.UserType = CMobileUtil.GetUserTypeString(userType);
                    item.isVisible = true;

                    item.BetMoney = bet_;
                    item.BetProfitLoss = acount_;

                    item.SortOrder = rindex;

                    myUserLotterySummarys.Add(item);

                    allbet_current += bet_;
                    accaoumt_current += acount_;
                }
                // 当前页小计
                UserLotterySummary itemR = new UserLotterySummary();
                itemR.NickName = "本页小计";
                itemR.Username = "";
                itemR.UserType = "";
                itemR.isVisible = false;

                itemR.BetMoney = allbet_current;
                itemR.BetProfitLoss = accaoumt_current;

                decimal allbet_total = 0;
                decimal accaoumt_total = 0;

                //全部合计
                foreach (DataRow dr in dt2.Rows)
                {
                    string accaoumt = dr["acount_tuandui"].ToString();
                    string bet = dr["bet_tuandui"].ToString();

                    allbet_total += CUtil.string2decimal(bet);
                    accaoumt_total += CUtil.string2decimal(accaoumt);
                }
                // 总合计

                UserLotterySummary itemT = new UserLotterySummary();
                itemT.NickName = "总合计";
                itemT.Username = "";
                itemT.UserType = "";
                itemT.isVisible = false;

                itemT.BetMoney = allbet_total;
                itemT.BetProfitLoss = accaoumt_total;

                myRecordPager.UserLotterySummarys = myUserLotterySummarys;
                ViewData["myUserLotterySummary_xiaoji"] = itemR;
                ViewData["myUserLotterySummary_total"] = itemT;
                ViewData["myRecordPager"] = myRecordPager;
                ViewData["gamerecord_BeginDate"] = fromDate;
                ViewData["gamerecord_EndDate"] = toDate;
                ViewData["gamerecord_username"] = ((paul.services.servermain)slv).GetUser().user_id;
                ViewData["gamerecord_Hierarchy"] = string.Format("&lt;a user_name=&#39;{0}&#39; page_index =&#39;{1}&#39; class =&#39;GetDataByPage&#39; href=&#39;javascript:&#39;&gt;本级&lt;/a&gt; &gt; 统计报表", ((paul.services.servermain)slv).GetUser().user_id, pageIndex);

                return View();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

        public ActionResult UserProfitLoss()
        {
            try
            {
                string token = CSession.GetToken(this);

                if (string.IsNullOrEmpty(token))
                {
                    return Relogin();
                }
                //验证token
                serverMoney slv = new serverMoney();
                bool ret;
                slv.Login(token, out ret);
                if (!ret)
                {
                    return null;
                }
                int pageSize = 15;
                int pageIndex = 1;
                int.TryParse(Request["pageIndex"], out pageIndex);
                if (pageIndex < 1)
                {
                    pageIndex = 1;
                }
                string query = Request["username"] ?? "";
                string kw = Request["keyword"] ?? "";
                string fromDate = System.DateTime.Today.AddDays(-1d).ToString("yyyy-MM-dd");
                string toDate = System.DateTime.Today.AddDays(1d).ToString("yyyy-MM-dd");
                if (Request["start"] != null)
                {
                    fromDate = DateTime.Parse(Request["start"]).ToString("yyyy-MM-dd");
                }
                if (Request["end"] != null)
                {
                    toDate = DateTime.Parse(Request["end"]).ToString("yyyy-MM-dd");
                }
                RecordPager myRecordPager = new RecordPager();
                myRecordPager.PageSize = pageSize;
                myRecordPager.PageIndex = pageIndex;
                myRecordPager.UserHierarchy = ("&" + query) + "&";
                userClass curentUserClass = ((paul.services.servermain)slv).GetUser();
                if (string.IsNullOrEmpty(query))
                {
                    query = ((paul.services.servermain)slv).GetUser().user_id;
                }
                userClass queryUserClass = new userClass(query);
                if (curentUserClass.user_id != query && !queryUserClass.isMyUserUp(curentUserClass.user_id))
                {
                    logger.Error("UserProfitLoss 无效" + query);
                    return null;
                }
                kw = kw.Replace("%", "");
                if (string.IsNullOrEmpty(kw))
                {
                    kw = ((paul.services.servermain)slv).GetUser().user_id;
                }

                CReport report = new CReport();
                myRecordPager.TotalRecords = report.getUserReportCount(query, fromDate, toDate);
                DataTable dt = report.getUserReport(pageIndex, pageSize, query, fromDate, toDate);

                List<UserProfitLossSummary> myUserProfitLossSummarys = new List<UserProfitLossSummary>(); ;
                int rindex = 0;

                decimal allbets_current = 0;
                decimal allpayouts_current = 0;

                decimal accaoumt_current = 0;
                decimal chongzhi_current = 0;
                decimal guquan_current = 0;
                decimal tixian_current = 0;

                foreach (DataRow dr in dt.Rows)
                {
                    String user_id = dr["user_id"].ToString();
                    string userType = dr["user_type"].ToString();
                    decimal acount = CUtil.string2decimal(dr["acount"].ToString());
                    decimal chongzhi = CUtil.string2decimal(dr["chongzhi"].ToString());
                    decimal return_point = CUtil.string2decimal(dr["return_point"].ToString());
                    decimal bet = CUtil.string2decimal(dr["bet"].ToString());
                    decimal tixian = CUtil.string2decimal(dr["tixian"].ToString());

                    rindex = rindex + 1;

                    UserProfitLossSummary item = new UserProfitLossSummary();
                    item.BetOrderAmount = bet;
                    item.BonusAmount = acount;
                    item.NickName = user_id;
                    item.PayoffAmount = acount;
                    item.RechargeAmount = chongzhi;
                    item.ReturnPointAmount = return_point;
                    item.RORAmount = acount;
                    item.SortOrder = rindex;
                    item.Uid = user_id;
                    item.UserName = user_id;
                    item.UserType = CMobileUtil.GetUserTypeString(userType);
                    item.WithdrawAmount = tixian;
                    myUserProfitLossSummarys.Add(item);

                    allbets_current += bet;
                    allpayouts_current += acount;

                    accaoumt_current += acount;
                    chongzhi_current += chongzhi;
                    guquan_current += return_point;
                    tixian_current += tixian;
                }

                decimal allbets_total = 0;
                decimal allpayouts_total = 0;

                decimal accaoumt_total = 0;
                decimal chongzhi_total = 0;
                decimal guquan_total = 0;
                decimal tixian_total = 0;

                foreach (DataRow dr in report.getUserReportSum(query, fromDate, toDate).Rows)
                {
                    string acount = dr["acount"].ToString();
                    string chongzhi = dr["chongzhi"].ToString();
                    string return_point = dr["return_point"].ToString();
                    string bet = dr["bet"].ToString();
                    string tixian = dr["tixian"].ToString();

                    allbets_total += CUtil.string2decimal(bet);
                    allpayouts_total += CUtil.string2decimal(acount);

                    accaoumt_total += CUtil.string2decimal(acount);
                    chongzhi_total += CUtil.string2decimal(chongzhi);
                    guquan_total += CUtil.string2decimal(return_point);
                    tixian_total += CUtil.string2decimal(tixian);
                }

                UserProfitLossSummary itemR = new UserProfitLossSummary();
                itemR.BetOrderAmount = allbets_current;
                itemR.BonusAmount = allpayouts_current;
                itemR.NickName = "本页小计";
                itemR.PayoffAmount = accaoumt_current;
                itemR.RechargeAmount = chongzhi_current;
                itemR.ReturnPointAmount = guquan_current;
                itemR.RORAmount = accaoumt_current;
                itemR.WithdrawAmount = tixian_current;

                UserProfitLossSummary itemT = new UserProfitLossSummary();
                itemT.BetOrderAmount = allbets_total;
                itemT.BonusAmount = allpayouts_total;
                itemT.NickName = "总合计";
                itemT.PayoffAmount = accaoumt_total;
                itemT.RechargeAmount = chongzhi_total;
                itemT.ReturnPointAmount = guquan_total;
                itemT.RORAmount = accaoumt_total;
                itemT.WithdrawAmount = tixian_total;

                myRecordPager.UserProfitLossSummarys = myUserProfitLossSummarys;
                ViewData["myUserProfitLossSummary_current_page"] = itemR;
                ViewData["myUserProfitLossSummary_total"] = itemT;
                ViewData["myRecordPager"] = myRecordPager;
                ViewData["gamerecord_BeginDate"] = fromDate;
                ViewData["gamerecord_EndDate"] = toDate;
                ViewData["gamerecord_Hierarchy"] = string.Format("&lt;a user_name=&#39;{0}&#39; page_index =&#39;{1}&#39; class =&#39;GetDataByPage&#39; href=&#39;javascript:&#39;&gt;本级&lt;/a&gt; &gt; 盈亏报表", ((paul.services.servermain)slv).GetUser().user_id, pageIndex);
                ViewData["gamerecord_username"] = ((paul.services.servermain)slv).GetUser().user_id;

                return View();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return null;
            }
        }

    }
}
