/*
 * Loads one row of the user table into public fields, looked up by token, user_id or user_number.
 * Its methods then read or update that same row by user_id. load fills isExist and the fields
 * once. getUserInfo, GetUserInfos, the money readers and the update methods query again on every
 * call, so they see changes made after construction. Column names given to GetUserInfos are
 * checked against an identifier pattern before they go into SQL, and values always go through
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;

namespace paul.user
{
    /// <summary>
    /// 用户：[user] 表的一行（按用户名、token 或用户编号读取）。
    /// 字段在构造时读出；余额、冻结金额和 getUserInfo 每次都从数据库读取最新值。
    /// 冻结金额保存在 [user].bet_money。
    /// </summary>
    public class userClass
    {
        /// <summary>
        /// 用户类型 user_type
        /// </summary>
        public static class UserType
        {
            public const int Admin = 0;
            /// <summary>总代理</summary>
            public const int ZongDaiLi = 1;
            /// <summary>代理</summary>
            public const int DaiLi = 2;
            /// <summary>会员</summary>
            public const int NormalMember = 3;
        }

        /// <summary>
        /// VIP 等级与对应客服
        /// </summary>
        public class Vip
        {
            public string vipCode;
            public string vipName;
            public string vipKefu;
        }

        /// <summary>
        /// Allows only ASCII letters, digits and underscores, with no leading digit: "user_money"
        /// passes, while "user money" or "[x]" are rejected.
        /// </summary>
        private static readonly Regex fieldName = new Regex("^[A-Za-z_][A-Za-z0-9_]*$");

        public bool isExist;
        public int id;
        public string user_id = "";
        public string user_name = "";
        public int user_type;
        public string user_up = "";
        public int user_level;
        public string user_number = "";
        public string lottery_pan = "";
        public string server_zone = "";
        public string bank_ceng = "";
        public string bank_number = "";
        public string bank_user = "";
        public string is_xuxian = "";
        public string is_bet_alert = "";
        public string is_show_betconfirm = "";
        public string poker_user_id = "";
        /// <summary>
        /// This default stays for users who are not found; load replaces it with one built from the
        /// row's vip_level.
        /// </summary>
        public Vip vip = new Vip { vipCode = "0", vipName = "VIP0", vipKefu = "" };

        /// <summary>
        /// 按用户名读取
        /// </summary>
        public userClass(string userId)
            : this(userId, false)
        {
        }

        /// <summary>
        /// isToken=true 时按 token 读取，否则按用户名
        /// </summary>
        public userClass(string tokenOrUserId, bool isToken)
        {
            // A null token or name becomes "", which load treats as not found without querying.
            load(isToken ? "token" : "user_id", tokenOrUserId ?? "");
        }

        /// <summary>
        /// 按用户编号 user_number 读取（第二个参数不影响查找）
        /// </summary>
        public userClass(int user_number, bool byNumber)
        {
            // The number is looked up as text through the same NVarChar parameter as the other
            // keys.
            load("user_number", user_number.ToString());
        }

        private void load(string column, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@value", SqlDbType.NVarChar, 100).Value = value;
            // Only fixed column names from the constructors reach this concatenation, and the
            // value is a parameter. If several rows match, the first one is used.
            DataTable dt = db.getDataTable("SELECT * FROM [user] WHERE [" + column + "]=@value");
            if (dt.Rows.Count == 0)
            {
                return;
            }
            DataRow r = dt.Rows[0];
            isExist = true;
            id = Convert.ToInt32(r["id"]);
            user_id = r["user_id"].ToString();
            user_name = r["user_name"].ToString();
            user_type = Convert.ToInt32(r["user_type"]);
            user_up = r["user_up"].ToString();
            // user_level and vip_level fall back to 0 when null, while id and user_type must be
            // non-null for Convert.ToInt32. Text fields read a database null as "".
            user_level = r["user_level"] == DBNull.Value ? 0 : Convert.ToInt32(r["user_level"]);
            user_number = r["user_number"].ToString();
            lottery_pan = r["lottery_pan"].ToString();
            server_zone = r["server_zone"].ToString();
            bank_ceng = r["bank_ceng"].ToString();
            bank_number = r["bank_number"].ToString();
            bank_user = r["bank_user"].ToString();
            is_xuxian = r["is_xuxian"].ToString();
            is_bet_alert = r["is_bet_alert"].ToString();
            is_show_betconfirm = r["is_show_betconfirm"].ToString();
            poker_user_id = r["poker_user_id"].ToString();
            int vipLevel = r["vip_level"] == DBNull.Value ? 0 : Convert.ToInt32(r["vip_level"]);
            // The service contact is drawn at random on each load, so two instances of the same
            // user can show different contacts.
            vip = new Vip { vipCode = vipLevel.ToString(), vipName = "VIP" + vipLevel, vipKefu = randomKefu() };
        }

        /// <summary>
        /// 从 system_config VIP_KEFU（逗号分隔）中随机取一名客服
        /// </summary>
        private static string randomKefu()
        {
            // Empty entries are dropped, so "a,,b," gives two names; padding is trimmed from the
            // chosen name.
            string[] all = new ClsDatabase.CDBSystem_config().GetInfo("VIP_KEFU").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return all.Length == 0 ? "" : all[new Random().Next(all.Length)].Trim();
        }

        /// <summary>
        /// VIP 名称
        /// </summary>
        public string vipName
        {
            get { return vip.vipName; }
        }

        /// <summary>
        /// 读取当前用户的一个字段（最新值），字段为空或用户不存在时返回 ""
        /// </summary>
        public string getUserInfo(string field)
        {
            object value;
            // value stays null when the user row is missing, which returns ""; database nulls were
            // already turned into "" by GetUserInfos.
            GetUserInfos(field).TryGetValue(field, out value);
            return value == null ? "" : value.ToString();
        }

        /// <summary>
        /// 一次读取多个字段，如 "user_money,bank_name,bank_number"
        /// </summary>
        public Dictionary<string, object> GetUserInfos(string fields)
        {
            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            List<string> columns = new List<string>();
            // fields must not be null. Every name is trimmed and validated before any query runs,
            // so one bad name aborts the whole read.
            foreach (string f in fields.Split(','))
            {
                string name = f.Trim();
                if (!fieldName.IsMatch(name))
                {
                    throw new ArgumentException("字段名无效: " + name);
                }
                // Each validated name is bracketed, so "user_money, bank_name" becomes
                // "[user_money],[bank_name]".
                columns.Add("[" + name + "]");
            }
            DataTable dt = getRow(string.Join(",", columns.ToArray()));
            if (dt.Rows.Count > 0)
            {
                foreach (DataColumn c in dt.Columns)
                {
                    // Keys are the column names as the query returns them; the case-insensitive
                    // comparer lets callers look them up in any casing. Database nulls are stored
                    // as "".
                    values[c.ColumnName] = dt.Rows[0][c] == DBNull.Value ? "" : dt.Rows[0][c];
                }
            }
            return values;
        }

        /// <summary>
        /// 当前用户的整行
        /// </summary>
        public DataTable getUserTable()
        {
            return getRow("*");
        }

        private DataTable getRow(string columns)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            // Every read and write in this class after construction is keyed on user_id, not on id
            // or token.
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id;
            return db.getDataTable("SELECT " + columns + " FROM [user] WHERE [user_id]=@user_id");
        }

        private void execute(string sql, string name, SqlDbType type, object value)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id;
            if (name != null)
            {
                // Disconnect passes a null name, so only @user_id is added.
                db.comm.Parameters.Add(name, type).Value = value;
            }
            db.excuteSQL(sql);
        }

        /// <summary>
        /// 冻结金额
        /// </summary>
        public double mone_dongjie()
        {
            return Utity.Common.CUtil.string2double(getUserInfo("bet_money"));
        }

        /// <summary>
        /// 设定冻结金额
        /// </summary>
        public void updateMoney_dongjie(double money)
        {
            // This replaces the frozen amount outright rather than adding to it.
            execute("UPDATE [user] SET bet_money=@money WHERE [user_id]=@user_id", "@money", SqlDbType.Decimal, Convert.ToDecimal(money));
        }

        /// <summary>
        /// 余额加减（money 为负数时扣款）；资金明细由调用方记录
        /// </summary>
        public void addMoney(double money)
        {
            // A single relative UPDATE applies the change in the database; nothing here checks
            // that the result stays above zero.
            execute("UPDATE [user] SET user_money=user_money+@money WHERE [user_id]=@user_id", "@money", SqlDbType.Decimal, Convert.ToDecimal(money));
        }

        /// <summary>
        /// 可用金额 = 余额 - 冻结金额
        /// </summary>
        public decimal GetAvailablePoint()
        {
            Dictionary<string, object> v = GetUserInfos("user_money,bet_money");
            if (v.Count == 0)
            {
                return 0;
            }
            // For example, user_money 500 and bet_money 120 give 380; a missing row, signalled by
            // an empty dictionary above, gives 0.
            return Utity.Common.CUtil.string2decimal(v["user_money"].ToString()) - Utity.Common.CUtil.string2decimal(v["bet_money"].ToString());
        }

        /// <summary>
        /// 用户的充值银行层级
        /// </summary>
        public string getBank_ceng()
        {
            return getUserInfo("bank_ceng");
        }

        /// <summary>
        /// 用户等级的返点
        /// </summary>
        public double level_value()
        {
            return new ClsDatabase.CDBUser_level().getLevelValueBylevel_id(user_level);
        }

        /// <summary>
        /// upUserId 是否在本用户的上级链上
        /// </summary>
        public bool isMyUserUp(string upUserId)
        {
            return new ClsDatabase.CDBUser().IsUserUpChildren(user_id, upUserId);
        }

        /// <summary>
        /// 生成并保存棋牌平台的用户ID
        /// </summary>
        public string CreatePokerUserId()
        {
            // The ID is derived from user_number, so number 10214 gives "ky10214"; both the field
            // and the stored row are updated.
            poker_user_id = "ky" + user_number;
            execute("UPDATE [user] SET poker_user_id=@poker_user_id WHERE [user_id]=@user_id", "@poker_user_id", SqlDbType.NVarChar, poker_user_id);
            return poker_user_id;
        }

        /// <summary>
        /// 在线：记录最后在线时间
        /// </summary>
        public void onlineLast()
        {
            // The online column uses the text flags 是 and 否, and Disconnect below sets it back to
            // 否.
            execute("UPDATE [user] SET [online]='是',onlineLastTime=@now WHERE [user_id]=@user_id", "@now", SqlDbType.DateTime, DateTime.Now);
        }

        /// <summary>
        /// 离线
        /// </summary>
        public void Disconnect()
        {
            execute("UPDATE [user] SET [online]='否' WHERE [user_id]=@user_id", null, SqlDbType.Int, null);
        }
    }
}
