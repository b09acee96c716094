/*
 * Serves the help section. Index checks the session token and picks a help view from the action
 * request value. Notice, GetNews and AjaxNotice read published rows (status '是') from the news
 * table through manageDB. Notice loads one item by id into a SiteNew for the notice view, GetNews
 * collects every published item into a RecordPager, and AjaxNotice writes the three newest items
 * as JSON. Index calls Notice directly for the notice action, so the notice view data is set
 * within the same request.
 */
using log4net;
using paul;
using ssc.system;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Web.Mvc;
using BraveNo.Entity;

namespace SSCMobile.Controllers
{
    public class helpController : CaiController
    {
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public ActionResult Index()
        {
            // Same guard as the history page: with no token, the top window goes back to the site
            // root and the response ends.
            if (string.IsNullOrEmpty(CSession.GetToken(this)))
            {
                this.Response.Write("<script type=\"text/javascript\">window.top.location=\"/\";</script>");
                this.Response.End();
                return null;
            }
            string action = this.Request["action"];
            try
            {
                // A missing or unrecognised action falls through to the default Index view.
                if (action != null)
                {
                    switch (action)
                    {
                        case "answer":
                            return this.View("answer");
                        case "howtosaving":
                            return this.View("howtosaving");
                        case "notice":
                            return this.Notice();
                        case "playinfo":
                            return this.View("playinfo");
                        case "VipDesc":
                            return this.View("VipDesc");
                    }
                }
            }
            catch (Exception ex)
            {
                // The try covers only choosing the view and running Notice. View rendering happens
                // after the action returns, so rendering errors are not caught here.
                log.Error(ex);
                this.ViewData["message"] = "内部错误!";
                return this.View("Error");
            }
            return this.View();
        }

        public ActionResult Vip()
        {
            return this.View("Vip");
        }

        public ActionResult Notice()
        {
            int newsId = 0;
            // An absent or non-numeric nid leaves the id at 0.
            if (this.Request["nid"] != null)
                int.TryParse(this.Request["nid"], out newsId);
            SiteNew siteNew = new SiteNew();
            manageDB manageDb = new manageDB();
            // The id is passed as a SQL parameter rather than joined into the query text.
            manageDb.comm.Parameters.AddWithValue("@id", newsId);
            string sql = "select * from news where status='是' and id=@id";
            SqlDataReader dataReader = manageDb.getDataReader(sql);
            // Each matching row overwrites the same SiteNew, so the last row read wins; with no
            // match, the view gets a default SiteNew. The date fields are set to now rather than
            // read from the row, and Title is not filled here.
            while (dataReader.Read())
            {
                siteNew.id = int.Parse(dataReader["id"].ToString());
                siteNew.Content = dataReader["news_content"].ToString();
                siteNew.Priority = 0;
                siteNew.DateModified = DateTime.Now;
                siteNew.LastModifiedID = 10001;
                siteNew.DateInserted = DateTime.Now;
                siteNew.SortOrder = int.Parse(dataReader["id"].ToString());
                siteNew.Enabled = true;
            }
            dataReader.Close();
            manageDb.closeDB();
            this.ViewData["SiteNew"] = siteNew;
            return this.View("notice");
        }

        /// <summary>
        /// Returns every published news item, highest id first, with Title and both date fields
        /// taken from the row.
        /// </summary>
        public RecordPager GetNews(string eUsername, int PageSize, int PageIndex, string searchKeyword)
        {
            RecordPager recordPager = new RecordPager();
            recordPager.SiteNews = new List<SiteNew>();
            manageDB manageDb = new manageDB();
            SqlDataReader dataReader = manageDb.getDataReader("select * from news where status='是' order by id desc");
            try
            {
                while (dataReader.Read())
                {
                    SiteNew siteNew = new SiteNew();
                    siteNew.id = int.Parse(dataReader["id"].ToString());
                    siteNew.Content = dataReader["news_content"].ToString();
                    siteNew.Title = dataReader["news_title"].ToString();
                    siteNew.Priority = 0;
                    // DateTime.Parse throws on an unparsable date_time; the finally block still
                    // closes the reader and the connection.
                    siteNew.DateModified = DateTime.Parse(dataReader["date_time"].ToString());
                    siteNew.LastModifiedID = 10001;
                    siteNew.DateInserted = DateTime.Parse(dataReader["date_time"].ToString());
                    siteNew.SortOrder = int.Parse(dataReader["id"].ToString());
                    siteNew.Enabled = true;
                    recordPager.SiteNews.Add(siteNew);
                }
            }
            finally
            {
                dataReader.Close();
                manageDb.closeDB();
            }
            return recordPager;
        }

        /// <summary>
        /// Writes the three newest published items as a JSON array of title, content and date, with
        /// date kept as the column's raw string. When there are no rows, nothing is written.
        /// </summary>
        public void AjaxNotice()
        {
            string sql = "select top 3 * from news where status='是' order by id desc";
            DataTable news = new manageDB().getDataTable(sql);
            if (news == null || news.Rows.Count <= 0)
                return;
            List<NoticeEntity> notices = new List<NoticeEntity>();
            foreach (DataRow row in news.Rows)
            {
                NoticeEntity noticeEntity = new NoticeEntity();
                noticeEntity.title = row["news_title"].ToString();
                noticeEntity.content = row["news_content"].ToString();
                noticeEntity.date = row["date_time"].ToString();
                notices.Add(noticeEntity);
            }
            this.Response.Write(paul.json.JsonHelper.JsonSerializer<List<NoticeEntity>>(notices));
        }

        public ActionResult AboutJoinUs()
        {
            return this.View();
        }
    }
}
