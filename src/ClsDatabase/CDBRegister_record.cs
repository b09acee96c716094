/*
 * Stores one address and contact registration per user in register_record. addRegisterRecord and
 * updateRegisterRecord get a command with the same parameters from fill, then run an INSERT or an
 * UPDATE keyed by user_id. loadRegisterRecord4UserId reads the first matching row back.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 收货地址登记 register_record（每个用户一行）
    /// </summary>
    public class CDBRegister_record
    {
        /// <summary>
        /// 新增登记
        /// </summary>
        public void addRegisterRecord(string name, string phone, string address, string qq, string email, string user_id, string remark)
        {
            ssc.system.manageDB db = fill(name, phone, address, qq, email, user_id, remark);
            // date_time is taken from @now, the web server's local clock at the moment fill ran.
            db.excuteSQL("INSERT INTO [register_record] ([user_id],[name],[phone],[address],[qq],[email],[remark],[date_time]) VALUES (@user_id,@name,@phone,@address,@qq,@email,@remark,@now)");
        }

        /// <summary>
        /// 修改登记
        /// </summary>
        public void updateRegisterRecord(string name, string phone, string address, string qq, string email, string user_id, string remark)
        {
            ssc.system.manageDB db = fill(name, phone, address, qq, email, user_id, remark);
            // The UPDATE matches on user_id only. When the user has no row, nothing changes and no
            // row is created, so an insert must have run first.
            db.excuteSQL("UPDATE [register_record] SET [name]=@name,[phone]=@phone,[address]=@address,[qq]=@qq,[email]=@email,[remark]=@remark,[date_time]=@now WHERE [user_id]=@user_id");
        }

        /// <summary>
        /// 用户的登记，没有时为 null
        /// </summary>
        public DataRow loadRegisterRecord4UserId(string user_id)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id ?? "";
            DataTable dt = db.getDataTable("SELECT * FROM [register_record] WHERE [user_id]=@user_id");
            // Only the first row is returned, and an empty result gives null.
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        private static ssc.system.manageDB fill(string name, string phone, string address, string qq, string email, string user_id, string remark)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id ?? "";
            db.comm.Parameters.Add("@name", SqlDbType.NVarChar, 50).Value = name ?? "";
            db.comm.Parameters.Add("@phone", SqlDbType.NVarChar, 50).Value = phone ?? "";
            db.comm.Parameters.Add("@address", SqlDbType.NVarChar, 500).Value = address ?? "";
            db.comm.Parameters.Add("@qq", SqlDbType.NVarChar, 50).Value = qq ?? "";
            db.comm.Parameters.Add("@email", SqlDbType.NVarChar, 100).Value = email ?? "";
            db.comm.Parameters.Add("@remark", SqlDbType.NVarChar, 500).Value = remark ?? "";
            db.comm.Parameters.Add("@now", SqlDbType.DateTime).Value = DateTime.Now;
            return db;
        }
    }
}
