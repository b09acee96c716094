/*
 * Serves the mobile lobby page and small AJAX endpoints for a logged-in player, and declares the
 * plain data classes that responses are built from. Each action first reads the session token with
 * CSession.GetToken, and an empty token ends the request early with either the login view or an
 * empty response body. Actions that need player data then create a server object and call Login
 * with that token, reading the user only after the out flag reports success. Page actions fill
 * ViewData and return a view, while the void actions write text or JSON straight to Response. The
 * two static fields are shared by every controller instance and every request in the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using log4net;

using paul.json;
using paul.services;
using paul.user;
using Utity.Common;
using TalviDor.Models;
using TalviDor.Controllers;
using System.Text;
using System.Data;
using System.Runtime.Serialization.Json;
using System.Web;
using Newtonsoft.Json;
using paul;
using System.Data.SqlClient;
using ClsDatabase;
using SSCMobile.Models;

namespace SSCMobile.Controllers
{
    public partial class homeController : CaiController
    {
        /// <summary>
        /// Created once per type; GetCurrentMethod().DeclaringType resolves to homeController
        /// during type initialization, so log entries carry this controller's name.
        /// </summary>
        public static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region 页面

        /// <summary>
        /// Process-wide table shared across requests. Hashtable.Synchronized locks each single read
        /// or write, but a read followed by a write is not atomic and needs a lock on SyncRoot.
        /// </summary>
        public static System.Collections.Hashtable ht_bet_last_time = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());

        /// <summary>
        /// Static and writable, so a change made during one request affects every later request.
        /// </summary>
        public static int Pagecount=10;

        /// <summary>
        /// Builds the game lobby in a fixed order: token check, feature switch, login, user model,
        /// then menu. The first two checks return before any login call is made.
        /// </summary>
        public ActionResult MGIndex()
        {
            string token = CSession.GetToken(this);

            if (string.IsNullOrEmpty(token))
            {
                return View("login");
            }
            else
            {
                // With SHOW_PT off, the script tag is written into the response before the view
                // renders, so the alert comes ahead of the GameIndex markup and no login is
                // attempted.
                if(ClsAppSetting.SHOW_PT == false)
                {
                    Response.Write(@"<script>alert('即将开启.')</script>");

                    return View("GameIndex");
                }

                serverUser_sub server = new serverUser_sub();
                bool is_OK = false;
                // Login reports its outcome only through is_OK, so GetUser below is reached only
                // once the flag is true.
                server.Login(token, out is_OK);
                if (!is_OK)
                {
                    return View("login");
                }

                paul.user.userClass user = server.GetUser();
                // The balance is the user_money text parsed to double, and the frozen amount comes
                // from mone_dongjie. Available is their difference, so 100 and 30 give 70, and
                // nothing here stops it from going negative.
                usermodel userModel = new usermodel();
                userModel.user_id = user.user_id;
                userModel.user_type = user.user_type;
                userModel.FreezePoint = user.mone_dongjie();
                userModel.GamePoint = Utity.Common.CUtil.string2double(user.getUserInfo("user_money"));
                userModel.AvailablePoint = userModel.GamePoint - userModel.FreezePoint;//可用金额：游戏余额-冻结金额

                userModel.bank_name = user.getUserInfo("bank_name");
                // Bank holder and account number pass through CStaticUtitl formatting, so the view
                // never receives the raw values; bank_name is passed unchanged.
                userModel.bank_user = CStaticUtitl.FormatBank_user(user.getUserInfo("bank_user"));
                userModel.bank_number = CStaticUtitl.FormatBank_Number(user.getUserInfo("bank_number"));

                // The id, the type and the user number are each encrypted with
                // SafeClass.default_key, with type and number converted to strings first.
                userModel.encryt_user_id = ssc.system.SafeClass.Encrypt(user.user_id, ssc.system.SafeClass.default_key);
                userModel.encryt_user_type = ssc.system.SafeClass.Encrypt(user.user_type.ToString(), ssc.system.SafeClass.default_key);
                userModel.encryt_user_number = ssc.system.SafeClass.Encrypt(user.user_number.ToString(), ssc.system.SafeClass.default_key);

                // The payment type is derived from the bank name, and the display name reuses that
                // same bank name.
                userModel.userPaymentType = CMobileUtil.GetbankInfoPayType(userModel.bank_name);
                userModel.userPaymentTypeName = userModel.bank_name;
                ViewData["user"] = userModel;

                //菜单
                DataTable menuTable = new CDBMG_menu().loadAllMGMenu();
                List<MGMenuView> menuList = new List<MGMenuView>();

                // The two fixed entries always lead the menu, followed by database rows in table
                // order. When loadAllMGMenu returns null, the menu holds only these two.
                MGMenuView pt_new = new MGMenuView();
                pt_new.menuCode = "ptNew";
                pt_new.menuName = "最新游戏";
                menuList.Add(pt_new);

                MGMenuView pt_hot = new MGMenuView();
                pt_hot.menuCode = "ptHot";
                pt_hot.menuName = "最热游戏";
                menuList.Add(pt_hot);

                if (menuTable != null)
                {
                    foreach (DataRow dr in menuTable.Rows)
                    {
                        MGMenuView menu = new MGMenuView();
                        menu.menuCode = dr["mg_menu_code"].ToString();
                        menu.menuName = dr["mg_menu_name"].ToString();
                        menuList.Add(menu);
                    }
                }
                ViewData["MGMenus"] = menuList;

                return View("MGIndex");
            }
        }

        /// <summary>
        /// Writes the time text from CCommonFunctions; with no token the response body stays empty.
        /// </summary>
        public void getTime()
        {
            if (string.IsNullOrEmpty(CSession.GetToken(this)) == true)
            {
                return;
            }

            CCommonFunctions tempCommonFunction = new CCommonFunctions();
            Response.Write(tempCommonFunction.getTime("1"));
        }
        /// <summary>
        /// Unlike getTime, this needs a successful Login, because the logged-in user's server_zone
        /// selects which result is returned.
        /// </summary>
        public void getLastPrize()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {

                return;
            }
            else
            {
                serverLottery server = new serverLottery();
                bool is_OK = false;
                server.Login(token, out is_OK);
                if (!is_OK)
                {
                    return;
                }

                CCommonFunctions tempCommonFunction = new CCommonFunctions();
                Response.Write(tempCommonFunction.getLastPrize(server.GetUser().server_zone));
            }
        }

        /// <summary>
        /// Writes the PCEGG lottery rates for the user's lottery_pan as a JSON list. When the view
        /// is null or has no rows, nothing is written, so the caller receives an empty body rather
        /// than an empty array.
        /// </summary>
        public void LoadLucky28Rates()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {

                return;
            }
            else
            {
                serverLottery server = new serverLottery();
                bool is_OK = false;
                server.Login(token, out is_OK);
                if (!is_OK)
                {
                    return;
                }

                CDBlottery_setting db = new CDBlottery_setting();
                DataView view = db.GetByLottery_class((int)BraveNo.Entity.LotteryClass.PCEGG, server.GetUser().lottery_pan);

                if (view != null && view.Table.Rows.Count > 0)
                {
                    List<WebJsonObject> jsons = new List<WebJsonObject>();

                    foreach (DataRow row in view.Table.Rows)
                    {
                        WebJsonObject json = new WebJsonObject();

                        // Each row maps bet_id, bet_name and bet_peilv to code, name and value,
                        // all copied as text through ToString.
                        json.webCode = row["bet_id"].ToString();
                        json.webName = row["bet_name"].ToString();
                        json.webValue = row["bet_peilv"].ToString();
                        jsons.Add(json);
                    }

                    string json_str = JsonHelper.JsonSerializer<List<WebJsonObject>>(jsons);
                    Response.Write(json_str);
                }
            }
        }

        /// <summary>
        /// Returns diagnostic JSON with the user agent, a browser label, the resolved client IP and
        /// whichever proxy-related server variables are present.
        /// </summary>
        public ActionResult GetIP()
        { 
            // UserAgent is null for requests that send no User-Agent header; it is read as empty.
            string agent = HttpContext.Request.UserAgent ?? "";
            string browser = "";
            // Edge is detected from the lower-cased agent, and the label is "Edge" plus the text
            // after the marker. For example, "... Edge/18.1" gives "Edge18.1", and any letters in
            // the version come out lower-cased.
            if (agent.ToLower().IndexOf("edge/") > -1)
            {
                string strKey = "edge";
                int index = agent.ToLower().IndexOf(strKey);
                string ver = agent.ToLower().Substring(index + strKey.Length + 1);
                browser = "Edge" + ver;
            }
            else
            {
                // Any other agent uses the name from ASP.NET browser capabilities.
                browser = this.HttpContext.Request.Browser.Browser;
            }
            
            // The order of this array decides the order in which the variables appear in the
            // output string.
            string[] usefulProperties = new[] { "HTTP_CLIENT_IP", "HTTP_X_FORWARDED_FOR", "HTTP_X_FORWARDED", "HTTP_X_CLUSTER_CLIENT_IP", "HTTP_FORWARDED_FOR", "HTTP_FORWARDED", "REMOTE_ADDR", "HTTP_VIA" };

            StringBuilder resultBuilder = new StringBuilder();

            var headers = this.Request.ServerVariables;

            // Only variables present on the request are kept. Each is appended as NAME=value
            // followed by a comma, so REMOTE_ADDR and HTTP_VIA give "REMOTE_ADDR=a,HTTP_VIA=b,",
            // and none present gives an empty string.
            foreach (var usefulProperty in usefulProperties.Where(parameter => headers.AllKeys.Contains(parameter)))
            {
                resultBuilder.AppendFormat("{0}={1},", usefulProperty, headers[usefulProperty]);
            }

            // The ip field comes from CIP.GetRealIp, separately from the list above. AllowGet is
            // needed because MVC's Json result refuses GET requests by default.
            return Json(new { ua = agent, os = browser, ip = CIP.GetRealIp(Request), availableHeaders = resultBuilder.ToString() }, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }

    #region Services

    /// <summary>
    /// 开奖时间表、当前奖期Json
    /// </summary>
    public class GetScheduleAndIssueNumber_Json_home
    {
        //当前奖期
        public string issue_number;
        //开奖时间
        public string lottery_time;
        //取得开奖结果时间
        public string lottery_get_time;
        public double differ;
        //增加小时
        public int advance;

        //上一期开奖期号
        public string preIssueNumber;
        //上一期开奖号码
        public string preBonusNumber;
        //本次开奖时间表,格式[first_time,end_time,interval_time;....]
        public List<Lottery_Info> infoList;
    }

    /// <summary>
    /// 充值提交信息
    /// </summary>
    public class RechargeSubmit_Json_home
    {
        public int IsSuccess; //0：提交失败 1：提交成功
        public string Tip;
        public string OrderNo;
        public string RechargeAmount; //存款金额
        public string AccName; //收款人真实姓名
        public string AccNo; //收款人账号
        public string pay_url;  // 扫码充值
    }

    /// <summary>
    /// One draw record, holding the issue number and order, the drawn numbers and their times, plus
    /// a numeric Status and Exception text.
    /// </summary>
    public class HistoryBonusNums
    {
        public int Id;
        public string LotteryId;
        public int IssueOrder;
        public string IssueNumber;
        public string BonusNumber;
        public DateTime BonusDateTime;
        public DateTime DateInserted;
        public int Status;
        public string Exception;
    }

    /// <summary>
    /// 开奖时间表、当前奖期Json
    /// </summary>
    public class GetScheduleAndIssueNumber_Json
    {
        //当前奖期
        public string issue_number;
        //开奖时间
        public string lottery_time;
        //取得开奖结果时间
        public string lottery_get_time;
        public double differ;
        //增加小时
        public int advance;
    }

    /// <summary>
    /// 投注列表
    /// </summary>
    public class bettingList_Json
    {
        /// <summary>
        /// Starts as an empty list, so a new instance can be added to at once and serializes as an
        /// empty list rather than null.
        /// </summary>
        public List<betting_Json> myJson = new List<betting_Json>();
    }

    /// <summary>
    /// 投注对象
    /// </summary>
    public class betting_Json
    {
        //玩法ID
        public string playModel;
        //总投注注数
        public string totalBetting;
        //注单价
        public string unitPrice;
        //投注号码
        public string selNums;
    }

    /// <summary>
    /// 投注对象
    /// </summary>
    public class betting_Json_home
    {
        //玩法ID
        public string ruleId;
        //总投注注数
        public string totalBetting;
        //注单价
        public string unitPrice;
        //投注类型 2：元 3：角 4：分 5：厘
        public string betTypeId;
        //投注号码
        public string selNums;
    }

    /// <summary>
    /// One chase entry, pairing an issue number with the bet multiplier for that issue.
    /// </summary>
    public class traceItem {
        //奖期
        public string issueNumber;
        //倍数
        public int times;
    }

    /// <summary>
    /// 用户消息详细信息
    /// </summary>
    public class UseInfo_Json
    {
        /// <summary>
        /// 余额
        /// </summary>
        public decimal GamePoint;

        /// <summary>
        /// 可用分数
        /// </summary>
        public decimal AvailablePoint;

        /// <summary>
        /// 冻结分数
        /// </summary>
        public decimal FreezePoint;
    }


    /// <summary>
    /// 用户消息详细信息
    /// </summary>
    public class InfoList_Json
    {
        /// <summary>
        /// 用户消息详细信息
        /// </summary>
        public List<Key_Json> infoList;

        /// <summary>
        /// 余额 可用余额 冻结金额
        /// </summary>
        public UseInfo_Json useInfo;
    }

    /// <summary>
    /// 余额 可用余额 冻结金额
    /// </summary>
    public class GamePointData_Json_home
    {
        /// <summary>
        /// 余额
        /// </summary>
        public decimal GamePoint;

        /// <summary>
        /// 可用分数
        /// </summary>
        public decimal AvailablePoint;

        /// <summary>
        /// 冻结分数
        /// </summary>
        public decimal FreezePoint;
    }

    /// <summary>
    /// 账目统计报表
    /// </summary>
    public class ReportData_Json
    {
        //用户名
        public string UserName;
        //账号类型
        public string userTypeName;
        //存款
        public string Recharge;
        //取款
        public string Withdraw;
        //下注
        public string Betmoney;
        //赠送金额
        public string Givingmoney;
        //=存款-取款-下注+派奖
        public string Moneyaction;
        //返点金额
        public string Returnpoint;
        //总代返点
        public string GroupReturnpoint;
    }

    /// <summary>
    /// 资金订单
    /// </summary>
    public class MoneyOrderData_Json
    {
        //用户名
        public string UserName;
        //订单号
        public string OrderID;
        //账目类型
        public string MoneyType;
        //订单日期
        public string TransactionTime;
        //金额变化
        public string MoneyAction;
        //变更之前金额
        public string BeforeBalance;
        //变更之后金额
        public string AfterBalance;
        //详细说明
        public string Detail;
        //订单状态
        public string Status;
    }

    /// <summary>
    /// Flat profile record. uermoney and allmoney are double while the three point fields are
    /// decimal, so moving values between them needs an explicit conversion.
    /// </summary>
    public class UseInfo_Json_home
    {
        public int Id;
        public string username;
        public double uermoney;
        public double allmoney;
        public string UserType;
        public string UserPassword;
        public string FundPassword;
        /// <summary>
        /// 余额
        /// </summary>
        public decimal GamePoint;

        /// <summary>
        /// 可用余额
        /// </summary>
        public decimal AvailablePoint;

        /// <summary>
        /// 冻结金额
        /// </summary>
        public decimal FreezePoint;
        public string NickName;
        public int Pid;
        public double ReturnPoint;
        public int Activated;
        public string Email;
        public string Phone;
        public string RealName;
        public string Address;
        public string Token;
        public string LastLogonTime;
        public string SortOrder;
        public string LastOnlineTime;
        public string Hierarchy;

        public string RegistedDateTime;

        public int UserLevel;

        public string MD5UserName;

        public int SocketInfo;

        public string DateInserted;

        public string DateModified;

        public string CreatedUser;

        public string UpdatedUser;

        public string LastLoginIp;

        public int VerifyCode;
    }

    /// <summary>
    /// One bet order row. EncodeId sits alongside the plain Id, and money fields are decimal while
    /// dates are kept as strings.
    /// </summary>
    public class BetOrderRecord_Json_home
    {
        public int RowNumber;

        public string BetContent;

        public string BetAllContent;

        public string InsertDate;

        public string UserName;

        public string UserType;

        public string RuleName;

        public string LotteryName;

        public string Id;

        public int Uid;

        public int LotteryId;

        public string IssueNumber;

        public string BetRuleId;

        /// <summary>
        /// 投注方式（2元 3角 4分 5厘）
        /// </summary>
        public int BetMode;

        public decimal BetUnitPrice;

        public decimal UnitPaymentPrice;

        /// <summary>
        /// 是否返送金额
        /// </summary>
        public decimal ReturnPoint;

        public string OrderDate;

        /// <summary>
        /// 站点订单状态：0：未开奖 1：已开奖 2：已撤单 3：已删除
        /// </summary>
        public int OrderStatus;

        public int TotalBet;
        public string OrderGuid;

        /// <summary>
        /// 开奖数量
        /// </summary>
        public int BonusTotalNumber;

        public string Description;

        /// <summary>
        /// 盈利总额
        /// </summary>
        public decimal profit;

        /// <summary>
        /// 开奖开始
        /// </summary>
        public string hasRunLottery;

        /// <summary>
        /// 奖金总额派奖金额
        /// </summary>
        public decimal BonusMoney;

        public string EncodeId;
    }

    /// <summary>
    /// Result envelope with an error number and message. Entity is typed object, so any payload
    /// fits, and a serializer writes it according to its runtime type.
    /// </summary>
    public class SubmitRegiestResult
    {
        public int ErrNum;
        public string Message;
        public string ReturnContent;
        public object Entity;
    }

    /// <summary>
    /// Uses auto-properties where the other classes use public fields, so serializers or binders
    /// that read only fields or only properties treat the two styles differently.
    /// </summary>
    public class CurrentIssue
    {
        public int time {
            get;
            set;
        }

        public string issue {
            get;
            set;
        }
    }

    /// <summary>
    /// Pairs a user id with an amount, with both kept as strings.
    /// </summary>
    public class MMCHistoryRecord
    {
        public string userId;
        public string money;
    }

    #endregion
}
