/*
 * Wraps queries and single-field updates on the [user] table. Most methods start from db, which
 * returns a command with @user_id already bound. Single-column updates go through set, which also
 * stamps update_time. The user_up column links each user to a parent. upOf reads one step of that
 * link, and GetUpUserByUserID and IsUserUpChildren walk it upward with one query per level,
 * stopping on a repeat. GetUserByUserID uses that walk so it returns a row only for the login user
 * or someone below them.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 用户表 [user]：查询下级、上级链和单项修改
    /// </summary>
    public class CDBUser
    {
        private static ssc.system.manageDB db(string user_id)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id ?? "";
            return db;
        }

        /// <summary>
        /// The column name goes straight into the SQL text, so only fixed names from this class
        /// reach it. Every change also sets update_time to DateTime.Now.
        /// </summary>
        private static void set(string user_id, string column, SqlDbType type, object value)
        {
            ssc.system.manageDB d = db(user_id);
            d.comm.Parameters.Add("@value", type).Value = value ?? "";
            d.comm.Parameters.Add("@now", SqlDbType.DateTime).Value = DateTime.Now;
            d.excuteSQL("UPDATE [user] SET [" + column + "]=@value,update_time=@now WHERE [user_id]=@user_id");
        }

        /// <summary>
        /// token 对应的用户行
        /// </summary>
        public DataView GetDataViewBytoken(string token)
        {
            ssc.system.manageDB d = new ssc.system.manageDB();
            // A null or empty token is sent as "-", so it matches only a row whose token is "-",
            // never rows with an empty token.
            d.comm.Parameters.Add("@token", SqlDbType.NVarChar, 100).Value = string.IsNullOrEmpty(token) ? "-" : token;
            return d.getDataTable("SELECT * FROM [user] WHERE token=@token").DefaultView;
        }

        /// <summary>
        /// 用户名对应的用户行
        /// </summary>
        public DataView GetDataViewByUser_Id(string user_id)
        {
            return getUserTable(user_id).DefaultView;
        }

        /// <summary>
        /// 用户名对应的用户行
        /// </summary>
        public DataTable getUserTable(string user_id)
        {
            return db(user_id).getDataTable("SELECT * FROM [user] WHERE [user_id]=@user_id");
        }

        /// <summary>
        /// 直属下级（可按用户名模糊查询）的数量
        /// </summary>
        public int GetUserCount(string user_up, string query)
        {
            ssc.system.manageDB d = db(user_up);
            // Wrapping the query in % lets an empty query count every direct child.
            d.comm.Parameters.Add("@query", SqlDbType.NVarChar, 60).Value = "%" + (query ?? "") + "%";
            return d.getRecordQuantity("SELECT COUNT(id) FROM [user] WHERE user_up=@user_id AND [user_id] LIKE @query");
        }

        /// <summary>
        /// 直属下级（可按用户名模糊查询）的一页，带等级返点 level_value，按注册时间倒序
        /// </summary>
        public DataTable GetDataViewByUser_up(int pageIndex, int pageSize, string user_up, string query)
        {
            ssc.system.manageDB d = db(user_up);
            d.comm.Parameters.Add("@query", SqlDbType.NVarChar, 60).Value = "%" + (query ?? "") + "%";
            // GetListByPageByWhere4 does the paging and sorting, with the WHERE text using the
            // @user_id and @query bound above. level_value comes from the user_level row matching
            // a.user_level and is NULL when none matches, because of the LEFT JOIN.
            return d.GetListByPageByWhere4("[user] AS a LEFT JOIN user_level AS b ON a.user_level=b.level_id", "a.*,b.level_value", pageSize, pageIndex, "a.user_up=@user_id AND a.[user_id] LIKE @query", "a.date_time", "desc");
        }

        /// <summary>
        /// 直属下级的数量
        /// </summary>
        public int GetUserCountByUserup(string user_up)
        {
            return db(user_up).getRecordQuantity("SELECT COUNT(id) FROM [user] WHERE user_up=@user_id");
        }

        /// <summary>
        /// 自己和直属下级
        /// </summary>
        public DataTable GetSelfUserByUserup(string user_id)
        {
            // The user and the children come back in one table ordered by id, so the user's own
            // row is not placed first by this query.
            return db(user_id).getDataTable("SELECT * FROM [user] WHERE [user_id]=@user_id OR user_up=@user_id ORDER BY id");
        }

        /// <summary>
        /// userId 本人（须是 loginUserId 或其下级）；userId 为空时为 loginUserId 和其直属下级
        /// </summary>
        public DataTable GetUserByUserID(string userId, string loginUserId)
        {
            if (string.IsNullOrEmpty(userId))
            {
                // An empty userId means the login user's own view: self plus direct children.
                return GetSelfUserByUserup(loginUserId);
            }
            // Any other userId must have loginUserId somewhere in its upline. Otherwise an empty
            // DataTable with no columns comes back, not null.
            if (userId != loginUserId && !IsUserUpChildren(userId, loginUserId))
            {
                return new DataTable();
            }
            return getUserTable(userId);
        }

        /// <summary>
        /// 编号为 id 的直属下级
        /// </summary>
        public DataTable GetUserByIdAndUserUp(int id, string user_up)
        {
            ssc.system.manageDB d = db(user_up);
            d.comm.Parameters.Add("@id", SqlDbType.Int).Value = id;
            // Matching on both id and user_up returns nothing when id belongs to someone who is
            // not a direct child of user_up.
            return d.getDataTable("SELECT * FROM [user] WHERE id=@id AND user_up=@user_id");
        }

        /// <summary>
        /// 从 upUserId 往上直到 loginUserId（不含）的上级链，加在 list 后面
        /// </summary>
        public List<string> GetUpUserByUserID(List<string> list, string loginUserId, string upUserId)
        {
            // Example: chain D→C→B→A, loginUserId A, upUserId C. C and then B are appended, and
            // the walk stops at A. If loginUserId is never met, the walk runs to the top of the
            // chain, and seen stops it on a loop.
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            string current = upUserId;
            while (!string.IsNullOrEmpty(current) && !current.Equals(loginUserId, StringComparison.OrdinalIgnoreCase) && seen.Add(current))
            {
                list.Add(current);
                current = upOf(current);
            }
            return list;
        }

        /// <summary>
        /// upUserId 是否在 userId 的上级链上（不含本人）
        /// </summary>
        public bool IsUserUpChildren(string userId, string upUserId)
        {
            // A null or empty upline never matches.
            if (string.IsNullOrEmpty(upUserId))
            {
                return false;
            }
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // The walk starts at userId's parent, so a user never counts as its own upline.
            // Example: for D→C→B, IsUserUpChildren(D, B) reads C, then B, and returns true after
            // two lookups.
            string current = upOf(userId);
            while (!string.IsNullOrEmpty(current) && seen.Add(current))
            {
                if (current.Equals(upUserId, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                current = upOf(current);
            }
            return false;
        }

        private static string upOf(string user_id)
        {
            // A null result gives null. A DBNull result becomes an empty string through ToString,
            // and the callers' IsNullOrEmpty checks treat that the same way.
            object up = db(user_id).GetScalar("SELECT user_up FROM [user] WHERE [user_id]=@user_id");
            return up == null ? null : up.ToString();
        }

        /// <summary>
        /// 记录最后在线时间
        /// </summary>
        public void onlineLast(string user_id)
        {
            // Delegates to paul.user.userClass. No query is built in this class for it.
            new paul.user.userClass(user_id).onlineLast();
        }

        public void update_user_bet_alert(string user_id, string value)
        {
            set(user_id, "is_bet_alert", SqlDbType.NVarChar, value);
        }

        public void update_user_show_betconfirm(string user_id, string value)
        {
            set(user_id, "is_show_betconfirm", SqlDbType.NVarChar, value);
        }

        /// <summary>
        /// 按返点设定用户等级
        /// </summary>
        public void update_user_returnPoint(string user_id, double returnPoint)
        {
            set(user_id, "user_level", SqlDbType.Int, new CDBUser_level().getLevelByReturnPoint(Convert.ToDecimal(returnPoint)));
        }

        /// <summary>
        /// 修改用户类型和等级
        /// </summary>
        public void UpdateUser(string user_id, string user_type, int user_level)
        {
            // Convert.ToInt32 throws on non-numeric user_type text before any SQL runs. A null
            // user_type converts to 0.
            ssc.system.manageDB d = db(user_id);
            d.comm.Parameters.Add("@user_type", SqlDbType.Int).Value = Convert.ToInt32(user_type);
            d.comm.Parameters.Add("@user_level", SqlDbType.Int).Value = user_level;
            d.comm.Parameters.Add("@now", SqlDbType.DateTime).Value = DateTime.Now;
            d.excuteSQL("UPDATE [user] SET user_type=@user_type,user_level=@user_level,update_time=@now WHERE [user_id]=@user_id");
        }

        /// <summary>
        /// 修改真实姓名
        /// </summary>
        public void UpdateUser_name(string user_id, string user_name)
        {
            set(user_id, "user_name", SqlDbType.NVarChar, user_name);
        }

        /// <summary>
        /// 保存 PT 平台账号
        /// </summary>
        public void createPTUser(string user_id, string pt_user_id, string pt_pwd)
        {
            // Only the two PT columns change, and update_time is left untouched, unlike the other
            // updates in this class.
            ssc.system.manageDB d = db(user_id);
            d.comm.Parameters.Add("@pt_user_id", SqlDbType.NVarChar, 50).Value = pt_user_id ?? "";
            d.comm.Parameters.Add("@pt_pwd", SqlDbType.NVarChar, 50).Value = pt_pwd ?? "";
            d.excuteSQL("UPDATE [user] SET pt_user_id=@pt_user_id,pt_pwd=@pt_pwd WHERE [user_id]=@user_id");
        }
    }
}
