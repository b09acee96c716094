/*
 * Moves whole amounts between a member's main balance in the user table and a game platform
 * wallet, and reads that wallet's balance. Both public methods return a ChangeResult serialized to
 * JSON. Exchange checks the token, platform code, amount and member type, then resolves the
 * platform account. For transfers in it debits the main balance first and credits it back if the
 * platform call fails. For transfers out it calls the platform first and credits only on success.
 * A successful transfer writes one money-record entry and returns the new main balance and the
 * platform balance. Calls are dispatched by platform in PlatformTransfer and Balance, where the
 * default branch serves KY.
 */
using System;
using System.Data;
using System.Globalization;
using System.Reflection;
using System.Xml;
using log4net;
using MvcMobile.Controllers;

namespace paul.user
{
    /// <summary>
    /// 额度转换：会员主账户（[user].user_money）与游戏平台钱包之间转账，平台由代码选定：
    /// AG，PT，BBIN（视讯，也叫 NG），KY（开元棋牌）。
    /// 金额为正数时从主账户转入平台，负数时从平台转回主账户，只能是整数；每笔转账记一笔资金明细（类型 5 转账）。
    /// 结果为 ChangeResult 的 JSON：status（ok / error），userMoney 主账户余额，money 平台余额，code 平台代码，msg 信息。
    /// </summary>
    public class Transfer
    {
        /// <summary>
        /// Platform errors are logged here with their exceptions, while callers only get a fixed
        /// message.
        /// </summary>
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// PT 接口用户（同 PTController）
        /// </summary>
        private const string PT_API_USER = "pt-api@mail.example";

        /// <summary>
        /// 转账：money 为正数时转入平台，负数时转出到主账户
        /// </summary>
        public string Exchange(string token, string code, double money, string ip)
        {
            // The code is echoed back unchanged in every result, including errors and unknown
            // codes.
            ChangeResult result = new ChangeResult { code = code };
            // An empty token skips the database lookup and is reported as not logged in.
            userClass user = string.IsNullOrEmpty(token) ? null : new userClass(token, true);
            if (user == null || !user.isExist)
            {
                return Error(result, "请重新登录.");
            }
            string platform = Platform(code);
            if (platform == null)
            {
                return Error(result, "没有这个游戏平台.");
            }
            // Rejects zero and fractional amounts: 100 and -100 pass, while 0 and 100.5 fail. The
            // sign then selects the direction.
            if (money == 0 || money != Math.Floor(money))
            {
                return Error(result, "请填写要转账的金额(整数)!");
            }
            // Only user_type 3 may transfer; admins, general agents and agents are refused.
            if (user.user_type != userClass.UserType.NormalMember)
            {
                return Error(result, "代理和总代理不允许转账!");
            }
            bool into = money > 0;
            // The direction now lives in into, so amount is always positive; for example, -200
            // gives into=false and amount 200.
            decimal amount = Math.Abs(Convert.ToDecimal(money));
            string error = null;
            // For AG transfers in, the remote account may be created here before any money moves.
            // A null account ends the call with the reason that Account placed in error.
            string account = Account(user, platform, into, ref error);
            if (account == null)
            {
                return Error(result, error);
            }

            ssc.myadmin.money.orderClass order = new ssc.myadmin.money.orderClass();
            // The same order number goes to the platform, the log and the money record, which ties
            // the three together.
            string orderno = order.make_order_id();
            if (into)
            {
                //先扣主账户（可用余额不足时不扣），平台转入失败时退回
                if (!Debit(user.user_id, amount))
                {
                    return Error(result, "余额不足,请重新填写转账金额!");
                }
                // PlatformTransfer turns thrown exceptions into a message as well, so an
                // unanswered platform call is also treated as failed and the debit is credited
                // back.
                error = PlatformTransfer(platform, user, account, orderno, true, amount);
                if (error != null)
                {
                    user.addMoney(Convert.ToDouble(amount));
                    return Error(result, "转账失败," + error);
                }
            }
            else
            {
                // The platform is asked first and the main balance is credited only after it
                // confirms, so a failed withdrawal changes nothing locally.
                error = PlatformTransfer(platform, user, account, orderno, false, amount);
                if (error != null)
                {
                    return Error(result, "转账失败," + error);
                }
                user.addMoney(Convert.ToDouble(amount));
            }

            // The record stores the change as seen from the main balance: a 200 transfer in is
            // recorded as -200, and a 200 transfer out as +200.
            double orderMoney = Convert.ToDouble(into ? -amount : amount);
            // This is read after the debit or credit, so it is the post-transfer balance; it is
            // used both in the record and in the result.
            string userMoney = user.getUserInfo("user_money");
            string tip = into ? "转入 " + platform : platform + " 转出";
            // The amount is written without decimals in invariant culture, and the content
            // includes the order number and the caller's IP.
            string content = "帐号(" + user.user_id + ") " + tip + "金额:" + amount.ToString("0", CultureInfo.InvariantCulture) + ",订单号:" + orderno + ",IP:" + ip;
            order.add(user.is_xuxian, orderno, "5", user.user_id, orderMoney, Utity.Common.CUtil.string2double(userMoney), "转账", content, orderno, "是");

            result.status = "ok";
            result.userMoney = userMoney;
            // If the balance lookup fails after a successful transfer, money is left empty and the
            // result stays ok.
            result.money = SafeBalance(platform, user, account);
            result.msg = "转账成功";
            return paul.json.JsonHelper.JsonSerializer(result);
        }

        /// <summary>
        /// 平台钱包余额（还没有平台账号时为 0）和主账户余额
        /// </summary>
        public string GetBalance(string token, string code)
        {
            ChangeResult result = new ChangeResult { code = code };
            userClass user = string.IsNullOrEmpty(token) ? null : new userClass(token, true);
            if (user == null || !user.isExist)
            {
                return Error(result, "请重新登录.");
            }
            string platform = Platform(code);
            if (platform == null)
            {
                return Error(result, "没有这个游戏平台.");
            }
            string error = null;
            // into is false, so AG never creates an account here. A missing PT, BBIN or KY account
            // gives a balance of "0" rather than an error, and the error text is not used.
            string account = Account(user, platform, false, ref error);
            try
            {
                // Unlike Exchange, a balance failure here turns the whole result into an error.
                result.money = account == null ? "0" : Balance(platform, user, account);
            }
            catch (Exception ex)
            {
                log.Error(platform + "余额查询失败", ex);
                return Error(result, "余额查询失败,请稍后再试.");
            }
            result.status = "ok";
            result.userMoney = user.getUserInfo("user_money");
            return paul.json.JsonHelper.JsonSerializer(result);
        }

        /// <summary>
        /// Fills status and msg on the caller's result before serializing, so the code field
        /// already set is kept.
        /// </summary>
        private static string Error(ChangeResult result, string msg)
        {
            result.status = "error";
            result.msg = msg;
            return paul.json.JsonHelper.JsonSerializer(result);
        }

        /// <summary>
        /// 平台代码：AG、PT、BBIN（NG）、KY，其他为 null
        /// </summary>
        private static string Platform(string code)
        {
            // Matching ignores case and surrounding spaces; NG is an alias for BBIN, and null or
            // unknown codes give null.
            switch ((code ?? "").Trim().ToUpper())
            {
                case "AG": return "AG";
                case "PT": return "PT";
                case "BBIN":
                case "NG": return "BBIN";
                case "KY": return "KY";
            }
            return null;
        }

        /// <summary>
        /// 会员在平台的账号。AG 按用户名识别，转入时没有账号就建立；其他平台的账号在第一次进入游戏时建立，
        /// 没有时返回 null 并给出原因
        /// </summary>
        private static string Account(userClass user, string platform, bool into, ref string error)
        {
            string account;
            switch (platform)
            {
                case "AG":
                    if (into)
                    {
                        // acType is "0" for users whose is_xuxian is 是 and "1" for everyone else.
                        string acType = "是".Equals(user.is_xuxian) ? "0" : "1";
                        // The reply of this check-or-create call is not examined; the AG account
                        // name is the user id either way.
                        new paul.ag.agSoapClient().checkOrCreateGameAccout(paul.AGApi.AGClient.AG_REQUEST_KEY, acType, "", "",
                            user.user_id, user.user_type + "", user.user_up, ssc.system.CSettting.getSetting("AG_CODE"));
                    }
                    return user.user_id;
                case "PT":
                    account = user.getUserInfo("pt_user_id");
                    error = "请先进入PT游戏.";
                    break;
                case "BBIN":
                    account = user.getUserInfo("bbin_user_id");
                    error = "请先进入视讯游戏.";
                    break;
                default:
                    account = user.getUserInfo("poker_user_id");
                    error = "请先进入棋牌游戏.";
                    break;
            }
            // error is set for these platforms even when an account exists; callers only read it
            // when null is returned.
            return string.IsNullOrEmpty(account) ? null : account;
        }

        /// <summary>
        /// 扣主账户：可用余额（余额 - 冻结金额）不小于 amount 时扣款
        /// </summary>
        private static bool Debit(string userId, decimal amount)
        {
            ssc.system.manageDB db = new ssc.system.manageDB();
            db.comm.Parameters.Add("@money", SqlDbType.Decimal).Value = amount;
            db.comm.Parameters.Add("@user_id", SqlDbType.NVarChar, 50).Value = userId;
            // The check and the deduction run in one UPDATE, so 0 affected rows means the user is
            // missing or available money (user_money minus bet_money, with null taken as 0) is
            // below amount. Example: balance 500, frozen 400, amount 200 leaves 100 available, so
            // nothing changes and false is returned.
            return db.excuteSQL("UPDATE [user] SET user_money=user_money-@money WHERE [user_id]=@user_id AND user_money-ISNULL(bet_money,0)>=@money") > 0;
        }

        /// <summary>
        /// 平台转入（into）或转出；成功返回 null，失败返回原因
        /// </summary>
        private static string PlatformTransfer(string platform, userClass user, string account, string orderno, bool into, decimal amount)
        {
            try
            {
                decimal balance;
                switch (platform)
                {
                    case "AG":
                        {
                            string xml = new paul.ag.agSoapClient().transfer(paul.AGApi.AGClient.AG_REQUEST_KEY, ssc.system.CSettting.getSetting("AG_CODE"),
                                account, orderno, into ? "IN" : "OUT", Convert.ToDouble(amount));
                            XmlDocument doc = new XmlDocument();
                            doc.LoadXml(xml);
                            XmlElement r = doc.DocumentElement;
                            // Success is an info attribute of "0" on the reply's root element;
                            // otherwise that element's msg attribute is returned as the reason.
                            return r.GetAttribute("info") == "0" ? null : r.GetAttribute("msg");
                        }
                    case "PT":
                        // The PT and KY clients return the reason themselves, null on success; the
                        // balance they output is not used here.
                        return new paul.PTApi.PTClient().transfer(PT_API_USER, account, into, amount, orderno, out balance);
                    case "BBIN":
                        {
                            paul.BBINAPI.TransferModel info = new paul.BBINAPI.CBBINFunction().Transfer(account, user.getUserInfo("uppername"), user.getUserInfo("bbin_pwd"),
                                orderno, Convert.ToInt32(amount), into ? "IN" : "OUT");
                            // A failed BBIN reply without data still yields a non-null reason, so
                            // the caller treats it as a failure.
                            return info.result ? null : (info.data == null ? "转账失败" : info.data.Message);
                        }
                    default:
                        return new paul.PokerApi.PokerClient().Transfer(account, orderno, into, amount, out balance);
                }
            }
            catch (Exception ex)
            {
                log.Error(platform + "转账失败:" + account + "," + orderno, ex);
                // Any exception, whether from the remote call or from parsing the AG reply,
                // becomes this fixed message, so the caller refunds or stops; details go only to
                // the log.
                return "游戏平台无应答,请稍后再试.";
            }
        }

        /// <summary>
        /// 平台钱包余额；查询失败时抛出异常
        /// </summary>
        private static string Balance(string platform, userClass user, string account)
        {
            switch (platform)
            {
                case "AG":
                    {
                        string balance = new paul.ag.agSoapClient().getBalance(paul.AGApi.AGClient.AG_REQUEST_KEY, account, ssc.system.CSettting.getSetting("AG_CODE"));
                        // An empty AG reply is reported as a balance of "0".
                        return string.IsNullOrEmpty(balance) ? "0" : balance;
                    }
                case "PT":
                    // Numeric balances use invariant culture, so the JSON always uses a dot as the
                    // decimal separator.
                    return new paul.PTApi.PTClient().getBalance(PT_API_USER, account).ToString(CultureInfo.InvariantCulture);
                case "BBIN":
                    return new paul.BBINAPI.CBBINFunction().GetBalance(account, user.getUserInfo("uppername"), user.getUserInfo("bbin_pwd"));
                default:
                    return new paul.PokerApi.PokerClient().GetBalance(account).ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Used after a transfer has already succeeded: lookup failures are logged and returned as
        /// an empty string instead of being thrown.
        /// </summary>
        private static string SafeBalance(string platform, userClass user, string account)
        {
            try
            {
                return Balance(platform, user, account);
            }
            catch (Exception ex)
            {
                log.Error(platform + "余额查询失败", ex);
                return "";
            }
        }
    }
}
