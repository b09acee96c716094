/*
 * Reads and writes lottery site records through ssc.system.manageDB: the latest draws for a
 * lottery type, a user's newest message, the newest lottery_info row, published news and recent
 * successful logins. The static readers catch and log every exception and return an empty or
 * default result. The instance DataTable readers have no handler, so errors reach the caller. Each
 * method creates its own manageDB and closes it itself.
 */
using log4net;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Configuration;
using System.Web.Mvc;
using BraveNo.Entity;

namespace SSCMobile
{
    public class LotteryDB
    {
        /// <summary>
        /// A shared logger for the static methods below; each of them logs caught exceptions here
        /// instead of throwing.
        /// </summary>
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);



        /// <summary>
        /// Returns at most the five newest draws of the given type, newest first. On an exception
        /// it logs and returns whatever rows were added before the failure, possibly none.
        /// </summary>
        public static ObservableCollection<LotteryHistory> GetLotteryHistory(int LotteryId)
        {
            ObservableCollection<LotteryHistory> lotteryHistory = new ObservableCollection<LotteryHistory>();
            try
            {
                ssc.system.manageDB db = new ssc.system.manageDB();
                string sql = "select top 5 * from lottery_info where " +
                        "lottery_type='" + LotteryId + "' order by open_time desc ";

                SqlDataReader dbReader = db.getDataReader(sql);
                // The SortOrder rank follows the read order, so three rows get 0, 1 and 2, and 0
                // is the latest open_time.
                int index = 0;
                while (dbReader.Read())
                {
                    // Each column is read as text and parsed. A NULL column becomes an empty
                    // string, which int.Parse or DateTime.Parse rejects, and that ends the loop
                    // through the catch block.
                    lotteryHistory.Add(new LotteryHistory
                    {
                        Id = int.Parse(dbReader["id"].ToString()),
                        IssueNumber = dbReader["expect_number"].ToString(),
                        LotteryId = int.Parse(dbReader["lottery_type"].ToString()),
                        SortOrder = index++,
                        DateInserted = DateTime.Parse(dbReader["accountTime"].ToString()),
                        BonusNumber = dbReader["open_number"].ToString(),
                        BonusDateTime = DateTime.Parse(dbReader["open_time"].ToString())
                    });
                }
                dbReader.Close();
                db.closeDB();
                return lotteryHistory;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return lotteryHistory;
        }

        /// <summary>
        /// Returns the user's newest message as (title, content), or null when there is none or an
        /// error occurs. The row is then deleted, so each message is handed out once.
        /// </summary>
        public static Tuple<string, string> GetUserMessage(string user_id)
        {
            try
            {
                ssc.system.manageDB db = new ssc.system.manageDB();
                // The parameter goes on db.comm before getDataReader runs the text, because the
                // query refers to @user_id.
                db.comm.Parameters.AddWithValue("@user_id", user_id);
                string sql = " select top 1 [id],[message_title],[message_content] from [message] where user_id=@user_id order by date_time desc";
                SqlDataReader dbReader = db.getDataReader(sql);
                string id = "";
                Tuple<string, string> item = null;
                if (dbReader.Read())
                {
                    id = dbReader["id"].ToString();
                    item = new Tuple<string, string>(dbReader["message_title"].ToString(),
                        dbReader["message_content"].ToString());
                }
                dbReader.Close();
                db.closeDB();
                // Deletion runs only when a row was read. The id is taken from that row, so only
                // the returned message is removed.
                if (!string.IsNullOrEmpty(id))
                {
                    sql = "delete from [message] where id=" + id;
                    db.excuteSQL(sql);
                }

                return item;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return null;
        }
        public static void onlineLast(string user_id)
        {
        }

        /// <summary>
        /// Returns the id of the lottery_info row with the highest id, as a string, and that row's
        /// type through lottery_type. It yields "" and 0 when the table is empty or on error.
        /// </summary>
        public static string GetLastlottery_info(out int lottery_type)
        {
            // An out parameter must be set on every path. Setting it first also covers the catch
            // path and an empty table.
            lottery_type = 0;
            try
            {
                ssc.system.manageDB db = new ssc.system.manageDB();
                string sql = " select top 1 id,lottery_type from lottery_info order by id desc";
                SqlDataReader dbReader = db.getDataReader(sql);
                string id = "";
                if (dbReader.Read())
                {
                    id = dbReader["id"].ToString();
                    lottery_type = int.Parse(dbReader["lottery_type"].ToString());

                }
                dbReader.Close();
                db.closeDB();
                return id;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return "";
        }


        /// <summary>
        /// Returns every news row whose status equals the literal flag, newest first. Unlike the
        /// static methods, it has no try/catch.
        /// </summary>
        public DataTable GetNews()
        {
            string sql = "select * from news where status='是' order by date_time desc";
            ssc.system.manageDB db = new ssc.system.manageDB();
            return db.getDataTable(sql);
        }
        /// <summary>
        /// Applies the same filter as GetNews but returns only the single newest row, or an empty
        /// table.
        /// </summary>
        public DataTable GetLastNews()
        {
            string sql = "select top 1 * from news where status='是' order by date_time desc";
            ssc.system.manageDB db = new ssc.system.manageDB();
            return db.getDataTable(sql);
        }
        /// <summary>
        /// Returns the user's two most recent rows logged with the literal successful-login type,
        /// by descending id. The parameter can be added after the text because the query only runs
        /// inside getDataTable.
        /// </summary>
        public DataTable GetLastLogin_info(string user_id)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            string sql = "select top 2 * from [system_log] where user_id=@user_id and log_type='登录成功' order by id desc";
            db.comm.Parameters.AddWithValue("@user_id", user_id);
            return db.getDataTable(sql);
        }

    }
}
