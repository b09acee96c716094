/*
 * Generates a local admin account name and password for an agent, and stores such an account on
 * the agent's row in the user table. createLocalPTAccount only produces values and touches no
 * storage, while syncProxy writes whatever name and password it is given, encrypting the password
 * first.
 */
using System;
using System.Configuration;
using System.Data;

namespace paul.PTApi
{
    public static class PTUtil
    {
        /// <summary>
        /// 为代理生成本地的 PT 管理员账户名（前缀 + A + 随机4位 + 代理名拼音，大写，最长20位）和密码
        /// </summary>
        public static PTAccount createLocalPTAccount(string tag, string userUp)
        {
            // Length example: a three-character tag plus "A" plus the four-character key fill
            // eight characters, so at most twelve pinyin characters survive the cut below.
            string name = ((tag ?? "") + "A" + paul.BBINAPI.CBBINAPIUtil.GetAKey(4) + paul.BBINAPI.PinYinConverter.Get(userUp)).ToUpper();
            if (name.Length > 20)
            {
                name = name.Substring(0, 20);
            }
            PTAccount account = new PTAccount();
            account.ptName = name;
            // Taken from the hash of a freshly generated GUID, so it is not derived from the
            // agent's data.
            account.ptPwd = paul.validator.md5.getMd5(Guid.NewGuid().ToString()).Substring(0, 10);
            return account;
        }

        /// <summary>
        /// 把代理的 PT 管理员账户记到代理的用户资料（pt_user_id，pt_pwd 以 LOGIN_PWD_KEY 加密，同玩家账户）
        /// </summary>
        public static void syncProxy(string userUp, string adminName, string password)
        {
            string key = ConfigurationManager.AppSettings["LOGIN_PWD_KEY"];
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@pt_user_id", SqlDbType.NVarChar, 50).Value = adminName;
            db.comm.Parameters.Add("@pt_pwd", SqlDbType.NVarChar, 50).Value = ClsDatabase.StringUtil.encrypt(password, key);
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = userUp;
            // If no row has this user_id, the UPDATE changes nothing.
            db.excuteSQL("UPDATE [user] SET [pt_user_id]=@pt_user_id,[pt_pwd]=@pt_pwd WHERE [user_id]=@user_id");
        }
    }
}
