/*
 * Stores and reads WeChat scan-pay orders in pay_yolly on the money connection. saveYolly inserts
 * one row per order response, and getYolly and updateYolly find that row by RSPFLOWNUMBER.
 * getYollyKey returns the latest YOLLYCODE stored for a YOLLYID. updateYolly moves RSPSTATUS to
 * '2' only when it is not already '2'.
 */
using System;
using System.Data;

namespace ClsDatabase
{
    /// <summary>
    /// 智付微信扫码充值的订单 pay_yolly：保存充值服务 prePayForScanPayByWechat 的应答，
    /// 按流水号 RSPFLOWNUMBER 查找。PAYMENTNAME 是充值的用户名；RSPSTATUS 1 为待支付，2 为已入账。
    /// </summary>
    public class CDBPayYolly
    {
        /// <summary>
        /// 按流水号取订单，没有时为 null
        /// </summary>
        public DataRow getYolly(string flowNumber)
        {
            ssc.system.manageDB db = new ssc.system.manageDB(CConnString.connString_money);
            // A null flow number is searched for as an empty string.
            db.comm.Parameters.Add("@flow", SqlDbType.NVarChar, 100).Value = flowNumber ?? "";
            DataTable dt = db.getDataTable("SELECT * FROM [pay_yolly] WHERE RSPFLOWNUMBER=@flow");
            // When several rows share the flow number, only the first one is returned.
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        /// <summary>
        /// 商户号对应的密钥（下单时应答中的 YOLLYCODE），查询订单时使用
        /// </summary>
        public string getYollyKey(string yollyId)
        {
            ssc.system.manageDB db = new ssc.system.manageDB(CConnString.connString_money);
            db.comm.Parameters.Add("@yollyid", SqlDbType.NVarChar, 100).Value = yollyId ?? "";
            // ORDER BY id DESC takes the key from the most recently saved order for that id; if no
            // order was saved, the result is an empty string.
            object key = db.GetScalar("SELECT TOP 1 YOLLYCODE FROM [pay_yolly] WHERE YOLLYID=@yollyid ORDER BY id DESC");
            return key == null ? "" : key.ToString();
        }

        /// <summary>
        /// 保存一笔下单结果（参数依应答的字段顺序）
        /// </summary>
        public void saveYolly(string guid, string yollyId, string yollyCode, string yollyFlow, string yollyTime, string rspCode, string rspDesc,
            string rspFlowNumber, string preTradeCode, string paymentName, string paymentAmount, string payProductTypeCode, string rspStatus,
            string remark, string paymentDateTime, string refundAmount, string refundDateTime)
        {
            ssc.system.manageDB db = new ssc.system.manageDB(CConnString.connString_money);
            db.comm.Parameters.Add("@guid", SqlDbType.NVarChar, 50).Value = guid ?? "";
            db.comm.Parameters.Add("@yollyid", SqlDbType.NVarChar, 100).Value = yollyId ?? "";
            db.comm.Parameters.Add("@yollycode", SqlDbType.NVarChar, 200).Value = yollyCode ?? "";
            db.comm.Parameters.Add("@yollyflow", SqlDbType.NVarChar, 100).Value = yollyFlow ?? "";
            db.comm.Parameters.Add("@yollytime", SqlDbType.NVarChar, 50).Value = yollyTime ?? "";
            db.comm.Parameters.Add("@rspcode", SqlDbType.NVarChar, 20).Value = rspCode ?? "";
            db.comm.Parameters.Add("@rspdesc", SqlDbType.NVarChar, 200).Value = rspDesc ?? "";
            db.comm.Parameters.Add("@flow", SqlDbType.NVarChar, 100).Value = rspFlowNumber ?? "";
            db.comm.Parameters.Add("@pretradecode", SqlDbType.NVarChar, 500).Value = preTradeCode ?? "";
            db.comm.Parameters.Add("@paymentname", SqlDbType.NVarChar, 50).Value = paymentName ?? "";
            // Only the amount is converted to a number, through CUtil.string2decimal; the refund
            // amount and the time fields stay as text.
            db.comm.Parameters.Add("@amount", SqlDbType.Decimal).Value = Utity.Common.CUtil.string2decimal(paymentAmount);
            db.comm.Parameters.Add("@typecode", SqlDbType.NVarChar, 50).Value = payProductTypeCode ?? "";
            db.comm.Parameters.Add("@rspstatus", SqlDbType.NVarChar, 10).Value = rspStatus ?? "";
            db.comm.Parameters.Add("@remark", SqlDbType.NVarChar, 200).Value = remark ?? "";
            db.comm.Parameters.Add("@paytime", SqlDbType.NVarChar, 50).Value = paymentDateTime ?? "";
            db.comm.Parameters.Add("@refundamount", SqlDbType.NVarChar, 50).Value = refundAmount ?? "";
            db.comm.Parameters.Add("@refundtime", SqlDbType.NVarChar, 50).Value = refundDateTime ?? "";
            // date_time records when this row was saved, in server local time, separately from the
            // payment time in the response.
            db.comm.Parameters.Add("@now", SqlDbType.DateTime).Value = DateTime.Now;
            // The column list follows the order of the method's parameters.
            db.excuteSQL("INSERT INTO [pay_yolly] ([guid],[YOLLYID],[YOLLYCODE],[YOLLYFLOW],[YOLLYTIME],[RSPCODE],[RSPDESC],[RSPFLOWNUMBER],[PRETRADECODE],[PAYMENTNAME],[PAYMENTAMOUNT],[PAYPRODUCTTYPECODE],[RSPSTATUS],[REMARK],[PEYMENTDATETIME],[REFUNDAMOUNT],[REFUNDDATETIME],[date_time]) "
                + "VALUES (@guid,@yollyid,@yollycode,@yollyflow,@yollytime,@rspcode,@rspdesc,@flow,@pretradecode,@paymentname,@amount,@typecode,@rspstatus,@remark,@paytime,@refundamount,@refundtime,@now)");
        }

        /// <summary>
        /// 标记订单已入账（RSPSTATUS=2）；返回是否由本次标记（已入账的订单不再标记）
        /// </summary>
        public bool updateYolly(string flowNumber)
        {
            ssc.system.manageDB db = new ssc.system.manageDB(CConnString.connString_money);
            db.comm.Parameters.Add("@flow", SqlDbType.NVarChar, 100).Value = flowNumber ?? "";
            // The RSPSTATUS<>'2' condition puts the update and its check in one statement. If two
            // callers mark the same flow number, the database lets only one of them change the
            // row, and the other gets false. The result is true only when excuteSQL returns a
            // value above zero.
            return db.excuteSQL("UPDATE [pay_yolly] SET RSPSTATUS='2' WHERE RSPFLOWNUMBER=@flow AND RSPSTATUS<>'2'") > 0;
        }
    }
}
