/*
 * MVC controller that sends a logged-in user into PT games. ptPlayForward loads the user's row by
 * session token. When the user has no pt_user_id yet, it makes sure the parent account (user_up)
 * has a PT admin account, creates a PT player under it, stores the player with an encrypted
 * password and, if AG is shown, sets up an AG account. It then redirects to PT_PLAY_URL with the
 * encrypted account name, password and a sign from PTClient. loadPTPlays writes a paged JSON game
 * list, and loadPTUserBetReport writes the player's bets for a date range as rows/total JSON.
 * Error paths write a script that alerts and closes the window.
 */
using System;
using paul.services;
using paul.ag;
using ClsDatabase;
using System.Configuration;
using SSCMobile.Controllers;
using System.Web.Mvc;
using TalviDor.Attribute;
using config;
using ssc.system;
using log4net;
using System.Reflection;

namespace TalviDor.Controllers
{
    public class PTController: CaiController
    {
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ActionResult Index()
        {
            return View();
        }
        /// <summary>
        /// Identity passed to every PTClient call in this controller.
        /// </summary>
        private static string SENDPTAPISIGN = "pt-api@mail.example";
        public ActionResult ptPlayForward()
        {
            try
            {
                string vUserToken = CSession.GetToken(this);
                if (string.IsNullOrEmpty(vUserToken))
                {
                    this.Response.Write("<script>alert('请重新登录!'); window.close();</script>");
                    return null;
                }
               
                // Passed to both the admin creation and the player creation below.
                string vPTExpandEntity = ssc.system.CSettting.getSetting("PT_EXPAND_ENTITY",false);
                CDBUser dbUser = new CDBUser();
                var dvUser = dbUser.GetDataViewBytoken(vUserToken);
                if (null != dvUser && dvUser.Table.Rows.Count > 0)
                {
                    var userRow = dvUser.Table.Rows[0];
                    string pt_user_id = userRow["pt_user_id"].ToString();
                    string pt_pwd = userRow["pt_pwd"].ToString();
                    string vUser_Id = userRow["user_id"].ToString();
                    string vUser_up = userRow["user_up"].ToString();
                    string vUser_type = userRow["user_type"].ToString();
                    paul.PTApi.PTClient client = new paul.PTApi.PTClient();
                    // The sign is fetched before any account work. An empty sign stops with code
                    // 101, so nothing is created remotely without it.
                    string sign = client.getSign(SENDPTAPISIGN);
                    // Both keys come from the config file. LOGIN_USER_KEY encrypts the PT account
                    // name for the URL, and LOGIN_PWD_KEY encrypts the PT password before it is
                    // stored. A missing key throws here and ends in the catch block's generic
                    // alert.
                    string vCode = System.Configuration.ConfigurationManager.AppSettings["LOGIN_USER_KEY"].ToString();
                    string vKey = System.Configuration.ConfigurationManager.AppSettings["LOGIN_PWD_KEY"].ToString();

                    if (string.IsNullOrEmpty(sign))
                    {
                        Response.Write("<script>alert('获取远程数据失败!请重新打开游戏.101'); window.close();</script>");
                        return null;
                    }

                    // An empty pt_user_id means the user has no PT account yet. This branch
                    // creates and saves one, so later visits go straight to the redirect.
                    if (string.IsNullOrEmpty(pt_user_id))
                    {

                        //检查是否有管理员账户
                        string BBIN_TAG = ssc.system.CSettting.getSetting("BBIN_TAG");
                        // The parent's row is read by user_up. If that lookup returns no rows,
                        // Rows[0] throws and the catch block shows the generic alert.
                        string vAdminPtAccount = dbUser.GetDataViewByUser_Id(vUser_up).Table.Rows[0]["pt_user_id"].ToString();
                        // A parent without a PT account gets one built by createLocalPTAccount and
                        // registered remotely with createAdmin. The reply must contain
                        // "successfully", or the request stops with code 102 before syncProxy
                        // runs.
                        if(string.IsNullOrEmpty(vAdminPtAccount))
                        {
                            paul.PTApi.PTAccount ptAccount = paul.PTApi.PTUtil.createLocalPTAccount(BBIN_TAG, vUser_up);
                            vAdminPtAccount = ptAccount.ptName;
                            string vPtPwd = ptAccount.ptPwd;
                            //创建PT管理员账户
                            string vResult = client.createAdmin(SENDPTAPISIGN, vAdminPtAccount,vPTExpandEntity, vPtPwd);
                            if(string.IsNullOrEmpty(vResult) || vResult.IndexOf("successfully") <0)
                            {
                                Response.Write("<script>alert('获取远程数据失败!请重新打开游戏.102'); window.close();</script>");
                                return null;
                            }
                            
                            //同步管理员到服务端
                            paul.PTApi.PTUtil.syncProxy(vUser_up, vAdminPtAccount, vPtPwd);

                        }
                       
                        //创建PT玩家

                        //生成免转账号
                        pt_user_id = BBIN_TAG + paul.BBINAPI.CBBINAPIUtil.GetAKey(4).ToUpper() + paul.BBINAPI.PinYinConverter.Get(vUser_Id).ToUpper();

                        // The name built just above from BBIN_TAG, GetAKey(4) and PinYinConverter
                        // applied to the user id is sent to createPTPlayer. The name actually kept
                        // is the one returned in playEntity.playername.
                        paul.PTApi.PTCreatePlayerEntity playEntity = client.createPTPlayer(SENDPTAPISIGN, pt_user_id, vAdminPtAccount, vPTExpandEntity);
                        // A null reply stops with code 103, and nothing is saved locally.
                        if(null ==playEntity)
                        {
                            Response.Write("<script>alert('获取远程数据失败!请重新打开游戏.103'); window.close();</script>");
                            return null;
                        }
                        pt_user_id = playEntity.playername;


                        // The remote password is kept only in encrypted form. That encrypted text
                        // is also what goes into the play URL, both here and for existing users
                        // read from their row.
                        pt_pwd = StringUtil.encrypt(playEntity.password, vKey);
                        dbUser.createPTUser(vUser_Id, pt_user_id, pt_pwd);
                        log.Info("创建PT用户成功:" + pt_user_id);

                        string vShowAG = ssc.system.CSettting.getSetting("SHOW_AG");
                        // AG setup runs only when SHOW_AG is the text true in any letter case, and
                        // only at the moment the PT account is created.
                        if (!string.IsNullOrEmpty(vShowAG) && ("true".Equals(vShowAG.ToLower())))
                        {
                            //创建ag账户
                            string agCode = ssc.system.CSettting.getSetting("AG_CODE");
                            paul.ag.agSoapClient agClient = new paul.ag.agSoapClient();
                            agClient.initProxyUser(paul.AGApi.AGClient.AG_REQUEST_KEY, agCode, vUser_Id, vUser_type, vUser_up, "", pt_user_id);

                        }
                    }
                    CDBPT_setting dbPTSetting = new CDBPT_setting();
                    //获取游戏ID
                    string vPTCode = Request["playCode"];
                   
                    // The request's playCode is mapped to a PT game code. The click count rises
                    // only when the mapping exists, and an empty mapping still yields a URL with
                    // an empty ptPlayCode.
                    string playCode = dbPTSetting.loadPTCode4PlayCode(vPTCode);
                    if (!string.IsNullOrEmpty(playCode))
                    {
                        dbPTSetting.addClickCount4PlayCode(vPTCode);
                    }
                    // Encryption happens after saving, so the database keeps the plain account
                    // name and only the URL carries the encrypted one.
                    pt_user_id = StringUtil.encrypt(pt_user_id,vCode);

                    // Resulting shape: PT_PLAY_URL?ptUserId=<encrypted name>&ptUserPwd=<encrypted
                    // password>&sign=<sign>&ptPlayCode=<code>.
                    string url = ssc.system.CSettting.getSetting("PT_PLAY_URL") + "?ptUserId=" + pt_user_id + "&ptUserPwd=" + pt_pwd +"&sign=" + sign +"&ptPlayCode=" + playCode;
                    return Redirect(url);
                }
                else
                {
                    // No user row for the token: the user is asked to log in again and the action
                    // returns null.
                    Response.Write("<script>alert('请重新登录!'); window.close();</script>");
                    
                }
                

            }
            catch (Exception e)
            {
                // Any other failure, including remote calls, parsing and row lookups, ends in this
                // generic alert, which carries no code number.
                log.Error("登录PT游戏失败." + e);
                Response.Write("<script>alert('获取远程数据失败!请重新打开游戏.'); window.close();</script>");
            }
            return null;
        }

        public void loadPTPlays()
        {

            string vMenuCode = Request["menuCode"];
            CDBPT_setting setting = new CDBPT_setting();

            int pageIndex = 1;
            if (!string.IsNullOrEmpty(Request["pageIndex"]))
            {
                pageIndex = int.Parse(Request["pageIndex"]);
            }
            // PT list pages hold 12 games. showAll and the ptNew/ptHot codes behave as in the MG
            // list actions.
            int pageSize = 12;
            if (!string.IsNullOrEmpty(Request["showAll"]))
            {
                pageSize = 10000;
            }

            string vNew = "";
            string vHot = "";
            if (string.IsNullOrEmpty(vMenuCode))
            {
                //首页,直接排序
                vHot = "1";
            }
            else
            {
                if (vMenuCode.Equals("ptNew"))
                {
                    vNew = "1";
                    vMenuCode = "";
                }

                if (vMenuCode.Equals("ptHot"))
                {
                    vHot = "1";
                    vMenuCode = "";
                }
            }

            this.Response.Write(paul.json.JsonHelper.JsonSerializer<PTSettingPage>(setting.loadFrontPTSetting(vMenuCode, vNew, vHot, pageSize, pageIndex)));

        }
        public void loadPTUserBetReport()
        {
            string vUserToken = CSession.GetToken(this);
            if (string.IsNullOrEmpty(vUserToken))
            {
                this.Response.Write("<script>alert('请重新登录!'); window.close();</script>");
                return;
            }

            CDBUser dbUser = new CDBUser();
            var dvUser = dbUser.GetDataViewBytoken(vUserToken);
            if (null == dvUser || dvUser.Table.Rows.Count <= 0)
                return;

            string pt_user_id = dvUser.Table.Rows[0]["pt_user_id"].ToString();
            if (string.IsNullOrEmpty(pt_user_id))
                return;

            paul.PTApi.PTClient client = new paul.PTApi.PTClient();
            string playDateFrom = Request["startDate"];
            string playDateTo = Request["endDate"];
            string Option = "specify";
            // Page defaults to 0 and rows to 20, and both are sent to the remote call as text.
            // Non-numeric page or rows values make int.Parse throw.
            int vPage = 0;
            int vRows = 20;
            if (!string.IsNullOrEmpty(Request["page"]))
            {
                vPage = int.Parse(Request["page"]);
            }

            if (!string.IsNullOrEmpty(Request["rows"]))
            {
                vRows = int.Parse(Request["rows"]);
            }
        
            paul.PTApi.PTUserBetRecords vRecord = client.getPTPlayerBets(SENDPTAPISIGN, Option, playDateFrom, playDateTo, pt_user_id, vPage+"", vRows+"");
            var vResult = vRecord.result;
            // Output is written only when the result is non-empty. With no bets the response stays
            // empty rather than carrying total 0.
            if (vResult != null && vResult.Count > 0)
            {
                var pagination = vRecord.pagination;
                // total comes from the remote pagination count, while rows holds only the
                // requested page.
                string content = paul.json.JsonHelper.JsonSerializer<PTUserBetReportPage>(new PTUserBetReportPage() { total = pagination.totalCount, rows = vResult});
                this.Response.Write(content);
                return;
            }

        }


    }

    /// <summary>
    /// JSON shape written by loadPTUserBetReport: one page of bet rows plus the overall count.
    /// </summary>
    public class PTUserBetReportPage
    {

        public System.Collections.Generic.List<paul.PTApi.PTUserBetData> rows
        {
            get;
            set;

        }
        public int total
        {
            get;
            set;

        }
    }



    /// <summary>
    /// Status and message pair for a PT login reply, optionally with the PT account name and
    /// password.
    /// </summary>
    public class PTLoginResult
    {
        public PTLoginResult()
        { }

        public PTLoginResult(string status, string msg)
        {
            this.msg = msg;
            this.status = status;
        }

        public PTLoginResult(string status, string msg, string ptUserId, string ptPwd)
        {
            this.msg = msg;
            this.status = status;
            this.ptUserId = ptUserId;
            this.ptPwd = ptPwd;
        }

        /// <summary>
        /// 返回结果
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 返回消息
        /// </summary>
        public string msg { get; set; }
        /// <summary>
        /// PT账户
        /// </summary>
        public string ptUserId { get; set; }
        /// <summary>
        /// PT密码
        /// </summary>
        public string ptPwd { get; set; }
    }
}
