/*
 * Loads a user's account row, balance, level return value, bank details and per-user settings from
 * the database into BraveNo.Entity objects, and saves single settings back. Each constructor
 * builds a paul.user.userClass from a token, a user id or a user number and copies its existence
 * flag. Every data method reads the user id from that object, so one of those constructors must
 * run first. GetUserInfo adds settings rows on top of GetUserInfoWithoutSetting, which creates the
 * empty settings list that GetUserInfo fills.
 */
using System;
using System.Collections.Generic;
using System.Data;


namespace SSCMobile.Controllers
{
    public class serverUser : paul.services.dbserverUser
    {
        /// <summary>
        /// This constructor sets neither user nor isExist, and every data method below dereferences
        /// user.
        /// </summary>
        public serverUser() { }
        /// <summary>
        /// A call with one string argument binds here, not to the (string, bool) overload, because
        /// C# prefers the candidate that needs no default argument.
        /// </summary>
        public serverUser(string token)
        {
            user = new paul.user.userClass(token, true);
            isExist = user.isExist;
        }

        /// <summary>
        /// This overload is reached only when the bool is passed explicitly; isToken is never read,
        /// and the id goes to the one-argument userClass constructor.
        /// </summary>
        public serverUser(string userId, bool isToken = false)
        {
            user = new paul.user.userClass(userId);
            isExist = user.isExist;
        }

        /// <summary>
        /// Looks the user up by number instead of by id, passing true as the second argument the
        /// same way the token constructor does.
        /// </summary>
        public serverUser(int user_number)
        {
            user = new paul.user.userClass(user_number, true);
            isExist = user.isExist;
        }

        /// <summary>
        /// 保存玩家设置
        /// </summary>
        /// <param name="setting"></param>
        public void SaveSetting(BraveNo.Entity.UserSetting setting)
        {
            // One manageDB and its command serve both the lookup and the write, so the parameters
            // are cleared before each statement to drop the previous set.
            ssc.system.manageDB mg = new ssc.system.manageDB();
            mg.comm.Parameters.Clear();
            mg.comm.Parameters.Add("@user_id", System.Data.SqlDbType.VarChar).Value = this.user.user_id;
            mg.comm.Parameters.Add("@category", System.Data.SqlDbType.VarChar).Value = setting.Category;
            mg.comm.Parameters.Add("@attribute_name", System.Data.SqlDbType.VarChar).Value = setting.Name;
            // A row matching user id, category and attribute name selects the update branch; no
            // match selects the insert branch. Saving the same key a second time therefore updates
            // the existing row.
            if (mg.getDataTable("select * from user_settings where user_id=@user_id and @category=category and attribute_name=@attribute_name").Rows.Count > 0)
            {
                // Overwrites the value, sets Enabled to 1 and stamps the current time, so a saved
                // setting is always enabled whatever the caller's object held.
                var sql = "update [user_settings] set attribute_value=@attribute_value, Enabled=@Enabled, DateInserted=@DateInserted where user_id=@user_id and category=@category and attribute_name=@attribute_name";
                mg.comm.Parameters.Clear();
                mg.comm.Parameters.AddWithValue("@user_id", this.user.user_id);
                mg.comm.Parameters.AddWithValue("@category", setting.Category);
                mg.comm.Parameters.AddWithValue("@attribute_name", setting.Name);
                mg.comm.Parameters.AddWithValue("@attribute_value", setting.Value);
                mg.comm.Parameters.AddWithValue("@DateInserted", DateTime.Now);
                mg.comm.Parameters.AddWithValue("@Enabled", 1);
                mg.excuteSQL(sql);
            }
            else
            {
                // Creates the row with Enabled 1 and the current time, the same values the update
                // branch writes.
                var sql = "insert [user_settings] ([user_id],[category],[attribute_name],[attribute_value],[Enabled],[DateInserted]) values(@user_id,@category ,@attribute_name, @attribute_value, @Enabled, @DateInserted)";
                mg.comm.Parameters.Clear();
                mg.comm.Parameters.AddWithValue("@user_id", this.user.user_id);
                mg.comm.Parameters.AddWithValue("@category", setting.Category);
                mg.comm.Parameters.AddWithValue("@attribute_name", setting.Name);
                mg.comm.Parameters.AddWithValue("@attribute_value", setting.Value);
                mg.comm.Parameters.AddWithValue("@DateInserted", DateTime.Now);
                mg.comm.Parameters.AddWithValue("@Enabled", 1);
                mg.comm.Parameters.AddWithValue("@id", setting.Id);
                mg.excuteSQL(sql);
            }
        }


        /// <summary>
        /// 获得玩家只有金额信息的资料
        /// </summary>
        /// <returns></returns>
        public BraveNo.Entity.User GetUserMoney()
        {
            ssc.system.manageDB mg = new ssc.system.manageDB();
            string sql = "select top 1 a.*,b.level_value from [user] as a left join user_level as b on a.user_level=b.id where user_id=@user_id";
            mg.comm.Parameters.AddWithValue("@user_id", this.user.user_id);
            System.Data.DataTable query = mg.getDataTable(sql);

            if (query.Rows.Count > 0)
            {
                // The balance comes from the row's user_money, while the frozen amount comes from
                // userClass rather than from this query.
                decimal GamePoint = Utity.Common.CUtil.string2decimal(query.Rows[0]["user_money"].ToString());
                decimal FreezePoint = Convert.ToDecimal(this.user.mone_dongjie());
                // Example: user_money 100 and a frozen amount of 30 give AvailablePoint 70. The
                // result can go negative if the frozen amount exceeds the balance.
                decimal AvailablePoint = GamePoint - FreezePoint;
                // Id parses user_number and throws if it is not an integer. UserMoney, AllMoney
                // and Pid are fixed at zero, and NickName repeats the user id.
                return new BraveNo.Entity.User()
                {
                    Id = int.Parse(this.user.user_number),
                    Username = this.user.user_id,
                    UserMoney = 0,
                    AllMoney = 0,
                    GamePoint = GamePoint,
                    AvailablePoint = AvailablePoint,
                    FreezePoint = FreezePoint,
                    NickName = this.user.user_id,
                    Pid = 0
                };
            }
            // No matching user row yields null rather than an empty User.
            return null;
        }
        public BraveNo.Entity.User GetUserInfo()
        {
            // Builds the base profile first. Its UserSettings list starts empty, and this method
            // appends one entry per settings row.
            var result = GetUserInfoWithoutSetting();

            ssc.system.manageDB mg = new ssc.system.manageDB();
            mg.comm.Parameters.AddWithValue("@user_id", user.user_id);
            string sql = "SELECT * FROM [user_settings] WHERE [user_id]=@user_id";
            var dt = mg.getDataTable(sql);
            // Every settings row for the user is returned, including disabled ones, in whatever
            // order the query yields.
            foreach (DataRow dr in dt.Rows)
            {
                var setting = new BraveNo.Entity.UserSetting();
                setting.Id = int.Parse(dr["id"].ToString());
                setting.Category = dr["category"].ToString();
                setting.Name = dr["attribute_name"].ToString();
                setting.Value = dr["attribute_value"].ToString();
                // Only the text "0" counts as disabled. For example, "1", "" and "True" all give
                // Enabled true.
                setting.Enabled = dr["Enabled"].ToString()!="0";
                // DateInserted holds the time of this read, not a stored column value.
                setting.DateInserted = DateTime.Now;
                result.UserSettings.Add(setting);
            }
            return result;
        }
        /// <summary>
        /// 获得玩家资料
        /// </summary>
        /// <returns></returns>
        public BraveNo.Entity.User GetUserInfoWithoutSetting()
        {
            ssc.system.manageDB mg = new ssc.system.manageDB();
            // The left join keeps the user row even when no level row matches; level_value is then
            // null.
            string sql = "select top 1 a.*,b.level_value from [user] as a left join user_level as b on a.user_level=b.level_id where user_id=@user_id";
            mg.comm.Parameters.AddWithValue("@user_id", this.user.user_id);
            System.Data.DataTable query = mg.getDataTable(sql);

            if (query.Rows.Count > 0)
            {
                DataRow row = query.Rows[0];
                decimal GamePoint = Utity.Common.CUtil.string2decimal(row["user_money"].ToString());
                decimal FreezePoint = Convert.ToDecimal(this.user.mone_dongjie());
                decimal AvailablePoint = GamePoint - FreezePoint;
                BraveNo.Entity.User user = new BraveNo.Entity.User();
                user.Id = int.Parse(this.user.user_number);
                user.Username = this.user.user_id;
                user.UserMoney = 0;
                user.AllMoney = 0;
                // Each listed user type gets a display label. A type not listed leaves UserType
                // unset.
                switch (this.user.user_type)
                {
                    case paul.user.userClass.UserType.Admin: user.UserType = "管理员"; break;
                    case paul.user.userClass.UserType.ZongDaiLi: user.UserType = "总代理"; break;
                    case paul.user.userClass.UserType.DaiLi: user.UserType = "代理商"; break;
                    case paul.user.userClass.UserType.NormalMember:
                        user.UserType = "会员"; break;
                };
                // The same level value is copied into both ReturnPoint and LevelReturnPoint.
                decimal LevelReturnPoint = Utity.Common.CUtil.string2decimal(row["level_value"].ToString());
                user.GamePoint = GamePoint;
                user.AvailablePoint = AvailablePoint;
                user.FreezePoint = FreezePoint;
                user.NickName = this.user.user_id;
                user.Pid = 0;
                user.ReturnPoint = LevelReturnPoint;
                user.LevelReturnPoint = LevelReturnPoint;
                user.Activated = 0;
                user.Email = "";
                // Both times come from onlineLastTime. DateTime.Parse throws if the column is
                // empty or not a date.
                user.LastLogonTime = DateTime.Parse(row["onlineLastTime"].ToString());
                user.LastOnlineTime = DateTime.Parse(row["onlineLastTime"].ToString());
                user.ChildCount = 0;
                user.SocketPort = 0;
                user.SocketIP = "";
                // Callers such as GetUserInfo can add to this list without a null check.
                user.UserSettings = new List<BraveNo.Entity.UserSetting>();
                var accName = row["bank_user"].ToString();
                // BankInfo is never null. Its fields stay at their defaults when no account holder
                // name is stored.
                user.BankInfo = new BraveNo.Entity.UserBankInfo();

                // Bank details are filled only when bank_user has text, so a stored account number
                // without a holder name is ignored.
                if (!string.IsNullOrEmpty(accName))
                {
                    user.BankInfo.Id = 0;
                    // The account number goes through the same formatting helper as the holder
                    // name.
                    user.BankInfo.AccName = paul.user.CStaticUtitl.FormatBank_Name(accName);
                    user.BankInfo.AccNo = paul.user.CStaticUtitl.FormatBank_Name(row["bank_number"].ToString());
                    var bankName = row["bank_name"].ToString();
                    
                    // Maps the stored bank or payment service name text to a PaymentType value by
                    // exact string match. An unrecognised name leaves PaymentType at its default.
                    switch (bankName)
                    {
                        case "中国工商银行":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankICBC;
                            break;
                        case "支付宝":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.OnlineAlipay;
                            break;
                        case "中国建设银行":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankCCB;
                            break;
                        case "财付通":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.OnlineTenpay;
                            break;
                        case "中国农业银行":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankABC;
                            break;
                        case "福建农村信用社":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankFJNX;
                            break;
                        case "邮政储蓄银行":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankYZCX;
                            break;
                        case "交通银行":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankBOCOM;
                            break;
                        case "招商银行":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankCMB;
                            break;
                        case "中信银行":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankCNCB;
                            break;
                        case "中国民生银行":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankCMBC;
                            break;
                        case "光大银行":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankCEBBANK;
                            break;
                        case "华夏银行":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankHXB;
                            break;
                        case "中国银行":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankBOC;
                            break;
                        case "兴业银行":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankCIB;
                            break;
                        case "深圳平安银行":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankSPDB;
                            break;
                        case "上海浦东发展银行":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankSDB;
                            break;
                        case "北京银行":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankBCCB;
                            break;
                        case "农村信用合作社":
                            user.BankInfo.PaymentType = BraveNo.Entity.PaymentType.BankRCC;
                            break;
                    }
                }
                // Returns the profile with bank details mapped where available and an empty
                // settings list.
                return user;
            }
            // Returns null when the user id has no row.
            return null;
        }
    }
}
