/*
 * User account service built on servermain, using its user, isExist, Login and Result members.
 * login checks credentials against [user], refuses locked accounts, stores sessionId as the token,
 * marks the user online, and then calls Login to load the session user. The password, bank card
 * and sub-account methods all require a logged-in user and return Result XML. Each method creates
 * its own manageDB and reuses that command's parameter list, clearing it where a later statement
 * needs a different set.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;

namespace paul.services
{
    /// <summary>
    /// 用户服务：登录、密码、银行卡、开下级。
    /// 写操作返回 servermain.Result 的 XML（result yes/no，message）。
    /// </summary>
    public class dbserverUser : servermain
    {
        /// <summary>
        /// In .NET, \w also matches Unicode letters and digits such as Chinese characters, so names
        /// of 1 to 20 such characters pass.
        /// </summary>
        private static readonly Regex userNameRule = new Regex(@"^\w{1,20}$");

        public dbserverUser()
        {
        }

        /// <summary>
        /// 用户名密码登录。成功时新的 sessionId 存为用户的 token（原来的登录随之失效），记录登录日志。
        /// </summary>
        /// <param name="ip">登录IP</param>
        /// <param name="source">登录来源（客户端说明）</param>
        /// <param name="user_id">用户名</param>
        /// <param name="checkCode">未使用</param>
        /// <param name="md5pwd">MD5后的密码</param>
        /// <param name="sessionId">新的 token</param>
        /// <param name="success">是否成功</param>
        /// <returns>提示</returns>
        public string login(string ip, string source, string user_id, string checkCode, string md5pwd, string sessionId, ref bool success)
        {
            // Reset first, so a failed attempt leaves no user from an earlier login on this
            // instance.
            success = false;
            user = null;
            isExist = false;
            if (string.IsNullOrEmpty(user_id) || string.IsNullOrEmpty(md5pwd) || string.IsNullOrEmpty(sessionId))
            {
                return "用户名或密码错误";
            }
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id;
            DataTable dt = db.getDataTable("SELECT [user_id],[user_pwd],[lock] FROM [user] WHERE [user_id]=@user_id");
            // The hash is compared ignoring case, so upper- and lower-case hex both match; an
            // unknown name and a wrong password get the same reply.
            if (dt.Rows.Count == 0 || !md5pwd.Equals(dt.Rows[0]["user_pwd"].ToString(), StringComparison.OrdinalIgnoreCase))
            {
                ClsDatabase.CDBSystemLog.addlog(user_id, "登录失败", source, ip);
                return "用户名或密码错误";
            }
            // Continues with the stored spelling of the name, so the logs and the update use the
            // database value.
            user_id = dt.Rows[0]["user_id"].ToString();
            if (dt.Rows[0]["lock"].ToString() == "是")
            {
                ClsDatabase.CDBSystemLog.addlog(user_id, "登录失败", "帐号已冻结 " + source, ip);
                return "您的帐号暂时无法登录，请联系客服";
            }
            // The SELECT's parameter is still attached, so the list is rebuilt before adding the
            // token and time.
            db.comm.Parameters.Clear();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id;
            db.comm.Parameters.Add("@token", SqlDbType.NVarChar, 100).Value = sessionId;
            db.comm.Parameters.Add("@now", SqlDbType.DateTime).Value = DateTime.Now;
            // The token and online marks are written before Login runs, which presumably looks the
            // session up by this token.
            db.excuteSQL("UPDATE [user] SET token=@token,[online]='是',onlineLastTime=@now WHERE [user_id]=@user_id");
            ClsDatabase.CDBSystemLog.addlog(user_id, "登录成功", source, ip);
            // If Login fails here, the database update and success log are already written, but
            // the caller is told the login failed.
            Login(sessionId, out success);
            return success ? "登录成功" : "用户名或密码错误";
        }

        /// <summary>
        /// 修改登录密码（参数均为MD5）
        /// </summary>
        public string userPassword(string newPwd, string oldPwd)
        {
            return changePassword("user_pwd", newPwd, oldPwd, "原密码错误", "修改密码成功");
        }

        /// <summary>
        /// 修改资金密码（参数均为MD5）
        /// </summary>
        public string userPasswordMoney(string newPwd, string oldPwd)
        {
            return changePassword("user_pwd_money", newPwd, oldPwd, "原资金密码错误", "资金密码修改成功");
        }

        /// <summary>
        /// column is always one of two fixed names supplied by the public wrappers and is
        /// bracket-quoted into the SQL text.
        /// </summary>
        private string changePassword(string column, string newPwd, string oldPwd, string wrongOld, string done)
        {
            if (!isExist)
            {
                return Result(false, NOT_LOGIN);
            }
            if (string.IsNullOrEmpty(newPwd))
            {
                return Result(false, "请填写新密码");
            }
            // Compared ignoring case, like login, so the same hash in either letter case is
            // accepted.
            if (!string.Equals(user.getUserInfo(column), oldPwd, StringComparison.OrdinalIgnoreCase))
            {
                return Result(false, wrongOld);
            }
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user.user_id;
            db.comm.Parameters.Add("@pwd", SqlDbType.VarChar, 50).Value = newPwd;
            db.comm.Parameters.Add("@now", SqlDbType.DateTime).Value = DateTime.Now;
            // update_time is stamped along with the new hash.
            db.excuteSQL("UPDATE [user] SET [" + column + "]=@pwd,update_time=@now WHERE [user_id]=@user_id");
            return Result(true, done);
        }

        /// <summary>
        /// 绑定或修改银行卡（不校验资金密码）。前三个参数（开户地址、省、市）不保存。
        /// </summary>
        public string userBank(string bank_address, string province, string city, string bank_name, string bank_number, string bank_user)
        {
            return saveBank(bank_name, bank_number, bank_user, null);
        }

        /// <summary>
        /// 绑定或修改银行卡，需要资金密码（MD5）
        /// </summary>
        public string userBank(string bank_address, string province, string city, string bank_name, string bank_number, string bank_user, string md5MoneyPwd)
        {
            // Null becomes "", so this overload always checks the money password; only the other
            // overload passes null, which skips the check in saveBank.
            return saveBank(bank_name, bank_number, bank_user, md5MoneyPwd ?? "");
        }

        private string saveBank(string bank_name, string bank_number, string bank_user, string md5MoneyPwd)
        {
            if (!isExist)
            {
                return Result(false, NOT_LOGIN);
            }
            bank_name = (bank_name ?? "").Trim();
            bank_number = (bank_number ?? "").Trim();
            bank_user = (bank_user ?? "").Trim();
            // A null md5MoneyPwd means no check; an empty string is compared like any other value.
            if (md5MoneyPwd != null && !string.Equals(user.getUserInfo("user_pwd_money"), md5MoneyPwd, StringComparison.OrdinalIgnoreCase))
            {
                return Result(false, "资金密码错误");
            }
            // The card number must be 5 to 50 characters from digits, letters, @ . _ -; for
            // example "6222 0000" fails because trimming removes only leading and trailing spaces.
            if (bank_name == "" || bank_user == "" || !Regex.IsMatch(bank_number, "^[0-9A-Za-z@._-]{5,50}$"))
            {
                return Result(false, "请输入正确的银行资料");
            }
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user.user_id;
            db.comm.Parameters.Add("@bank_number", SqlDbType.NVarChar, 100).Value = bank_number;
            // The user's own row is excluded, so saving the same card again is allowed.
            if (db.getRecordQuantity("SELECT COUNT(*) FROM [user] WHERE bank_number=@bank_number AND [user_id]<>@user_id") > 0)
            {
                return Result(false, "此银行卡号已经被使用");
            }
            // Added to the same command, so @user_id and @bank_number from the count query are
            // still present for the update.
            db.comm.Parameters.Add("@bank_name", SqlDbType.NVarChar, 100).Value = bank_name;
            db.comm.Parameters.Add("@bank_user", SqlDbType.NVarChar, 100).Value = bank_user;
            db.comm.Parameters.Add("@now", SqlDbType.DateTime).Value = DateTime.Now;
            db.excuteSQL("UPDATE [user] SET bank_name=@bank_name,bank_number=@bank_number,bank_user=@bank_user,update_time=@now WHERE [user_id]=@user_id");
            // Updates the cached user object so later calls in this session see the new card
            // without reloading.
            user.bank_number = bank_number;
            user.bank_user = bank_user;
            return Result(true, "修改账户信息成功");
        }

        /// <summary>
        /// 返点对应的用户等级
        /// </summary>
        public int getLevelByReturnPoint(decimal returnPoint)
        {
            return new ClsDatabase.CDBUser_level().getLevelByReturnPoint(returnPoint);
        }

        /// <summary>
        /// 在当前用户下开下级，资金密码与登录密码相同
        /// </summary>
        public string addUser(string user_type, string user_id, string md5pwd, string user_level)
        {
            // The money password is set to the login password, and name, phone and email are left
            // blank.
            return addUser(user_type, user_id, md5pwd, user_level, md5pwd, "", "", "");
        }

        /// <summary>
        /// 在当前用户下开下级（代理 2 或会员 3），等级不高于当前用户；用户编号为 100000+id
        /// </summary>
        public string addUser(string user_type, string user_id, string md5pwd, string user_level, string md5MoneyPwd, string real_name, string tel, string email)
        {
            if (!isExist)
            {
                return Result(false, "上级用户不存在");
            }
            // Only non-member accounts may open sub-accounts.
            if (user.user_type == paul.user.userClass.UserType.NormalMember)
            {
                return Result(false, "会员不能开下级");
            }
            // Accepts only the text "2" or "3", so int.Parse below cannot fail.
            if (user_type != "2" && user_type != "3")
            {
                return Result(false, "用户类型错误");
            }
            if (string.IsNullOrEmpty(user_id) || !userNameRule.IsMatch(user_id))
            {
                return Result(false, "用户名只能是字母、数字和下划线");
            }
            if (string.IsNullOrEmpty(md5pwd))
            {
                return Result(false, "密码不能为空");
            }
            int level;
            // The level must parse and exist in the level table before it is compared with the
            // parent's level.
            if (!int.TryParse(user_level, out level) || !new ClsDatabase.CDBUser_level().exists(level))
            {
                return Result(false, "用户等级错误");
            }
            // A numerically higher level than the parent's is refused; an equal level is allowed.
            if (level > user.user_level)
            {
                return Result(false, "返点不能高于上级");
            }
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id;
            if (db.getRecordQuantity("SELECT COUNT(id) FROM [user] WHERE [user_id]=@user_id") > 0)
            {
                return Result(false, "该用户名已经存在");
            }
            DateTime now = DateTime.Now;
            db.comm.Parameters.Add("@user_type", SqlDbType.Int).Value = int.Parse(user_type);
            db.comm.Parameters.Add("@user_up", SqlDbType.NVarChar, 50).Value = user.user_id;
            db.comm.Parameters.Add("@user_level", SqlDbType.Int).Value = level;
            db.comm.Parameters.Add("@user_pwd", SqlDbType.VarChar, 50).Value = md5pwd;
            db.comm.Parameters.Add("@user_pwd_money", SqlDbType.VarChar, 50).Value = md5MoneyPwd ?? "";
            db.comm.Parameters.Add("@user_name", SqlDbType.NVarChar, 50).Value = real_name ?? "";
            db.comm.Parameters.Add("@user_tel", SqlDbType.NVarChar, 50).Value = tel ?? "";
            db.comm.Parameters.Add("@user_email", SqlDbType.NVarChar, 100).Value = email ?? "";
            db.comm.Parameters.Add("@lottery_pan", SqlDbType.NVarChar, 10).Value = user.lottery_pan;
            db.comm.Parameters.Add("@server_zone", SqlDbType.NVarChar, 50).Value = user.server_zone;
            db.comm.Parameters.Add("@bank_ceng", SqlDbType.NVarChar, 100).Value = user.bank_ceng;
            db.comm.Parameters.Add("@now", SqlDbType.DateTime).Value = now;
            // New users start with zero balance and zero frozen money, offline, unlocked and with
            // is_xuxian "否", and they inherit lottery_pan, server_zone and bank_ceng from the
            // parent.
            db.excuteSQL("INSERT INTO [user] ([user_id],[user_type],[user_up],[user_level],[user_pwd],[user_pwd_money],[user_name],[user_tel],[user_email],[lottery_pan],[server_zone],[bank_ceng],[user_money],[bet_money],[online],[lock],[is_xuxian],[date_time],[update_time],[onlineLastTime]) "
                + "VALUES (@user_id,@user_type,@user_up,@user_level,@user_pwd,@user_pwd_money,@user_name,@user_tel,@user_email,@lottery_pan,@server_zone,@bank_ceng,0,0,'否','否','否',@now,@now,@now)");
            // Parameters are cleared so that only @user_id is bound when the new row's id is read.
            db.comm.Parameters.Clear();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id;
            // Reads the new row's database id; for example, id 57 becomes user number 100057.
            int id = db.getRecordQuantity("SELECT id FROM [user] WHERE [user_id]=@user_id");
            db.comm.Parameters.Add("@id", SqlDbType.Int).Value = id;
            db.comm.Parameters.Add("@user_number", SqlDbType.NVarChar, 50).Value = (100000 + id).ToString();
            // The user number is set in a second statement, after the insert, because it depends
            // on the generated id.
            db.excuteSQL("UPDATE [user] SET user_number=@user_number WHERE id=@id");
            return Result(true, "添加用户成功");
        }
    }
}
