/*
 * Serves a logged-in user's chase pages: the list and detail views, JSON listings of the user's
 * chase tasks and of the per-period records inside one task, and actions that close or reopen one
 * period's record. The session token from CSession.GetToken gates the listing and changing
 * actions, and every query or change is tied to the user_id that userClass resolves from that
 * token. The JSON endpoints write straight to Response and return nothing. Close and open first
 * run checkChase and then require that the record exists and belongs to the caller before the
 * period checks. ChaseTaskEntity and ChaseTaskView are the string-only row shape and the
 * rows/total wrapper that searchChaseTask serializes.
 */
using ClsDatabase;
using paul;
using paul.json;
using paul.Plan;
using paul.user;
using ssc;
using ssc.system;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Mvc;

namespace SSCMobile.Controllers
{
    /// <summary>
    /// Derives from CaiController, so Request, Response and View come from the MVC controller base.
    /// </summary>
    public class ChaseController : CaiController
    {
        // GET: /Chase/
        public ActionResult Index()
        {
            String token = CSession.GetToken(this);
            if (String.IsNullOrEmpty(token))
            {
                // Without a token, a script is written that sends the top-level window to "/", and
                // the response is ended before any view renders.
                Response.Write("<script type=\"text/javascript\">window.top.location=\"/\";</script>");
                Response.End();
                return null;
            }
            return View();
        }

        public ActionResult showDetail()
        {
            // Only the taskId is passed to the ChaseDetail view; the detail rows are fetched
            // through searchChaseDetail, which does the ownership check.
            ViewData["taskId"] = Request["taskId"];
            return View("ChaseDetail");
        }

        public void searchChaseTask()
        {
            String token = CSession.GetToken(this);
            if (String.IsNullOrEmpty(token))
            {
                // A missing token leaves the response empty instead of writing JSON.
                return;
            }
            // Defaults are 10 rows on page 1; the request values go through Int32.Parse, which
            // throws on non-numeric input, and pageSize has no upper cap here.
            int pageSize = 10;
            int pageIndex = 1;
            if (!String.IsNullOrEmpty(Request["page"]))
            {
                pageIndex = Int32.Parse(Request["page"].ToString());
            }
            if (!String.IsNullOrEmpty(Request["rows"]))
            {
                pageSize = Int32.Parse(Request["rows"].ToString());
            }
            string lotteryType = Request["lotteryType"];
            string status = Request["status"];

            CDBLotteryChaseTask db = new CDBLotteryChaseTask();
            userClass user = new userClass(token, true);
            string user_id = user.user_id;
            // Filtering on the token's user_id limits the list to the caller's own tasks;
            // lotteryType and status are passed through as received.
            DataTable table = db.loadLotteryChaseTask(user_id, lotteryType, status, pageSize, pageIndex);
            List<ChaseTaskEntity> entities = new List<ChaseTaskEntity>();
            int count = 0;
            // The total is queried only when the page has rows, so a page past the end reports
            // total 0; with 3 tasks and page 5 the reply is an empty list with total 0.
            if (table != null && table.Rows.Count > 0)
            {
                foreach (DataRow dr in table.Rows)
                {
                    int lotteryId = Int32.Parse(dr["lottery_type"].ToString());
                    // A settingClass is built per row from the row's lottery type and
                    // user.lottery_pan; lotteryNamerray is 1-based by lottery type, and
                    // betNameArray is looked up by the lottery_play string.
                    settingClass setClass = new settingClass(lotteryId, user.lottery_pan);
                    string lotteryName = setClass.lotteryNamerray[lotteryId - 1];
                    string lotteryPlay = dr["lottery_play"].ToString();
                    string lotteryPlayName = setClass.betNameArray[lotteryPlay].ToString();
                    string taskId = dr["task_id"].ToString();
                    ChaseTaskEntity entity = new ChaseTaskEntity();
                    entity.taskId = taskId;
                    entity.taskTime = dr["task_time"].ToString();
                    entity.lotteryNum = dr["lottery_num"].ToString();
                    entity.lotteryStartNumber = dr["lottery_start_number"].ToString();
                    entity.lotteryTotal = dr["lottery_total"].ToString();
                    entity.lotteryBetMoney = dr["lottery_bet_money"].ToString();
                    entity.lotteryCancelMoney = dr["lottery_cancel_money"].ToString();
                    // Only an is_continue value of "1" maps to "是"; anything else, including
                    // empty, maps to "否".
                    entity.isContinue = dr["is_continue"].ToString().Equals("1") ? "是" : "否";
                    entity.userId = dr["user_id"].ToString();
                    entity.lotteryName = lotteryName;
                    entity.lotteryPlay = lotteryPlayName;
                    // task_status "是" maps to "已完成", "否" to "进行中", and any other value to "已关闭";
                    // the same mapping is used for per-period records in searchChaseDetail.
                    entity.taskStatus = dr["task_status"].ToString().Equals("是") ? "已完成" : dr["task_status"].ToString().Equals("否") ? "进行中" : "已关闭";
                    entity.lotteryContent = dr["lottery_content"].ToString();
                    entities.Add(entity);
                }
                count = db.loadLotteryChaseTaskCount(user_id, lotteryType, status);
            }
            ChaseTaskView view = new ChaseTaskView();
            view.rows = entities;
            view.total = count;
            string result = JsonHelper.JsonSerializer<ChaseTaskView>(view);
            Response.Write(result);
        }

        public void searchChaseDetail()
        {
            String token = CSession.GetToken(this);
            if (String.IsNullOrEmpty(token))
            {
                return;
            }
            int pageSize = 10;
            int pageIndex = 1;
            if (!String.IsNullOrEmpty(Request["page"]))
            {
                pageIndex = Int32.Parse(Request["page"].ToString());
            }
            if (!String.IsNullOrEmpty(Request["rows"]))
            {
                pageSize = Int32.Parse(Request["rows"].ToString());
            }
            string taskId = Request["taskId"];
            // The task is loaded before taskId is checked for emptiness, so getLotteryChaseTask
            // also receives null or empty ids.
            DataRow task = new CDBLotteryChaseTask().getLotteryChaseTask(taskId);
            //只能查看自己的追号任务
            if (String.IsNullOrEmpty(taskId) || task == null || task["user_id"].ToString() != new userClass(token, true).user_id)
            {
                // Any failed check ends with an empty response, so the client cannot tell a
                // missing task from someone else's.
                return;
            }
            CDBLotteryChase cc = new CDBLotteryChase();
            DataTable table = cc.loadLotteryChase(taskId, pageSize, pageIndex);
            List<ChaseEntity> entities = new List<ChaseEntity>();
            int count = 0;
            if (table != null && table.Rows.Count > 0)
            {
                // A single default settingClass serves all rows here, whereas searchChaseTask
                // builds one per row with the user's lottery_pan.
                settingClass setClass = new settingClass();
                foreach (DataRow dr in table.Rows)
                {
                    int lotteryId = Int32.Parse(dr["lottery_type"].ToString());
                    string lotteryName = setClass.lotteryNamerray[lotteryId - 1];
                    string betRecords = dr["bet_record"].ToString();
                    ChaseEntity entity = new ChaseEntity();
                    entity.betMoney = dr["bet_money"].ToString();
                    entity.orderId = dr["order_id"].ToString();
                    entity.expectNumber = dr["expect_number"].ToString();
                    entity.lotteryName = lotteryName;
                    entity.betContent = dr["bet_content"].ToString();
                    string chaseStatus = dr["status"].ToString();
                    entity.status = chaseStatus.Equals("是") ? "已完成" : chaseStatus.Equals("否") ? "进行中" : "已关闭";
                    // bet_record is split on '|' and only the sixth field (index 5) is shown; a
                    // value with fewer than six fields throws.
                    entity.betRecord = betRecords.Split('|')[5];
                    entities.Add(entity);
                }
                count = cc.loadLotteryChaseCount(taskId);
            }

            ChaseView view = new ChaseView();
            view.rows = entities;
            view.total = count;
            string result = JsonHelper.JsonSerializer<ChaseView>(view);
            Response.Write(result);
        }

        public void closeChase()
        {
            string token = CSession.GetToken(this);
            string orderId = Request["orderId"];
            // checkChase leaves webCode unset when its checks pass, so only the literal "error"
            // skips the work below.
            WebJsonObject reply = checkChase(orderId, token);
            if (!"error".Equals(reply.webCode))
            {
                CDBLotteryChase ch = new CDBLotteryChase();
                DataRow row = ch.getLotteryChase(orderId);
                //不是自己的追号记录时按找不到处理
                if (row == null || row["user_id"].ToString() != new userClass(token, true).user_id)
                {
                    reply.webCode = "error";
                    reply.webValue = "找不到该期追号记录.请重新刷新页面.";
                }
                else
                {
                    string lotteryType = row["lottery_type"].ToString();
                    // Period numbers have '-' removed and are compared as numbers, so "1234-056"
                    // becomes 1234056; a non-numeric period makes Double.Parse throw.
                    string expectNumber = row["expect_number"].ToString().Replace("-", "");
                    // A record whose status is "是" is finished and cannot be closed.
                    if ("是".Equals(row["status"].ToString()))
                    {
                        reply.webCode = "error";
                        reply.webValue = "该期追号任务已完成,不能关闭.";
                    }
                    else
                    {
                        LotteryPlan lp = new LotteryPlan(Int32.Parse(lotteryType));
                        lp.getCurrentLotterySchedule();
                        string nextExpectNumber = lp.getNextExpectNumber().Replace("-", "");
                        // Closing is allowed only when the record's period is strictly after the
                        // next scheduled period; the next period itself and anything earlier is
                        // refused.
                        if (Double.Parse(expectNumber) <= Double.Parse(nextExpectNumber))
                        {
                            reply.webCode = "error";
                            reply.webValue = "该期追号任务已完成或则当期任务正在进行中.不能关闭追号任务.";
                        }
                        else
                        {
                            // The status change comes first, and mone_dongjie is then read and
                            // passed to updateMoney_dongjie for the same user.
                            ch.closeChase(orderId);
                            userClass user = new userClass(token, true);
                            double money = user.mone_dongjie();
                            user.updateMoney_dongjie(money);
                            reply.webCode = "ok";
                            reply.webValue = "操作成功.该期追号任务已关闭.";
                        }
                    }
                }
            }
            string result = JsonHelper.JsonSerializer<WebJsonObject>(reply);
            Response.Write(result);
        }

        /// <summary>
        /// Reopens one closed period: the task must be "否", the record "关", and the period must lie
        /// strictly after the next scheduled period.
        /// </summary>
        public void openChase()
        {
            string orderId = Request["orderId"];
            String token = CSession.GetToken(this);
            WebJsonObject reply = checkChase(orderId, token);
            if (!"error".Equals(reply.webCode))
            {
                CDBLotteryChase ch = new CDBLotteryChase();
                DataRow row = ch.getLotteryChase(orderId);
                //不是自己的追号记录时按找不到处理
                if (row == null || row["user_id"].ToString() != new userClass(token, true).user_id)
                {
                    reply.webCode = "error";
                    reply.webValue = "找不到该期追号记录.请重新刷新页面.";
                }
                else
                {
                    string taskId = row["task_id"].ToString();
                    CDBLotteryChaseTask cc = new CDBLotteryChaseTask();
                    DataRow task = cc.getLotteryChaseTask(taskId);
                    // When the task row is missing, reply keeps what checkChase gave it and
                    // nothing is changed.
                    if (task != null)
                    {
                        string taskStatus = task["task_status"].ToString();
                        if ("否".Equals(taskStatus))
                        {
                            string lotteryType = row["lottery_type"].ToString();
                            string expectNumber = row["expect_number"].ToString().Replace("-", "");
                            // Only a record in state "关" can be reopened; any other record state
                            // gets the error below.
                            if ("关".Equals(row["status"].ToString()))
                            {
                                LotteryPlan lp = new LotteryPlan(Int32.Parse(lotteryType));
                                lp.getCurrentLotterySchedule();
                                string nextExpectNumber = lp.getNextExpectNumber().Replace("-", "");
                                if (Double.Parse(expectNumber) <= Double.Parse(nextExpectNumber))
                                {
                                    reply.webCode = "error";
                                    reply.webValue = "该期追号任务已过期或则该期任务正在进行中.不能开启该期追号任务.";
                                }
                                else
                                {
                                    // As in closeChase, the status change comes first, and then
                                    // the mone_dongjie value is passed to updateMoney_dongjie.
                                    ch.openChase(orderId);
                                    userClass user = new userClass(token, true);
                                    double money = user.mone_dongjie();
                                    user.updateMoney_dongjie(money);
                                    reply.webCode = "ok";
                                    reply.webValue = "操作成功.该期追号任务已开启.";
                                }
                            }
                            else
                            {
                                reply.webCode = "error";
                                reply.webValue = "该期追号任务已完成或则追号任务已开启.无需重新开启.";
                            }
                        }
                        else if ("是".Equals(taskStatus))
                        {
                            reply.webCode = "error";
                            reply.webValue = "追号任务已完成.不能开启追号.";
                        }
                        else if ("关".Equals(taskStatus))
                        {
                            reply.webCode = "error";
                            reply.webValue = "追号任务已关闭.不能开启追号.";
                        }
                    }
                }
            }
            string result = JsonHelper.JsonSerializer<WebJsonObject>(reply);
            Response.Write(result);
        }

        /// <summary>
        /// 检查token
        /// </summary>
        public WebJsonObject checkChase(string orderId, string token)
        {
            WebJsonObject reply = new WebJsonObject();
            if (String.IsNullOrEmpty(token))
            {
                reply.webCode = "error";
                reply.webValue = "用户登录已超时.请重新登录.";
            }
            else if (String.IsNullOrEmpty(orderId))
            {
                reply.webCode = "error";
                reply.webValue = "找不到追号记录.请重新刷新页面.";
            }
            return reply;
        }
    }

    /// <summary>
    /// Every field is a display string, already mapped to labels such as lotteryName, lotteryPlay,
    /// isContinue and taskStatus by searchChaseTask.
    /// </summary>
    public class ChaseTaskEntity
    {
        public String taskId
        {
            get;
            set;
        }

        public String taskStatus
        {
            get;
            set;
        }

        public String taskTime
        {
            get;
            set;
        }

        public String lotteryNum
        {
            get;
            set;
        }

        public String lotteryName
        {
            get;
            set;
        }

        public String lotteryStartNumber
        {
            get;
            set;
        }

        public String lotteryPlay
        {
            get;
            set;
        }

        public String lotteryContent
        {
            get;
            set;
        }

        public String lotteryTotal
        {
            get;
            set;
        }

        public String lotteryBetMoney
        {
            get;
            set;
        }

        public String lotteryCancelMoney
        {
            get;
            set;
        }

        public String isContinue
        {
            get;
            set;
        }

        public String userId
        {
            get;
            set;
        }
    }

    /// <summary>
    /// rows holds the current page and total the count from loadLotteryChaseTaskCount, which stays
    /// 0 when the page is empty.
    /// </summary>
    public class ChaseTaskView
    {
        public List<ChaseTaskEntity> rows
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
}
