/*
 * Records one transfer deposit claim in money_receive on the money connection. Each claim is
 * inserted with status '否' and the server's current local time. Nothing in this class reads or
 * updates claims afterwards.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 转账入款申请 money_receive：用户转账后提交的银行、户名、账号和金额，等待人工核对后入款
    /// （status '否' 未处理）。
    /// </summary>
    public class CDBMoney_receive
    {
        /// <summary>
        /// 记录一笔入款申请
        /// </summary>
        /// <param name="user_id">用户名</param>
        /// <param name="bank_type">转入的银行/方式</param>
        /// <param name="acc_name">转账人姓名</param>
        /// <param name="acc_no">转账账号</param>
        /// <param name="amount">金额</param>
        /// <param name="trade_from">来源（页面）</param>
        public void Add(string user_id, string bank_type, string acc_name, string acc_no, decimal amount, string trade_from)
        {
            ssc.system.manageDB db = new ssc.system.manageDB(CConnString.connString_money);
            // Null strings are stored as empty strings, so the insert never passes a database null
            // for these columns.
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user_id ?? "";
            db.comm.Parameters.Add("@bank_type", SqlDbType.NVarChar, 100).Value = bank_type ?? "";
            db.comm.Parameters.Add("@acc_name", SqlDbType.NVarChar, 100).Value = acc_name ?? "";
            db.comm.Parameters.Add("@acc_no", SqlDbType.NVarChar, 100).Value = acc_no ?? "";
            // The amount is stored as given; no sign or range check is made here.
            db.comm.Parameters.Add("@amount", SqlDbType.Decimal).Value = amount;
            db.comm.Parameters.Add("@trade_from", SqlDbType.NVarChar, 100).Value = trade_from ?? "";
            db.comm.Parameters.Add("@now", SqlDbType.DateTime).Value = DateTime.Now;
            // status and date_time are filled in by this statement, not by column defaults.
            db.excuteSQL("INSERT INTO [money_receive] ([user_id],[bank_type],[acc_name],[acc_no],[amount],[trade_from],[status],[date_time]) VALUES (@user_id,@bank_type,@acc_name,@acc_no,@amount,@trade_from,'否',@now)");
        }
    }
}
