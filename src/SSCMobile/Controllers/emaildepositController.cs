/*
 * Serves deposit and withdrawal pages and their AJAX endpoints, with Index dispatching on an
 * action request value to the deposit, redirect, online, wechat-page and withdraw actions. Deposit
 * pages look up a receiving account by the user's bank_ceng and a channel name, fall back to any
 * account that getbank_nameForStatusTrue returns for that name, and pass it to views through
 * ViewData. doZhifuChat submits a scan-pay order to a SOAP recharge service, stores the reply
 * through CDBPayYolly and writes a QR image; checkZhifu later polls that order and credits the
 * user once the service reports it paid. Endpoints that return void write their JSON reply
 * straight into the response through AjaxResult. Submissions to doZhifuChat are throttled with
 * static state shared by every request.
 */
namespace SSCMobile.Controllers
{
    using ClsDatabase;
    using TalviDor.Models.ViewModel;
    using log4net;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Reflection;
    using System.Web.Mvc;
    using System.Xml;
    using System.Xml.Linq;
    using System.Xml.XPath;
    using Utity.Common;

    public class emaildepositController : CaiController
    {
        public static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Start of the current throttling window for zhifuDic; it is read and reset only while
        /// symObj is held in doZhifuChat.
        /// </summary>
        private static DateTime last_update_time = DateTime.Now;
        /// <summary>
        /// Lock object guarding zhifuDic and last_update_time.
        /// </summary>
        private static object symObj = new object();
        /// <summary>
        /// Passed as the first argument of every RechargeServiceSoapClient call in this class.
        /// </summary>
        private static string METHODKEY = "YOUR_METHOD_KEY";
        /// <summary>
        /// Count of doZhifuChat submissions per user_id in the current window; because it is
        /// static, it is shared by all requests and cleared as a whole when the window expires.
        /// </summary>
        public static Dictionary<string, int> zhifuDic = new Dictionary<string, int>();

        /// <summary>
        /// Renders the deposit page for the channel chosen by the tag request value; when the login
        /// check fails it returns null and renders no view.
        /// </summary>
        public ActionResult chongzhi()
        {
            if(!base.CheckLoginLoginAgain())
            {
                return null;
            }

            string token = CSession.GetToken(this);
            string bank_name = "中国工商银行";
            string tag = base.Request["tag"];
            if(!string.IsNullOrEmpty(tag))
            {
                // An unknown tag keeps the default bank name set above.
                switch(tag)
                {
                    case "ccb":
                        bank_name = "中国建设银行";
                        break;

                    case "abc":
                        bank_name = "中国农业银行";
                        break;

                    case "psbc":
                        bank_name = "中国邮政储蓄银行";
                        break;

                    case "alipay":
                        bank_name = "支付宝";
                        break;

                    case "tenpay":
                        bank_name = "财付通";
                        break;

                    case "webchat":
                        bank_name = "微信红包";
                        break;
                }
            }

            // MONEY_CHONGZHI is a '|'-separated setting whose first part is shown as the minimum
            // deposit; for example "10|50000" gives "10".
            string[] chargeLimits = new CDBSystem_config().GetInfo("MONEY_CHONGZHI").Split("|".ToCharArray());
            if(chargeLimits.Length != 0)
            {
                base.ViewData["min_charge_money"] = chargeLimits[0];
            }

            serverUser user = new serverUser(token);
            if(!user.isExist)
            {
                return base.View("nomessage");
            }
            else
            {
                string bank_ceng = user.GetUser().bank_ceng;
                CDBBank bank = new CDBBank();
                // Accounts for the user's bank_ceng are tried first; only when none match is the
                // lookup widened to the rows getbank_nameForStatusTrue returns for this name.
                DataTable table = bank.getBank(bank_ceng, bank_name);
                if(table.Rows.Count <= 0)
                {
                    table = bank.getbank_nameForStatusTrue(bank_name);
                }
                if(table.Rows.Count > 0)
                {
                    int count = table.Rows.Count;
                    // One matching row is picked at random, so repeated visits can show different
                    // receiving accounts; with a single row, Next(0, 1) always gives index 0.
                    int index = new Random(DateTime.Now.Millisecond).Next(0, count);
                    base.ViewData["bank_name"] = table.Rows[index]["bank_name"].ToString();
                    base.ViewData["bank_number"] = table.Rows[index]["bank_number"].ToString();
                    base.ViewData["bank_user"] = table.Rows[index]["bank_user"].ToString();
                    base.ViewData["pay_url"] = table.Rows[index]["pay_url"].ToString();
                }

                base.ViewData["user_number"] = user.GetUser().getUserInfo("user_number");
                // The webchat tag uses its own view but is given the same ViewData.
                if(!string.IsNullOrEmpty(base.Request["tag"]) && (base.Request["tag"] == "webchat"))
                {
                    return base.View("webchat");
                }

                return base.View("chongzhi");
            }
        }

        /// <summary>
        /// Sends a logged-in user to the deposit URL from SYSTEM_DEPOSIT_URL, so a setting value X
        /// becomes X?id=&lt;user_number&gt;&amp;token=&lt;token&gt;. It returns null because
        /// Redirect has already produced the response; when the user does not exist, it also
        /// returns null and does not redirect.
        /// </summary>
        public ActionResult chongzhi_alert()
        {
            string token = CSession.GetToken(this);
            paul.user.userClass user = new paul.user.userClass(token, true);
            if(user.isExist)
            {
                string user_number = user.user_number;
                string url = ssc.system.CSettting.getSetting("SYSTEM_DEPOSIT_URL", false);
                url = url + "?id=" + user_number + "&token=" + token;
                base.ViewData["depositUrl"] = url;
                base.Response.Redirect(url);
            }
            return null;
        }

        /// <summary>
        /// Polled by the client with a flowNumber. Except for a login timeout, it always answers
        /// "ok", and only a confirmed payment changes the text from the still-processing message to
        /// the success message.
        /// </summary>
        public void checkZhifu()
        {
            if (this.CheckLoginLoginAgain())
            {
                string flowNumber = base.Request["flowNumber"];
                if (string.IsNullOrEmpty(flowNumber))
                {
                    this.AjaxResult("ok", "充值信息处理中.请稍候...", "", "");
                }
                else
                {
                    CDBPayYolly yolly = new CDBPayYolly();
                    DataRow order = yolly.getYolly(flowNumber);
                    if (order != null)
                    {
                        // The RSPSTATUS stored with the order picks the path: "1" queries the
                        // recharge service and may credit the user, "2" is answered as already
                        // successful without a query, and any other value is reported as still
                        // processing.
                        string orderStatus = order["RSPSTATUS"].ToString();
                        string userId = order["PAYMENTNAME"].ToString();
                        if (!string.IsNullOrEmpty(orderStatus) && orderStatus.Equals("1"))
                        {
                            string yollyId = order["YOLLYID"].ToString();
                            // The key for the query is fetched by the order's YOLLYID through
                            // CDBPayYolly, not taken from the request.
                            string yollyKey = yolly.getYollyKey(yollyId);
                            TalviDor.Recharge.RechargeServiceSoapClient client = new TalviDor.Recharge.RechargeServiceSoapClient();
                            string reply = client.queryByPaymentSerialNumber(METHODKEY, yollyId, yollyKey, flowNumber);
                            log.Info("查询微信速充结果：" + reply);
                            XElement element = XElement.Load(new StringReader(reply));
                            string rspCode = element.XPathSelectElement("/RESPONSE/RSPCODE").Value;
                            // A RSPCODE other than "0000" means the query itself failed; it is
                            // logged, and the client is told to keep waiting rather than given an
                            // error.
                            if (rspCode != "0000")
                            {
                                string rspDesc = element.XPathSelectElement("/RESPONSE/RSPDESC").Value;
                                log.Error("用户(" + userId + ")查询智付速充失败flowNuber:" + flowNumber + ".编码:" + rspCode + ", 错误提醒:" + rspDesc);
                                this.AjaxResult("ok", "充值信息处理中.请稍候...", "", "");
                            }
                            else
                            {
                                string rspStatus = element.XPathSelectElement("/RESPONSE/RSPSTATUS").Value;
                                // Only RSPSTATUS "2" in the service reply counts as paid.
                                if (!string.IsNullOrEmpty(rspStatus) && rspStatus.Equals("2"))
                                {
                                    // updateYolly runs before the credit, and the amount credited
                                    // is the PAYMENTAMOUNT saved with the order, not any amount
                                    // from the service reply.
                                    yolly.updateYolly(flowNumber);
                                    double amount = Convert.ToDouble(order["PAYMENTAMOUNT"].ToString());
                                    string realIp = CIP.GetRealIp(base.Request);
                                    paul.myadmin.money.chongzhi chongzhi = new paul.myadmin.money.chongzhi(userId);
                                    // The credit goes to the user id taken from the order's
                                    // PAYMENTNAME column, with the client's real IP and the
                                    // yollyId passed along.
                                    string message = chongzhi.doChongzhi("微信速充", amount, realIp, "SYSTEM", "智付微信", "智付微信", yollyId);
                                    if (chongzhi.result && paul.myadmin.money.chongzhi.SUCCESS.Equals(message))
                                    {
                                        this.AjaxResult("ok", "充值成功.", "", "");
                                        // Returning here keeps the fallback message below from
                                        // being written as a second JSON body.
                                        return;
                                    }
                                }

                                // Reached when the service reports a status other than "2" or when
                                // the credit does not come back as SUCCESS.
                                this.AjaxResult("ok", "充值信息处理中.请稍候...", "", "");
                            }
                        }
                        else if (!string.IsNullOrEmpty(orderStatus) && orderStatus.Equals("2"))
                        {
                            this.AjaxResult("ok", "充值成功.", "", "");
                        }
                        else
                        {
                            this.AjaxResult("ok", "充值信息处理中.请稍候...", "", "");
                        }
                    }
                    else
                    {
                        this.AjaxResult("ok", "充值信息处理中.请稍候...", "", "");
                    }
                }
            }
            else
            {
                this.AjaxResult("error", "您登录已经超时,请重新登录.", "", "");
            }
        }

        /// <summary>
        /// Dispatches on the action request value, which defaults to "chongzhi"; any exception from
        /// a dispatched action is logged and shown through the error view with a generic message.
        /// An action not in the list falls through to the default view, which gets depositUrl built
        /// as in chongzhi_alert but without a redirect.
        /// </summary>
        public ActionResult Index()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrWhiteSpace(token))
            {
                return base.Content("请先登录！");
            }

            try
            {
                string action = base.Request["action"];
                if(string.IsNullOrEmpty(action))
                {
                    action = "chongzhi";
                }

                base.ViewData["action"] = action;
                if(action != null)
                {
                    if (!(action == "chongzhi"))
                    {
                        if (action == "chongzhi_alert")
                        {
                            return this.chongzhi_alert();
                        }

                        if (action == "online")
                        {
                            return this.online();
                        }

                        if (action == "platwithdraw")
                        {
                            return this.platwithdraw();
                        }

                        if(action == "online_wechat")
                        {
                            return this.online_wechat();
                        }
                    }
                    else
                    {
                        return this.chongzhi();
                    }
                }
            }
            catch(Exception exception)
            {
                log.Error(exception);
                base.ViewData["message"] = "内部错误!";
                return base.View("error");
            }

            paul.user.userClass user = new paul.user.userClass(token, true);
            if(user.isExist)
            {
                string user_number = user.user_number;
                string url = ssc.system.CSettting.getSetting("SYSTEM_DEPOSIT_URL", false);
                url = url + "?id=" + user_number + "&token=" + token;
                base.ViewData["depositUrl"] = url;
            }

            return base.View();
        }

        /// <summary>
        /// Works like chongzhi with a fixed channel name, but it always shows the first matching
        /// row rather than a random one and handles no tag or minimum amount.
        /// </summary>
        public ActionResult online()
        {

            // 檢查是否已有登入資料
            if (!base.CheckLoginLoginAgain())
            {
                return null;
            }

            string bank_name = "在线充值";
            string token = CSession.GetToken(this);
            serverUser user = new serverUser(token);
            if(!user.isExist)
            {
                return base.View("nomessage");
            }
            else
            {
                string bank_ceng = user.GetUser().bank_ceng;
                CDBBank bank = new CDBBank();
                DataTable table = bank.getBank(bank_ceng, bank_name);
                if(table.Rows.Count <= 0)
                {
                    table = bank.getbank_nameForStatusTrue(bank_name);
                }
                if(table.Rows.Count > 0)
                {
                    base.ViewData["bank_name"] = table.Rows[0]["bank_name"].ToString();
                    base.ViewData["bank_number"] = table.Rows[0]["bank_number"].ToString();
                    base.ViewData["bank_user"] = table.Rows[0]["bank_user"].ToString();
                    base.ViewData["pay_url"] = table.Rows[0]["pay_url"].ToString();
                }

                base.ViewData["user_number"] = user.GetUser().getUserInfo("user_number");
                return base.View("online");
            }
        }

        /// <summary>
        /// Shows the user number and the minimum deposit, taken from the first '|' part of
        /// MONEY_CHONGZHI.
        /// </summary>
        public ActionResult online_wechat()
        {
            if (!base.CheckLoginLoginAgain())
            {
                return null;
            }
            else
            {
                serverUser user = new serverUser(CSession.GetToken(this));
                if (!user.isExist)
                {
                    return base.View("nomessage");
                }
                else
                {
                    base.ViewData["user_number"] = user.GetUser().user_number;
                    base.ViewData["min_charge_money"] = new CDBSystem_config().GetInfo("MONEY_CHONGZHI").Split("|".ToCharArray())[0];
                    return base.View("online_wechat");
                }
            }
        }

        /// <summary>
        /// Shows the withdraw form only when the user has a bound account number, masking the
        /// holder name and account number before they reach the view; otherwise it renders the
        /// error view asking the user to bind a card.
        /// </summary>
        public ActionResult platwithdraw()
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }

            serverUser user = new serverUser(token);
            if (!user.isExist)
            {
                return base.View("nomessage");
            }

            BraveNo.Entity.User userInfo = user.GetUserInfoWithoutSetting();
            if (!string.IsNullOrEmpty(userInfo.BankInfo.AccNo))
            {
                base.ViewData["PaymentTypeName"] = userInfo.BankInfo.PaymentTypeName;
                // Keeps the first and last character of the name, so "Alice" becomes "A***e"; a
                // one-character name such as "A" becomes "A***A".
                base.ViewData["AccName"] = userInfo.BankInfo.AccName.Substring(0, 1) + "***" + userInfo.BankInfo.AccName.Substring(userInfo.BankInfo.AccName.Length - 1);
                if (userInfo.BankInfo.AccNo.Length > 6)
                {
                    // Keeps three digits at each end and replaces the rest with stars, so the
                    // 10-digit "1234567890" becomes "123" plus four stars plus "890"; numbers of
                    // six digits or fewer are shown unmasked.
                    base.ViewData["AccNo"] = userInfo.BankInfo.AccNo.Substring(0, 3) + "*********************************************".Substring(0, userInfo.BankInfo.AccNo.Length - 6) + userInfo.BankInfo.AccNo.Substring(userInfo.BankInfo.AccNo.Length - 3);
                }
                else
                {
                    base.ViewData["AccNo"] = userInfo.BankInfo.AccNo;
                }

                return base.View("platwithdraw");
            }

            base.ViewData["message"] = "您尚未绑定银行卡，请先进行卡号绑定！";
            return base.View("error");
        }

        /// <summary>
        /// Handles a withdraw request. The token must log in through serverMoney, and only a model
        /// whose flag is "withdraw" is acted on; any other flag returns an empty JSON object "{}".
        /// </summary>
        [HttpPost]
        public ActionResult platwithdraw(WithdrawModel model)
        {
            string token = CSession.GetToken(this);
            if (string.IsNullOrEmpty(token))
            {
                return Json(new { success = false, msg = "请登录！" }, JsonRequestBehavior.AllowGet);
            }

            paul.services.serverMoney money = new paul.services.serverMoney();
            bool status = false;
            money.Login(token, out status);
            if (!status)
            {
                return Json(new { success = false, msg = "登录已过时，请重新登录！" }, JsonRequestBehavior.AllowGet);
            }

            JObject reply = new JObject();
            string json = string.Empty;
            if (!string.IsNullOrEmpty(model.flag) && (model.flag == "withdraw"))
            {
                string amount = model.money;
                string secPass = model.secpass;
                if (!(string.IsNullOrEmpty(amount) || string.IsNullOrEmpty(secPass)))
                {
                    // The withdraw password is sent as the hash that paul.validator.md5.getMd5
                    // produces, never as entered.
                    secPass = paul.validator.md5.getMd5(secPass);
                    // The first argument is the current time minus five seconds, formatted by
                    // DateTime.ToString with the server's current culture.
                    string xml = money.moneyGet(DateTime.Now.AddSeconds(-5).ToString(), amount, secPass);
                    XmlDocument document = new XmlDocument();
                    document.LoadXml(xml);
                    string message = "";
                    // When the first result element reads "no", the reply is marked failed and
                    // carries that message if it is non-empty; any other result is marked
                    // successful and passes its message on unchanged.
                    if (document.GetElementsByTagName("result").Item(0).InnerText == "no")
                    {
                        reply.Add("result", false);
                        if (document.GetElementsByTagName("message").Item(0).InnerText != "")
                        {
                            message = document.GetElementsByTagName("message").Item(0).InnerText;
                        }
                    }
                    else
                    {
                        reply.Add("result", true);
                        message = document.GetElementsByTagName("message").Item(0).InnerText;
                    }
                    reply.Add("msg", message);
                }
                else
                {
                    reply.Add("result", false);
                    reply.Add("msg", "请输入提款金额和提款密码！");
                }
            }
            json = JsonConvert.SerializeObject(reply);
            return Content(json, "application/json");
        }

        /// <summary>
        /// Renders the scan-pay page with the minimum deposit taken from the first '|' part of
        /// MONEY_CHONGZHI.
        /// </summary>
        public ActionResult zhifuChat()
        {
            string[] chargeLimits = new CDBSystem_config().GetInfo("MONEY_CHONGZHI").Split("|".ToCharArray());
            if(chargeLimits.Length != 0)
            {
                base.ViewData["min_charge_money"] = chargeLimits[0];
            }

            return base.View("zhifuChat");
        }

        /// <summary>
        /// Creates a scan-pay order in this order: the OPEN_ZHIFU_CHAT switch, amount parsing,
        /// throttling, the minimum amount, the merchant account lookup, the recharge service call,
        /// saving the reply and writing the QR image. Every exit answers through AjaxResult.
        /// </summary>
        public void doZhifuChat()
        {
            if(!base.CheckLoginLoginAgain())
            {
                this.AjaxResult("error", "您登录已经超时,请重新登录.", "", "");
            }
            else
            {
                string openZhifuChat = ssc.system.CSettting.getSetting("OPEN_ZHIFU_CHAT");
                // A missing or empty setting counts as off, as does "false" in any letter case;
                // any other value turns the feature on.
                if (string.IsNullOrEmpty(openZhifuChat) || "false".Equals(openZhifuChat.ToLower()))
                {
                    this.AjaxResult("error", "该功能暂未开放.", "", "");
                    return;
                }

                string money = base.Request["money"];
                double amount = 0.0;
                try
                {
                    amount = Convert.ToDouble(money);
                }
                catch
                {
                    this.AjaxResult("error", "您输入的金额有误.请重新输入.", "", "");
                    return;
                }

                string token = CSession.GetToken(this);
                serverUser user = new serverUser(token);
                paul.user.userClass userInfo = user.GetUser();
                string user_id = userInfo.user_id;
                string vipKefu = userInfo.vip.vipKefu;
                int attempts = 1;
                // The window check and the count update happen under symObj because zhifuDic and
                // last_update_time are static and shared by all requests.
                lock (symObj)
                {
                    // The window is global: once more than three minutes have passed since the
                    // last reset, every user's count is cleared together.
                    if ((DateTime.Now - last_update_time).TotalMinutes > 3.0)
                    {
                        zhifuDic.Clear();
                        last_update_time = DateTime.Now;
                    }

                    // A user's first call stores 1, and each later call in the window adds 1, so
                    // calls that find 1, 2 or 3 pass and store 2, 3 or 4, and the fifth call finds
                    // 4 and is refused. The count rises before the amount and channel checks, so
                    // rejected submissions also use up attempts.
                    if (zhifuDic.ContainsKey(userInfo.user_id))
                    {
                        attempts = zhifuDic[user_id];
                        if (attempts > 3)
                        {
                            this.AjaxResult("error", "您操作过于频繁,请稍候...", "", "");
                            return;
                        }

                        attempts++;
                        zhifuDic.Remove(user_id);
                        zhifuDic.Add(user_id, attempts);
                    }
                    else
                    {
                        zhifuDic.Add(user_id, attempts);
                    }
                }

                string[] chargeLimits = new CDBSystem_config().GetInfo("MONEY_CHONGZHI").Split("|".ToCharArray());
                double minCharge = 0.0;
                if(chargeLimits.Length != 0)
                {
                    minCharge = Convert.ToDouble(chargeLimits[0]);
                }

                if(amount < minCharge)
                {
                    this.AjaxResult("error", string.Concat(new object[] { "最少的充值金额为:", minCharge, ",请重新输入." }), "", "");
                }
                else
                {
                    string paymentTypeName = "智付微信";
                    string bank_ceng = userInfo.getBank_ceng();
                    CDBBank bank = new CDBBank();
                    // Uses the same lookup order as the deposit pages, the user's bank_ceng first
                    // and then the rows from getbank_nameForStatusTrue; a null table is treated
                    // like an empty one.
                    DataTable table = bank.getBank(bank_ceng, paymentTypeName);
                    if((table == null) || (table.Rows.Count <= 0))
                    {
                        table = bank.getbank_nameForStatusTrue(paymentTypeName);
                    }

                    if((table == null) || (table.Rows.Count <= 0))
                    {
                        this.AjaxResult("error", "暂时关闭微信速充.请选择别的方式进行充值.", "", "");
                    }
                    else
                    {
                        // The first row supplies the merchant code and key sent to the service.
                        DataRow row = table.Rows[0];
                        string merCode = row["Mer_code"].ToString();
                        string merKey = row["Mer_key"].ToString();
                        string dateTimeUUID = paul.Util.DateUtil.getDateTimeUUID();
                        TalviDor.Recharge.RechargeServiceSoapClient client = new TalviDor.Recharge.RechargeServiceSoapClient();
                        string reply = client.prePayForScanPayByWechat(METHODKEY, merCode, merKey, dateTimeUUID, amount, userInfo.user_number, user_id);
                        log.Info("微信速充调用结果：" + reply);
                        // An empty reply is treated as a failed submission.
                        if (string.IsNullOrEmpty(reply))
                        {
                            this.AjaxResult("error", "微信速充提交充值失败,请联系客服.", "", "");
                        }
                        else
                        {
                            XElement element = XElement.Load(new StringReader(reply));
                            string rspCode = element.XPathSelectElement("/RESPONSE/RSPCODE").Value;
                            if (rspCode != "0000")
                            {
                                string rspDesc = element.XPathSelectElement("/RESPONSE/RSPDESC").Value;
                                log.Error("用户(" + userInfo.user_id + ")微信速充失败.编码:" + rspCode + ", 错误提醒:" + rspDesc);
                                this.AjaxResult("error", "微信速充提交充值失败,请联系客服.", "", "");
                            }
                            else
                            {
                                // The new GUID keys both the saved record and the QR file name,
                                // and it is the value the client receives to find the image.
                                string guid = Guid.NewGuid().ToString();
                                string yollyId = element.XPathSelectElement("/YOLLYID").Value;
                                string yolly_key = element.XPathSelectElement("/YOLLYCODE").Value;
                                string yolly_number = element.XPathSelectElement("/YOLLYFLOW").Value;
                                string yollyTime = element.XPathSelectElement("/YOLLYTIME").Value;
                                string confirmedRspCode = element.XPathSelectElement("/RESPONSE/RSPCODE").Value;
                                string rspDesc = element.XPathSelectElement("/RESPONSE/RSPDESC").Value;
                                string flowNumber = element.XPathSelectElement("/RESPONSE/RSPFLOWNUMBER").Value;
                                string preTradeCode = element.XPathSelectElement("/RESPONSE/PRETRADECODE").Value;
                                string paymentName = element.XPathSelectElement("/RESPONSE/PAYMENTNAME").Value;
                                string paymentAmount = element.XPathSelectElement("/RESPONSE/PAYMENTAMOUNT").Value;
                                string payProductTypeCode = element.XPathSelectElement("/RESPONSE/PAYPRODUCTTYPECODE").Value;
                                string rspStatus = element.XPathSelectElement("/RESPONSE/RSPSTATUS").Value;
                                string remark = element.XPathSelectElement("/RESPONSE/REMARK").Value;
                                string paymentDateTime = element.XPathSelectElement("/RESPONSE/PEYMENTDATETIME").Value;
                                string refundAmount = element.XPathSelectElement("/RESPONSE/REFUNDAMOUNT").Value;
                                string refundDateTime = element.XPathSelectElement("/RESPONSE/REFUNDDATETIME").Value;
                                CDBPayYolly yolly = new CDBPayYolly();
                                // The reply is saved before the QR image is written, so the order
                                // record exists even if image creation fails.
                                yolly.saveYolly(guid, yollyId, yolly_key, yolly_number, yollyTime, rspCode, rspDesc, flowNumber, preTradeCode, user_id, paymentAmount, payProductTypeCode, rspStatus, "", "", "", "");
                                paul.Util.QRCodeHandler handler = new paul.Util.QRCodeHandler();
                                string applicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                                string qrFolder = applicationBase + @"/images/qr/";
                                string codeText = preTradeCode;
                                string sourcefileName = qrFolder + "logo.png";
                                string qrFilePath = qrFolder + guid + ".png";
                                // The QR code encodes the reply's PRETRADECODE, with logo.png from
                                // the same images/qr folder passed as the source image, and is
                                // written there as <guid>.png.
                                handler.CreateQRCode(codeText, "Byte", 6, 6, "H", qrFilePath, true, sourcefileName);
                                // The client receives the GUID, the reply's RSPFLOWNUMBER and the
                                // user's vipKefu value; the flow number is the kind of value
                                // checkZhifu takes as its flowNumber.
                                this.AjaxResult("ok", guid, flowNumber, vipKefu);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies the code, the name and two values into a WebJsonObject and writes its serialized
        /// form straight into the response body. A void action that called it twice would send two
        /// JSON objects, so each caller in this class makes no further call after it.
        /// </summary>
        public void AjaxResult(string code, string name, string value, string value2)
        {
            WebJsonObject result = new WebJsonObject();
            result.webCode = code;
            result.webName = name;
            result.webValue = value;
            result.webValue2 = value2;
            base.Response.Write(paul.json.JsonHelper.JsonSerializer<WebJsonObject>(result));
        }
    }
}
