/*
 * Provides helper methods that each return a string for a client page. One returns the current
 * issue number and the seconds until its end time as JSON, one returns recent winning bets with
 * masked user ids as JSON, and one returns the latest notice content. Each method creates its own
 * database helper, so calls share no state.
 */
using ClsDatabase;
using paul.user;
using System;
using System.Collections.Generic;
using System.Data;
using System.Timers;
using System.Web.Caching;
using Utity.Common;
using Utity.Models;
using paul.SLApi;
using SSCMobile.Controllers;
using log4net;
using paul.json;

namespace TalviDor.Controllers
{
    public class CCommonFunctions
    {
        /// <summary>
        /// 获取时间
        /// </summary>
        /// <param name="lottery_type"></param>
        /// <returns></returns>
        public string getTime(string lottery_type)
        {
            
            DataRow currentPlan = new CDBLottery_plan().getCurrentIssueNumber(lottery_type);
            // Returns an empty string when the lottery type has no current plan row.
            if(currentPlan == null)
            {
                return "";
            }
            // The issue is today's date in yyyyMMdd form, a hyphen, then the plan's IssueOrder.
            string issue = DateTime.Today.ToString("yyyyMMdd") + "-" + currentPlan["IssueOrder"].ToString();
            string stopdate = currentPlan["EndTimeHour"].ToString();
            string p_date = DateTime.Today.ToString("yyyy-MM-dd");
            long nowTick = DateTime.Now.Ticks;
            DateTime dt = DateTime.Parse(p_date + " " + stopdate);

            // Duration makes the difference absolute, so an end time already passed still gives a
            // positive count. Only Hours, Minutes and Seconds are summed, so whole days are
            // dropped; for example, 1h 2m 5s gives 3600 + 120 + 5 = 3725.
            TimeSpan ts = new TimeSpan(dt.Ticks).Subtract(new TimeSpan(DateTime.Now.Ticks));
            TimeSpan dateDiff = ts.Duration();

            return JsonHelper.JsonSerializer(new CurrentIssue()
            {
                issue = issue,
                time = dateDiff.Hours * 3600 + dateDiff.Minutes * 60 + dateDiff.Seconds
            });
        }

        /// <summary>
        /// 得到每一个玩法的最新1条中奖记录
        /// </summary>
        /// <returns></returns>
        public string getLastPrize(string server_zone)
        {
            DataTable dt = new CDBlottery_bet(CUser_lottery_pan.GetConnectionString(server_zone)).loadLotterBet4LotteryType(0);
            if (dt != null)
            {
                List<MMCHistoryRecord> mMCHistoryRecord = new List<MMCHistoryRecord>();
                foreach (DataRow dataRow in dt.Rows)
                {
                    MMCHistoryRecord record = new MMCHistoryRecord();
                    var userId = dataRow["user_id"].ToString();
                    // Ids longer than one character keep their first two and last two characters
                    // around ***. For example, abcdef becomes ab***ef and ab becomes ab***ab,
                    // while a one-character id is left unchanged.
                    if (userId.Length > 1)
                    {
                        userId = userId.Substring(0, 2) + "***" + userId.Substring(userId.Length - 2, 2);
                    }
                    record.userId = userId;
                    record.money = dataRow["reward"].ToString();
                    mMCHistoryRecord.Add(record);
                }
                return JsonHelper.JsonSerializer(mMCHistoryRecord);
            }
            // A null table yields an empty string rather than an empty JSON array.
            return "";
        }
        /// <summary>
        /// 公告
        /// </summary>
        /// <returns></returns>
        public string Notice()
        {
            CDBHelper db = new CDBHelper();
            return db.GetLastNews_content();
        }
    }
}
