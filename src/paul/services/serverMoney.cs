/*
 * Handles a withdrawal request for the logged-in user. The amount is checked against the
 * money_chongzhi limits, then the bound bank card, the fund password hash and the daily count kept
 * in [user].tixian. A request is refused if another withdrawal order was recorded after the
 * client-supplied time. The balance is then deducted with a conditional UPDATE, and a pending
 * order, a report amount and a log line are written. Every refusal before the UPDATE leaves the
 * account unchanged.
 */
using System;
using System.Data;
using System.Globalization;
using ClsDatabase;

namespace paul.services
{
    /// <summary>
    /// 资金服务：提款申请。登录（Login/GetUser）来自 servermain。
    /// 提款限制来自系统参数 money_chongzhi：最低充值|最低提款|最高提款|每日提款次数；
    /// 每日剩余次数记在 [user].tixian（"月-日|剩余次数"），换日后重置。
    /// </summary>
    public class serverMoney : servermain
    {
        /// <summary>
        /// 提款申请：校验金额范围、当日剩余次数、资金密码（MD5）、已绑定的银行卡和可用余额，
        /// 扣除余额，记一笔待审批的提现账变（类型 1，状态 否）并累计当天报表的提现额。
        /// </summary>
        /// <param name="time">防重复提交：此时间之后已有提款申请时拒绝</param>
        /// <param name="money">金额</param>
        /// <param name="md5MoneyPwd">资金密码的MD5</param>
        /// <returns>&lt;result&gt;yes|no&lt;/result&gt;&lt;message&gt;..&lt;/message&gt;</returns>
        public string moneyGet(string time, string money, string md5MoneyPwd)
        {
            if (!isExist)
            {
                return Result(false, NOT_LOGIN);
            }
            decimal amount;
            // NumberStyles.Number allows thousands separators. Zero and negative amounts are
            // refused.
            if (!decimal.TryParse((money ?? "").Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || amount <= 0)
            {
                return Result(false, "请输入正确的提款金额");
            }
            // Math.Round on decimal rounds halves to even, so 100.005 becomes 100.00.
            amount = Math.Round(amount, 2);

            string[] setting = ssc.system.CSettting.getSetting("money_chongzhi").Split('|');
            decimal min = setting.Length > 1 ? Utity.Common.CUtil.string2decimal(setting[1]) : 0;
            decimal max = setting.Length > 2 ? Utity.Common.CUtil.string2decimal(setting[2]) : 0;
            // Missing fields become 0. A max of 0 means no upper limit. A count of 0 refuses every
            // request unless today's record still shows a remaining count.
            int dayCount = setting.Length > 3 ? Utity.Common.CUtil.string2int(setting[3]) : 0;
            if (amount < min)
            {
                return Result(false, "单笔提款金额最低为" + min.ToString("0.##") + "元");
            }
            if (max > 0 && amount > max)
            {
                return Result(false, "单笔提款金额最高为" + max.ToString("0.##") + "元");
            }

            System.Collections.Generic.Dictionary<string, object> info = user.GetUserInfos("user_pwd_money,bank_name,bank_number,bank_user,tixian");
            if (Convert.ToString(info["bank_number"]).Trim() == "" || Convert.ToString(info["bank_user"]).Trim() == "")
            {
                return Result(false, "您尚未绑定银行卡，请先进行卡号绑定！");
            }
            // The stored hash is compared ignoring case, so upper and lower case hex both match.
            if (string.IsNullOrEmpty(md5MoneyPwd) || !string.Equals(Convert.ToString(info["user_pwd_money"]), md5MoneyPwd, StringComparison.OrdinalIgnoreCase))
            {
                return Result(false, "资金密码错误");
            }

            // 当日剩余次数
            DateTime now = DateTime.Now;
            // The day key has month and day only. A record from any other day resets the count to
            // dayCount.
            string today = now.Month + "-" + now.Day;
            string[] tixian = Convert.ToString(info["tixian"]).Split('|');
            int remain = dayCount;
            if (tixian.Length > 1 && tixian[0] == today && tixian[1] != "")
            {
                remain = Utity.Common.CUtil.string2int(tixian[1]);
            }
            if (remain <= 0)
            {
                return Result(false, "今天的提款次数已用完");
            }

            // 防重复提交
            DateTime since;
            string table = CTableName.money_order();
            ssc.system.manageDB money_db = new ssc.system.manageDB(CConnString.connString_money);
            // A time that does not parse skips the duplicate check.
            if (DateTime.TryParse(time, out since))
            {
                money_db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user.user_id;
                money_db.comm.Parameters.Add("@since", SqlDbType.DateTime).Value = since;
                if (money_db.getRecordQuantity("SELECT COUNT(*) FROM [" + table + "] WHERE [user_id]=@user_id AND order_type=1 AND date_time>@since") > 0)
                {
                    return Result(false, "操作过于频繁，请稍候再试");
                }
            }

            // 扣款：可用余额（余额-冻结）不足时不扣
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = user.user_id;
            db.comm.Parameters.Add("@money", SqlDbType.Decimal).Value = amount;
            db.comm.Parameters.Add("@tixian", SqlDbType.NVarChar, 100).Value = today + "|" + (remain - 1);
            db.comm.Parameters.Add("@now", SqlDbType.DateTime).Value = now;
            // The balance check, the deduction and the decremented day count are all in one
            // statement. Zero rows changed means the available balance was too low or the user was
            // not found.
            if (db.excuteSQL("UPDATE [user] SET user_money=user_money-@money,tixian=@tixian,update_time=@now WHERE [user_id]=@user_id AND user_money-bet_money>=@money") == 0)
            {
                return Result(false, "可用余额不足");
            }

            // The balance after the deduction is recorded on the order.
            double balance = Utity.Common.CUtil.string2double(user.getUserInfo("user_money"));
            ssc.myadmin.money.orderClass order = new ssc.myadmin.money.orderClass();
            string order_id = order.make_order_id();
            string content = "帐号(" + user.user_id + ") 提款申请金额:" + amount.ToString("0.00") + ",收款银行:" + info["bank_name"] + ",户名:" + info["bank_user"] + ",卡号:" + info["bank_number"] + ",订单号:" + order_id;
            // The order has type 1, a negative amount and status "否" (pending approval).
            order.add(user.is_xuxian, order_id, "1", user.user_id, -Convert.ToDouble(amount), balance, "提现", content, order_id, "否");
            ssc.myadmin.money.orderClass.addReport(user.user_id, "tixian", Convert.ToDouble(amount));
            CDBSystemLog.addlog(user.user_id, "提现", content, "");
            return Result(true, "提款申请成功,请等待管理员审批!");
        }
    }
}
