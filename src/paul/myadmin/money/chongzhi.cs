/*
 * Credits a deposit to one user. doChongzhi first validates the amount and loads the user through
 * userClass. It then adds the money, increments chongzhi_times, and reads the new balance back.
 * With that balance it records a type 6 transaction under a freshly generated order id, adds the
 * amount to the daily report and writes a system log. result is per-instance state that is cleared
 * at the start of each call and set only when every step has run.
 */
using System;
using System.Data;
using ClsDatabase;

namespace paul.myadmin.money
{
    /// <summary>
    /// 给用户入款：加余额、记一笔充值账变（类型 6）、累计充值次数和当天报表的充值额，并写系统日志。
    /// result 表示最近一次 doChongzhi 是否成功。
    /// </summary>
    public class chongzhi
    {
        /// <summary>
        /// 充值成功时 doChongzhi 返回的提示
        /// </summary>
        public const string SUCCESS = "充值成功";

        private readonly string user_id;

        /// <summary>
        /// 最近一次充值是否成功
        /// </summary>
        public bool result;

        /// <param name="user_id">入款的用户名</param>
        public chongzhi(string user_id)
        {
            this.user_id = user_id;
        }

        /// <summary>
        /// 入款
        /// </summary>
        /// <param name="chongzhi_type">充值方式（记为账变来源），如 微信速充</param>
        /// <param name="money">金额，须大于0</param>
        /// <param name="ip">操作IP</param>
        /// <param name="admin_id">操作人，自动入款为 SYSTEM</param>
        /// <param name="bank_name">收款渠道</param>
        /// <param name="remark">备注</param>
        /// <param name="trade_no">渠道的订单/商户号，记为关联单号</param>
        /// <returns>成功时为 充值成功，否则为原因</returns>
        public string doChongzhi(string chongzhi_type, double money, string ip, string admin_id, string bank_name, string remark, string trade_no)
        {
            result = false;
            // The NaN check is needed because NaN <= 0 is false, so NaN would otherwise pass the
            // first test.
            if (money <= 0 || double.IsNaN(money) || double.IsInfinity(money))
            {
                return "充值金额有误";
            }
            paul.user.userClass user = new paul.user.userClass(user_id);
            if (!user.isExist)
            {
                return "用户不存在";
            }
            // The balance is raised before anything is recorded, so each later step sees the
            // credited amount.
            user.addMoney(money);

            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user.user_id;
            db.excuteSQL("UPDATE [user] SET chongzhi_times=chongzhi_times+1 WHERE [user_id]=@user_id");

            // Read after addMoney, so the record holds the post-deposit balance: a balance of 100
            // plus a deposit of 50 is recorded as 150.
            double balance = Utity.Common.CUtil.string2double(user.getUserInfo("user_money"));
            ssc.myadmin.money.orderClass order = new ssc.myadmin.money.orderClass();
            // The order id is made before the content text so the same id appears in both the
            // message and the record.
            string order_id = order.make_order_id();
            // The amount is concatenated with default formatting, so 50.5 appears as 50.5 and 50
            // as 50.
            string content = "帐号(" + user.user_id + ") " + chongzhi_type + "(" + bank_name + ") 入款金额:" + money + ",订单号:" + order_id + (string.IsNullOrEmpty(remark) ? "" : "," + remark);
            order.add(user.is_xuxian, order_id, "6", user.user_id, money, balance, chongzhi_type, content, trade_no, "是");
            ssc.myadmin.money.orderClass.addReport(user.user_id, "chongzhi", money);
            CDBSystemLog.addlog(user.user_id, "充值", content + ",操作人:" + admin_id, ip);
            // Any exception in the steps above leaves result false, because it was reset at the
            // top.
            result = true;
            return SUCCESS;
        }
    }
}
