/*
 * Runs operations on behalf of a current user, which the constructors set either by token through
 * the inherited Login or directly by user number. Both paths leave user and isExist filled in for
 * later calls. CheckLoginStatus logs in again with the given token and checks both that the user
 * exists and that it is not locked. SaveSetting writes one setting row keyed by user, category and
 * name: it updates first and inserts only when no row matched. getCountAndMoneyByMonth looks up
 * another user by number and summarises the current calendar month from the report table.
 */
using System;
using System.Data;

namespace paul.services
{
    /// <summary>
    /// 以某个用户（token、用户编号或先 Login）为当前用户的服务：登录检查、开下级、玩家设置、推荐活动统计
    /// </summary>
    public class serverUser_sub : dbserverUser
    {
        public serverUser_sub()
        {
        }

        /// <summary>
        /// 按 token
        /// </summary>
        public serverUser_sub(string token)
        {
            bool ok;
            // The ok result is discarded; callers read isExist afterwards to learn whether the
            // token matched a user.
            Login(token, out ok);
        }

        /// <summary>
        /// 按用户编号（如邀请码 10214）
        /// </summary>
        public serverUser_sub(int user_number)
        {
            user = new paul.user.userClass(user_number, true);
            isExist = user.isExist;
        }

        /// <summary>
        /// token 是否对应一个未冻结的用户
        /// </summary>
        public bool CheckLoginStatus(string token)
        {
            bool ok;
            Login(token, out ok);
            // Short-circuit: the lock column is only read after a successful login, so a missing
            // user never reaches it. Any lock value other than "是" counts as not locked.
            return ok && user.getUserInfo("lock") != "是";
        }

        /// <summary>
        /// 保存玩家设置（每个用户每个分类和名称一行）
        /// </summary>
        public void SaveSetting(BraveNo.Entity.UserSetting setting)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user.user_id;
            db.comm.Parameters.Add("@category", SqlDbType.NVarChar, 50).Value = setting.Category ?? "";
            db.comm.Parameters.Add("@attribute_name", SqlDbType.NVarChar, 100).Value = setting.Name ?? "";
            db.comm.Parameters.Add("@attribute_value", SqlDbType.NVarChar).Value = setting.Value ?? "";
            db.comm.Parameters.Add("@now", SqlDbType.DateTime).Value = DateTime.Now;
            // An update that affects 0 rows means no row exists yet for this user, category and
            // name, so the same parameters are reused for the insert. Null category, name or value
            // are stored as empty strings.
            if (db.excuteSQL("UPDATE [user_settings] SET attribute_value=@attribute_value,Enabled=1,DateInserted=@now WHERE [user_id]=@user_id AND category=@category AND attribute_name=@attribute_name") == 0)
            {
                db.excuteSQL("INSERT INTO [user_settings] ([user_id],[category],[attribute_name],[attribute_value],[Enabled],[DateInserted]) VALUES (@user_id,@category,@attribute_name,@attribute_value,1,@now)");
            }
        }

        /// <summary>
        /// 用户本月的充值次数（有充值的报表日数）和投注金额（report 表）；本月没有充值时返回 null
        /// </summary>
        public string[] getCountAndMoneyByMonth(string user_number)
        {
            // Convert.ToInt32 throws on a non-numeric user_number instead of returning null.
            paul.user.userClass u = new paul.user.userClass(Convert.ToInt32(user_number), true);
            if (!u.isExist)
            {
                return null;
            }
            DateTime begin = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = u.user_id;
            db.comm.Parameters.Add("@begin", SqlDbType.DateTime).Value = begin;
            // The range ends one second before the next month starts, so BETWEEN covers the whole
            // month; in March it runs from 1 March 00:00:00 to 31 March 23:59:59.
            db.comm.Parameters.Add("@end", SqlDbType.DateTime).Value = begin.AddMonths(1).AddSeconds(-1);
            // Counts report rows in the month that have a positive chongzhi; it does not sum the
            // recharge amounts.
            int count = db.getRecordQuantity("SELECT COUNT(*) FROM [report] WHERE [user_id]=@user_id AND chongzhi>0 AND date_time BETWEEN @begin AND @end");
            if (count == 0)
            {
                return null;
            }
            // The bet sum covers all of the month's rows, including rows without a recharge, and
            // is formatted with two decimals, so 1234.5 becomes "1234.50".
            decimal bet = db.getDecimalQuantity("SELECT SUM(bet) FROM [report] WHERE [user_id]=@user_id AND date_time BETWEEN @begin AND @end");
            return new string[] { count.ToString(), bet.ToString("0.00") };
        }
    }
}
