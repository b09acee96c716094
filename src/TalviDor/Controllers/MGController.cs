/*
 * MVC controller for the MG game area. MGPlayForward redirects a logged-in user to a launch URL
 * obtained from MGClient. loadMGPlays and loadMGMobilePlays page the CDBMG_setting game list, as
 * JSON for the Flash set or as view data for the html5 set. loadMGUserBetReport checks the session
 * token and looks up the user's pt_user_id. The request fields menuCode, pageIndex and showAll
 * pick the page, and the menu codes ptNew and ptHot become new or hot flags instead of menu
 * filters. MGUserBetReportPage and MGLoginResult are plain data holders.
 */
using ssc.system;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using log4net;
using System.Reflection;
using paul.services;
using paul.ag;
using ClsDatabase;
using paul.MGApi;
using TalviDor.Attribute;

namespace TalviDor.Controllers
{
    public class MGController : SSCMobile.Controllers.CaiController
    {
        /// <summary>
        /// One static logger, named after the declaring controller type.
        /// </summary>
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public ActionResult Index()
        {
            return View();
        }
        public ActionResult MGPlayForward()
        {
            try
            {
                string vMGExpandEntity =CSettting.getSetting("MG_EXPAND_ENTITY",false);
                string vUserToken = SSCMobile.Controllers.CSession.GetToken(this);
                // Without a session token the popup is told to close. Returning null makes MVC
                // send only the script already written to the response.
                if (string.IsNullOrEmpty(vUserToken))
                {
                    this.Response.Write("<script>alert('请重新登录!'); window.close();</script>");
                    return null;
                }
                paul.MGApi.MGClient mgClient = new paul.MGApi.MGClient();
                // Defaults apply when the field is absent. A present but non-numeric Item_ID or
                // App_ID becomes 0, because int.TryParse writes 0 on failure. Example: no Item_ID
                // keeps 1001, while Item_ID=abc gives 0.
                int applicationID = 1001;
                string langCode = "en";
                int itemID = 1001;
                if (Request["Item_ID"] != null)
                {
                    int.TryParse(Request["Item_ID"],out itemID);
                }
                if (Request["App_ID"] != null)
                {
                    int.TryParse(Request["App_ID"], out applicationID);
                }

                // The session token is passed together with the application, language and item IDs
                // to get the launch URL.
                string url = mgClient.GetLaunchGameUrlWithExtRef(vUserToken, applicationID, langCode, itemID);


                return Redirect(url);
            }
            catch (Exception e)
            {
                // Failures are only logged. The action then returns null, so the client gets an
                // empty response.
                log.Error("登录MG游戏失败" + e);
            }
            return null;
        }
        /// <summary>
        /// 加载PC版的MG游戏
        /// </summary>
        public void loadMGPlays()
        {

            // Writes the JSON straight to the response instead of returning an ActionResult.
            string vMenuCode = Request["menuCode"];
            CDBMG_setting setting = new CDBMG_setting();

            int pageIndex = 1;
            if (!string.IsNullOrEmpty(Request["pageIndex"]))
            {
                // A non-numeric pageIndex makes int.Parse throw a FormatException.
                pageIndex = int.Parse(Request["pageIndex"]);
            }
            // A showAll field with any non-empty value raises the page size to 10000, so one page
            // holds the whole list.
            int pageSize = 24;
            if (!string.IsNullOrEmpty(Request["showAll"]))
            {
                pageSize = 10000;
            }

            string vNew = "";
            string vHot = "";
            // With no menu code, the hot flag is requested with no menu filter.
            if (string.IsNullOrEmpty(vMenuCode))
            {
                //首页,直接排序
                vHot = "1";
            }
            else
            {
                // ptNew and ptHot act as pseudo-menus: each sets its flag and clears the menu
                // code. For example, ptNew gives new=1 with an empty menu code, and the ptHot
                // check below then cannot match.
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

            // The first argument selects the Flash game set. loadMGMobilePlays passes html5
            // instead.
            this.Response.Write(paul.json.JsonHelper.JsonSerializer<MGSettingPage>(setting.loadFrontMGSetting("Flash",vMenuCode, vNew,vHot, pageSize, pageIndex)));

        }

        /// <summary>
        /// 加载手机版的MG游戏
        /// </summary>
        public ActionResult loadMGMobilePlays()
        {
            // Same paging and menu rules as loadMGPlays, but with the html5 set, and the page goes
            // to the view through ViewData["page"] instead of as JSON.
            string vMenuCode = Request["menuCode"];
            CDBMG_setting setting = new CDBMG_setting();

            int pageIndex = 1;
            if (!string.IsNullOrEmpty(Request["pageIndex"]))
            {
                pageIndex = int.Parse(Request["pageIndex"]);
            }
            int pageSize = 24;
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
             var page = setting.loadFrontMGSetting("html5",vMenuCode, vNew, vHot, pageSize, pageIndex);


            ViewData["page"] = page;
            return View();
        }

        public void loadMGUserBetReport()
        {
            string vUserToken = SSCMobile.Controllers.CSession.GetToken(this);
            if (string.IsNullOrEmpty(vUserToken))
            {
                this.Response.Write("<script>alert('请重新登录!'); window.close();</script>");
                return;
            }

            CDBUser dbUser = new CDBUser();
            var dvUser = dbUser.GetDataViewBytoken(vUserToken);
            // A missing user row, or an empty pt_user_id below, ends the request with an empty
            // response.
            if (null == dvUser || dvUser.Table.Rows.Count <= 0)
                return;

            string pt_user_id = dvUser.Table.Rows[0]["pt_user_id"].ToString();
            if (string.IsNullOrEmpty(pt_user_id))
                return;

            return;

        }
    }

    /// <summary>
    /// Paged report shape: rows for the current page and total for the overall count.
    /// </summary>
    public class MGUserBetReportPage
    {

        public System.Collections.Generic.List<paul.MGApi.MGUserBetData> rows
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
    /// Status and message pair for a game login reply, optionally carrying the PT account name and
    /// password.
    /// </summary>
    public class MGLoginResult
    {
        public MGLoginResult()
        { }

        public MGLoginResult(string status, string msg)
        {
            this.msg = msg;
            this.status = status;
        }

        public MGLoginResult(string status, string msg, string ptUserId, string ptPwd)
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
