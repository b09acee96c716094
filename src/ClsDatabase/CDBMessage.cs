/*
 * Stores and reads a user's messages in the message table. Reads go by user id and are paged
 * newest first by date_time, then id. getUserNewMessage can remove the message it returns through
 * DeleteById, so rows disappear as messages are read. Every delete also matches user_id, so an id
 * that belongs to someone else affects nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 站内信 message（user_id, message_type, message_title, message_content, date_time）。
    /// 信息读过即删（见 LotteryDB.GetUserMessage），表中留着的就是未读的。
    /// 所有按ID的操作都带 user_id，只动本人的信息。
    /// </summary>
    public class CDBMessage
    {
        private const string FIELDS = "[id],[user_id],[message_type],[message_title],[message_content],[date_time]";

        /// <summary>
        /// 用户的（未读）信息数
        /// </summary>
        public int GetMessageCount(string user_id)
        {
            // Returns the same count as getUserMessagesCount; rows are not filtered by any read
            // flag.
            return getUserMessagesCount(user_id);
        }

        /// <summary>
        /// 用户的信息总数
        /// </summary>
        public int getUserMessagesCount(string user_id)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.VarChar, 50).Value = user_id ?? "";
            return db.getRecordQuantity("SELECT COUNT(*) FROM [message] WHERE [user_id]=@user_id");
        }

        /// <summary>
        /// 用户信息的第 page 页（从1开始），每页 pageSize 条，新的在前
        /// </summary>
        public DataTable getUserMessages(string user_id, int pageSize, int page)
        {
            if (pageSize < 1)
            {
                // A page size below 1 falls back to 10, and a page below 1 falls back to 1.
                pageSize = 10;
            }
            if (page < 1)
            {
                page = 1;
            }
            int skip = pageSize * (page - 1);
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.VarChar, 50).Value = user_id ?? "";
            // Pages by exclusion: page 3 of size 10 skips the newest 20 ids and takes the next 10.
            // On page 1 skip is 0, the TOP 0 subquery is empty, and NOT IN excludes nothing. Both
            // numbers are ints, so only digits go into the SQL text.
            string sql = "SELECT TOP " + pageSize + " " + FIELDS + " FROM [message] WHERE [user_id]=@user_id"
                + " AND [id] NOT IN (SELECT TOP " + skip + " [id] FROM [message] WHERE [user_id]=@user_id ORDER BY [date_time] DESC,[id] DESC)"
                + " ORDER BY [date_time] DESC,[id] DESC";
            return db.getDataTable(sql);
        }

        /// <summary>
        /// 用户最新的一条信息，没有时返回null；isDelete 为 true 时读后删除（已读）
        /// </summary>
        public DataRow getUserNewMessage(string user_id, bool isDelete)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.VarChar, 50).Value = user_id ?? "";
            DataTable dt = db.getDataTable("SELECT TOP 1 " + FIELDS + " FROM [message] WHERE [user_id]=@user_id ORDER BY [date_time] DESC,[id] DESC");
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            DataRow dr = dt.Rows[0];
            if (isDelete)
            {
                // The row was already copied into dt, so it is still returned after its database
                // row is deleted.
                DeleteById(Convert.ToInt32(dr["id"]), user_id);
            }
            return dr;
        }

        /// <summary>
        /// 给用户发一条信息
        /// </summary>
        public void addMessage(string user_id, string message_title, string message_content)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.VarChar, 50).Value = user_id ?? "";
            db.comm.Parameters.Add("@title", SqlDbType.NVarChar, 200).Value = message_title ?? "";
            db.comm.Parameters.Add("@content", SqlDbType.NVarChar).Value = message_content ?? "";
            db.comm.Parameters.Add("@now", SqlDbType.DateTime).Value = DateTime.Now;
            // message_type is always stored as 1, and date_time as the server's local time.
            db.excuteSQL("INSERT INTO [message] ([user_id],[message_type],[message_title],[message_content],[date_time]) VALUES (@user_id,1,@title,@content,@now)");
        }

        /// <summary>
        /// 删除用户的一条信息（不是本人的不删）
        /// </summary>
        public void DeleteById(int id, string user_id)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@id", SqlDbType.Int).Value = id;
            db.comm.Parameters.Add("@user_id", SqlDbType.VarChar, 50).Value = user_id ?? "";
            db.excuteSQL("DELETE FROM [message] WHERE [id]=@id AND [user_id]=@user_id");
        }

        /// <summary>
        /// 删除用户的多条信息，ids 以逗号分隔（不是数字时抛出 FormatException；不是本人的不删）
        /// </summary>
        public void DeleteByIds(string ids, string user_id)
        {
            List<string> names = new List<string>();
            ssc.system.manageDB db = new ssc.system.manageDB();
            // Input "5, ,7" gives @id0=5 and @id1=7; blank pieces are skipped and surrounding
            // spaces are trimmed.
            foreach (string s in (ids ?? "").Split(','))
            {
                if (s.Trim().Length == 0)
                {
                    continue;
                }
                string name = "@id" + names.Count;
                // int.Parse throws on a non-number before any SQL runs, so a bad list deletes
                // nothing.
                db.comm.Parameters.Add(name, SqlDbType.Int).Value = int.Parse(s.Trim());
                names.Add(name);
            }
            if (names.Count == 0)
            {
                // An empty or all-blank list returns without touching the database.
                return;
            }
            db.comm.Parameters.Add("@user_id", SqlDbType.VarChar, 50).Value = user_id ?? "";
            // Each id is its own parameter, so the IN list holds only parameter names.
            db.excuteSQL("DELETE FROM [message] WHERE [user_id]=@user_id AND [id] IN (" + string.Join(",", names.ToArray()) + ")");
        }
    }
}
