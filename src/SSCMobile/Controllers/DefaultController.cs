/*
 * Serves the site's landing and content pages, mostly by reading database tables into view models
 * and passing them to views through ViewData. Index sends mobile user agents to /login and, when
 * the SHOW_NAVICATE_PAGE setting says so, everyone else to /home. Otherwise it builds the
 * server-line list and, when ClsAppSetting.SHOW_PT is on, a hot-item list. Register, Slots,
 * Activities and About each fill one or two ViewData entries; the other actions only return their
 * view.
 */
using ClsDatabase;
using TalviDor.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Data;
using Utity;
using log4net;
using SSCMobile.Models;

using BraveNo.Entity;
namespace SSCMobile.Controllers
{
    public class DefaultController : CaiController
    {
        public ActionResult Index()
        {
            // Checked first, so mobile agents, including those with no User-Agent, never reach the
            // settings or database reads below.
            if (CMobileUtil.IsWap(Request))
            {
                //跳转到WAP版
                Response.Redirect("/login");

                // The redirect is already on the response, so no view is rendered.
                return null;
            }

            string showNavicatePage = new ClsDatabase.CDBSystem_config().GetInfo("SHOW_NAVICATE_PAGE");
            // An empty or missing setting shows the page. bool.TryParse sets isShow to false for
            // any value it rejects, so only "true" in any letter case keeps visitors here; "false"
            // or "yes" redirects to /home.
            if (!string.IsNullOrEmpty(showNavicatePage))
            {
                bool isShow = true;
                bool.TryParse(showNavicatePage, out isShow);
                if (!isShow)
                {
                    //跳转到首页
                    Response.Redirect("/home");
                    return null;
                }
            }

            DataTable dt = new CDBServicesIP().GetAll();
            string imgs = "";
            string domainName = "";
            StringBuilder imgBuilder = new StringBuilder();
            StringBuilder domainBuilder = new StringBuilder();
            int index = 1;

            List<MServicesIP> sipList = new List<MServicesIP>();
            // Each address is given a trailing "/" if it lacks one and yields three outputs in row
            // order: an MServicesIP line, a double-quoted loading-image URL and a double-quoted
            // 1-based index. For rows "a" and "b/", arydomain becomes "1","2" with the quotes
            // included, and aryimg holds a/images/base_loading.gif and b/images/base_loading.gif,
            // each quoted and comma-joined.
            foreach (DataRow row in dt.Rows)
            {
                MServicesIP sip = new MServicesIP();
                string address = "";
                if (row["address"].ToString().EndsWith("/"))
                {
                    address = row["address"].ToString();
                }
                else
                {
                    address = row["address"].ToString() + "/";
                }
                imgBuilder.Append("\"" + address + "images/base_loading.gif\",");
                domainBuilder.Append("\"" + index + "\",");
                index++;
                sip.line = address;
                sipList.Add(sip);
            }
            // Trimming drops the trailing comma; with no rows, both strings and the list are
            // empty.
            imgs = imgBuilder.ToString().Trim(",".ToCharArray());
            domainName = domainBuilder.ToString().Trim(",".ToCharArray());
            ViewData["MServicesIP_list"] = sipList;
            ViewData["arydomain"] = domainName;
            ViewData["aryimg"] = imgs;

            if (ClsAppSetting.SHOW_PT)
            {
                // Passes 8 to loadPTHot; each returned row becomes a Pt_setting_model with every
                // column copied as a string.
                DataTable pt_dt = new CDBPT_setting().loadPTHot(8);
                List<Pt_setting_model> pmList = new List<Pt_setting_model>();
                foreach (DataRow row in pt_dt.Rows)
                {
                    Pt_setting_model pm = new Pt_setting_model();
                    pm.pt_id = row["pt_id"].ToString();
                    pm.pt_code = row["pt_code"].ToString();
                    pm.pt_url = row["pt_url"].ToString();
                    pm.pt_name = row["pt_name"].ToString();
                    pm.pt_language = row["pt_language"].ToString();
                    pm.pt_menu_code = row["pt_menu_code"].ToString();
                    pm.play_code = row["play_code"].ToString();
                    pm.play_name = row["play_name"].ToString();
                    pm.is_new = row["is_new"].ToString();
                    pm.is_hot = row["is_hot"].ToString();
                    pm.status = row["status"].ToString();
                    pm.pt_sort = row["pt_sort"].ToString();
                    pm.pt_sort = row["pt_sort"].ToString();
                    pm.click_count = row["click_count"].ToString();
                    pmList.Add(pm);
                }
                ViewData["myList"] = pmList;
            }
            return View();
        }
        //渲染注册视图
        public ActionResult Register()
        {
            // A missing or empty intr parameter falls back to "10214" for userUpId; any other
            // value reaches the view as given.
            if (string.IsNullOrEmpty(Request["intr"]))
            {
                ViewData["userUpId"] = "10214";
            }
            else
            {
                ViewData["userUpId"] = Request["intr"];
            }
            return View();
        }

        public ActionResult Slots()
        {
            DataTable menuDt = new CDBPT_menu().loadAllPTMenu();
            List<PTMenuView> ptmList = new List<PTMenuView>();
            // A null menu table leaves PTMenus as an empty list.
            if (menuDt != null)
            {
                foreach (DataRow row in menuDt.Rows)
                {
                    PTMenuView ptm = new PTMenuView();
                    ptm.menuCode = row["pt_menu_code"].ToString();
                    ptm.menuName = row["pt_menu_name"].ToString();
                    ptmList.Add(ptm);
                }
            }


            ViewData["PTMenus"] = ptmList;

            // Same column-to-model copy as in Index, but for every row LoadAll returns.
            DataTable dt = new CDBPT_setting().LoadAll();
            List<Pt_setting_model> pmList = new List<Pt_setting_model>();
            foreach (DataRow row in dt.Rows)
            {
                Pt_setting_model pm = new Pt_setting_model();
                pm.pt_id = row["pt_id"].ToString();
                pm.pt_code = row["pt_code"].ToString();
                pm.pt_url = row["pt_url"].ToString();
                pm.pt_name = row["pt_name"].ToString();
                pm.pt_language = row["pt_language"].ToString();
                pm.pt_menu_code = row["pt_menu_code"].ToString();
                pm.play_code = row["play_code"].ToString();
                pm.play_name = row["play_name"].ToString();
                pm.is_new = row["is_new"].ToString();
                pm.is_hot = row["is_hot"].ToString();
                pm.status = row["status"].ToString();
                pm.pt_sort = row["pt_sort"].ToString();
                pm.pt_sort = row["pt_sort"].ToString();
                pm.click_count = row["click_count"].ToString();
                pmList.Add(pm);
            }
            ViewData["myList"] = pmList;
            return View();
        }

        public ActionResult Download()
        {
            return View();
        }

        public ActionResult Entertainment()
        {
            return View();
        }

        //幸运活动
        public ActionResult Activities()
        {
            DataTable dt = new CDBLucky_activity().loadAllActivity();
            List<LuckyActivity> laList = new List<LuckyActivity>();
            // A null or empty table still gives the view an empty list.
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    LuckyActivity la = new LuckyActivity();
                    la.titleImageUrl = row["title_image_url"].ToString();
                    la.contentImageUrl = row["content_image_url"].ToString();
                    la.forwardUrl = row["forward_url"].ToString();
                    laList.Add(la);
                }
            }
            ViewData["LuckyActivities"] = laList;
            return View();
        }

        //关于我们
        public ActionResult About()
        {

            string code = Request["code"];
            // Defaults to the "aboutUs" code. When no row matches, the view gets a SystemAbout
            // whose fields were never set.
            if (string.IsNullOrEmpty(code))
            {
                code = "aboutUs";
            }
            DataRow row = new CDBSystem_about().getSystemAbout4Code(code);
            SystemAbout about = new SystemAbout();
            if (row != null)
            {
                about.id = row["id"].ToString();
                about.code = row["code"].ToString();
                about.title = row["title"].ToString();
                about.content = row["content"].ToString();
            }
            ViewData["systemAbout"] = about;
            return View();
        }

        public ActionResult Sports()
        {
            return View();
        }

        public ActionResult Join()
        {
            return View();
        }
        public ActionResult Vip()
        {
            return View();
        }
        public ActionResult Lottery()
        {
            return View();
        }

    }
}
