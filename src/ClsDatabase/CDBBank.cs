/*
 * Reads the bank receiving-account table. Every query filters to enabled rows and orders them by
 * id ascending. Each method builds a fresh manageDB, binds its filters as parameters and returns
 * the raw DataTable.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 收款账户 bank：每个银行层级（bank_ceng，与用户的 bank_ceng 对应）的收款银行、账号、户名、
    /// 扫码地址 pay_url，以及在线支付的商户号 Mer_code 与密钥 Mer_key。只取启用的账户（status='是'）。
    /// </summary>
    public class CDBBank
    {
        /// <summary>
        /// 某层级下某银行的收款账户
        /// </summary>
        public DataTable getBank(string bank_ceng, string bank_name)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            // Null arguments become empty strings, so the parameter always carries a value. A null
            // argument then matches only rows whose column is empty.
            db.comm.Parameters.Add("@bank_ceng", SqlDbType.NVarChar, 100).Value = bank_ceng ?? "";
            db.comm.Parameters.Add("@bank_name", SqlDbType.NVarChar, 100).Value = bank_name ?? "";
            // Several accounts may match the same level and bank, and all of them are returned.
            return db.getDataTable("SELECT * FROM [bank] WHERE bank_ceng=@bank_ceng AND bank_name=@bank_name AND status='是' ORDER BY id");
        }

        /// <summary>
        /// 任一层级下某银行的启用账户
        /// </summary>
        public DataTable getbank_nameForStatusTrue(string bank_name)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@bank_name", SqlDbType.NVarChar, 100).Value = bank_name ?? "";
            // Same filter without the level, so the accounts for this bank are returned across
            // every bank_ceng together.
            return db.getDataTable("SELECT * FROM [bank] WHERE bank_name=@bank_name AND status='是' ORDER BY id");
        }

        /// <summary>
        /// 按银行编号取账户
        /// </summary>
        public DataTable getbank_no(string bank_no)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            // bank_no is bound with a 50-character limit, half the size of the name and level
            // parameters.
            db.comm.Parameters.Add("@bank_no", SqlDbType.NVarChar, 50).Value = bank_no ?? "";
            return db.getDataTable("SELECT * FROM [bank] WHERE bank_no=@bank_no AND status='是' ORDER BY id");
        }

        /// <summary>
        /// 某层级的全部启用账户
        /// </summary>
        public DataTable getAllBank(string bank_ceng)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@bank_ceng", SqlDbType.NVarChar, 100).Value = bank_ceng ?? "";
            // Returns every bank for one level. An unknown or empty level returns an empty table.
            return db.getDataTable("SELECT * FROM [bank] WHERE bank_ceng=@bank_ceng AND status='是' ORDER BY id");
        }
    }
}
