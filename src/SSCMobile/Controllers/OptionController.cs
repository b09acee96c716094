/*
 * Serves the mobile option pages. Index sends non-WAP requests to the www host or the site root.
 * Otherwise it needs a session token that serverLottery.Login accepts, then puts a message count
 * and the latest news into ViewData. NoticeList needs only a non-empty token and turns the news
 * rows into a news_detail list for its view; FeedBack and AboutUs render views with no data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Mvc;
using System.Runtime.Serialization.Json;

using SSCMobile.Models;


using Utity;
using paul;
using paul.services;

using TalviDor;

using ClsDatabase;
using BraveNo.Entity;

using System.Net.Mime;
using log4net;
namespace SSCMobile.Controllers
{
    public class OptionController : CaiController
    {
        // GET: Option
        public ActionResult Index()
        {
            // GetUrlDomainName picks the target: an empty result goes to the root path, otherwise
            // to the www host of that domain. Returning null after the redirect leaves MVC nothing
            // more to render.
            if (!CMobileUtil.IsWap(Request))
            {
                string urldomainname = CMobileUtil.GetUrlDomainName(Request.Url.ToString());
                if (string.IsNullOrEmpty(urldomainname))
                {
                    Response.Redirect("/");
                }
                else
                {
                    Response.Redirect("http://www." + urldomainname);
                }
                return null;
            }
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                Response.Redirect("/");
                return null;
            }
            serverLottery lottery = new serverLottery();
            bool bLogin = false;
            // Login reports success only through bLogin, so a token that is present but rejected
            // is handled like a missing one; only after success does GetUser supply the user_id
            // for the count.
            lottery.Login(token, out bLogin);
            if (!bLogin)
            {
                Response.Redirect("/");
                return null;
            }
            CDBHelper helper = new CDBHelper();
            ViewData["cnt"] = helper.GetMessageCnt(lottery.GetUser().user_id);
            ViewData["news_content"] = helper.GetLastNews_content();
            return View();
        }

        // GET: Option/FeedBack
        public ActionResult FeedBack()
        {
            return View();
        }

        // GET: Option/AboutUs
        public ActionResult AboutUs()
        {
            return View();
        }

        // GET: Option/NoticeList
        public ActionResult NoticeList()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                Response.Redirect("/");
                return null;
            }

            // Only rows whose status equals the literal in the WHERE clause are listed, highest id
            // first.
            string sqlCommand = @"SELECT [id]
      ,[news_title]
      ,[news_content]
      ,[status]
      ,[date_time]
  FROM  [news] where [status]='是' order by id desc";

            DataTable dt = new ssc.system.manageDB().getDataTable(sqlCommand);

            List<news_detail> nlist = new List<news_detail>();

            foreach (DataRow r in dt.Rows)
            {
                news_detail detail = new news_detail();

                // ToString on each column turns a database null into an empty string, so the view
                // gets no null fields.
                detail.id = r["id"].ToString();
                detail.news_title = r["news_title"].ToString();
                detail.news_content = r["news_content"].ToString();
                detail.status = r["status"].ToString();
                detail.date_time = r["date_time"].ToString();


                nlist.Add(detail);
            }

            return View(nlist);
        }

    }
}
