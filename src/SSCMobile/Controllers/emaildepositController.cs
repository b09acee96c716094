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
        private static DateTime last_update_time = DateTime.Now;
        private static object symObj = new object();
        private static string METHODKEY = "YOUR_METHOD_KEY";
        public static Dictionary<string, int> zhifuDic = new Dictionary<string, int>();

        public ActionResult chongzhi()
        {
            if(!base.CheckLoginLoginAgain())
            {
                return null;
            }

            string token = CSession.GetToken(this);
            string bank_name = "中国工商银行";
            string str2 = base.Request["tag"];
            if(!string.IsNullOrEmpty(str2))
            {
                switch(str2)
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

            string[] strArray = new CDBSystem_config().GetInfo("MONEY_CHONGZHI").Split("|".ToCharArray());
            if(strArray.Length != 0)
            {
                base.ViewData["min_charge_money"] = strArray[0];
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
                DataTable table = bank.getBank(bank_ceng, bank_name);
                if(table.Rows.Count <= 0)
                {
                    table = bank.getbank_nameForStatusTrue(bank_name);
                }
                if(table.Rows.Count > 0)
                {
                    int count = table.Rows.Count;
                    int index = new Random(DateTime.Now.Millisecond).Next(0, count);
                    base.ViewData["bank_name"] = table.Rows[index]["bank_name"].ToString();
                    base.ViewData["bank_number"] = table.Rows[index]["bank_number"].ToString();
                    base.ViewData["bank_user"] = table.Rows[index]["bank_user"].ToString();
                    base.ViewData["pay_url"] = table.Rows[index]["pay_url"].ToString();
                }

                base.ViewData["user_number"] = user.GetUser().getUserInfo("user_number");
                if(!string.IsNullOrEmpty(base.Request["tag"]) && (base.Request["tag"] == "webchat"))
                {
                    return base.View("webchat");
                }

                return base.View("chongzhi");
            }
        }

        public ActionResult chongzhi_alert()
        {
            string token = CSession.GetToken(this);
            paul.user.userClass class2 = new paul.user.userClass(token, true);
            if(class2.isExist)
            {
                string user_number = class2.user_number;
                string url = ssc.system.CSettting.getSetting("SYSTEM_DEPOSIT_URL", false);
                url = url + "?id=" + user_number + "&token=" + token;
                base.ViewData["depositUrl"] = url;
                base.Response.Redirect(url);
            }
            return null;
        }

        public void checkZhifu()
        {
            if (this.CheckLoginLoginAgain())
            {
                string key = base.Request["flowNumber"];
                if (string.IsNullOrEmpty(key))
                {
                    this.AjaxResult("ok", "充值信息处理中.请稍候...", "", "");
                }
                else
                {
                    CDBPayYolly yolly = new CDBPayYolly();
                    DataRow yolly2 = yolly.getYolly(key);
                    if (yolly2 != null)
                    {
                        string str2 = yolly2["RSPSTATUS"].ToString();
                        string str3 = yolly2["PAYMENTNAME"].ToString();
                        if (!string.IsNullOrEmpty(str2) && str2.Equals("1"))
                        {
                            string yOLLYID = yolly2["YOLLYID"].ToString();
                            string yollyKey = yolly.getYollyKey(yOLLYID);
                            TalviDor.Recharge.RechargeServiceSoapClient client = new TalviDor.Recharge.RechargeServiceSoapClient();
                            string ss = client.queryByPaymentSerialNumber(METHODKEY, yOLLYID, yollyKey, key);
                            log.Info("查询微信速充结果：" + ss);
                            XElement element = XElement.Load(new StringReader(ss));
                            string str7 = element.XPathSelectElement("/RESPONSE/RSPCODE").Value;
                            if (str7 != "0000")
                            {
                                string str8 = element.XPathSelectElement("/RESPONSE/RSPDESC").Value;
                                log.Error("用户(" + str3 + ")查询智付速充失败flowNuber:" + key + ".编码:" + str7 + ", 错误提醒:" + str8);
                                this.AjaxResult("ok", "充值信息处理中.请稍候...", "", "");
                            }
                            else
                            {
                                string str9 = element.XPathSelectElement("/RESPONSE/RSPSTATUS").Value;
                                if (!string.IsNullOrEmpty(str9) && str9.Equals("2"))
                                {
                                    yolly.updateYolly(key);
                                    double num = Convert.ToDouble(yolly2["PAYMENTAMOUNT"].ToString());
                                    string realIp = CIP.GetRealIp(base.Request);
                                    paul.myadmin.money.chongzhi chongzhi = new paul.myadmin.money.chongzhi(str3);
                                    string str12 = chongzhi.doChongzhi("微信速充", num, realIp, "SYSTEM", "智付微信", "智付微信", yOLLYID);
                                    if (chongzhi.result && "充值成功".Equals(str12))
                                    {
                                        this.AjaxResult("ok", "充值成功.", "", "");
                                        return;
                                    }
                                }

                                this.AjaxResult("ok", "充值信息处理中.请稍候...", "", "");
                            }
                        }
                        else if (!string.IsNullOrEmpty(str2) && str2.Equals("2"))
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
                string str3 = action;
                if(str3 != null)
                {
                    if (!(str3 == "chongzhi"))
                    {
                        if (str3 == "chongzhi_alert")
                        {
                            return this.chongzhi_alert();
                        }

                        if (str3 == "online")
                        {
                            return this.online();
                        }

                        if (str3 == "platwithdraw")
                        {
                            return this.platwithdraw();
                        }

                        if(str3 == "online_wechat")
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

            paul.user.userClass class2 = new paul.user.userClass(token, true);
            if(class2.isExist)
            {
                string user_number = class2.user_number;
                string url = ssc.system.CSettting.getSetting("SYSTEM_DEPOSIT_URL", false);
                url = url + "?id=" + user_number + "&token=" + token;
                base.ViewData["depositUrl"] = url;
            }

            return base.View();
        }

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

            BraveNo.Entity.User user2 = user.GetUserInfoWithoutSetting();
            if (!string.IsNullOrEmpty(user2.BankInfo.AccNo))
            {
                base.ViewData["PaymentTypeName"] = user2.BankInfo.PaymentTypeName;
                base.ViewData["AccName"] = user2.BankInfo.AccName.Substring(0, 1) + "***" + user2.BankInfo.AccName.Substring(user2.BankInfo.AccName.Length - 1);
                if (user2.BankInfo.AccNo.Length > 6)
                {
                    base.ViewData["AccNo"] = user2.BankInfo.AccNo.Substring(0, 3) + "*********************************************".Substring(0, user2.BankInfo.AccNo.Length - 6) + user2.BankInfo.AccNo.Substring(user2.BankInfo.AccNo.Length - 3);
                }
                else
                {
                    base.ViewData["AccNo"] = user2.BankInfo.AccNo;
                }

                return base.View("platwithdraw");
            }

            base.ViewData["message"] = "您尚未绑定银行卡，请先进行卡号绑定！";
            return base.View("error");
        }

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

            JObject obj2 = new JObject();
            string str = string.Empty;
            if (!string.IsNullOrEmpty(model.flag) && (model.flag == "withdraw"))
            {
                string str2 = model.money;
                string str3 = model.secpass;
                if (!(string.IsNullOrEmpty(str2) || string.IsNullOrEmpty(str3)))
                {
                    str3 = paul.validator.md5.getMd5(str3);
                    string s = money.moneyGet(DateTime.Now.AddSeconds(-5).ToString(), str2, str3);
                    XmlDocument document = new XmlDocument();
                    document.LoadXml(s);
                    string str5 = "";
                    if (document.GetElementsByTagName("result").Item(0).InnerText == "no")
                    {
                        obj2.Add("result", false);
                        if (document.GetElementsByTagName("message").Item(0).InnerText != "")
                        {
                            str5 = document.GetElementsByTagName("message").Item(0).InnerText;
                        }
                    }
                    else
                    {
                        obj2.Add("result", true);
                        str5 = document.GetElementsByTagName("message").Item(0).InnerText;
                    }
                    obj2.Add("msg", str5);
                }
                else
                {
                    obj2.Add("result", false);
                    obj2.Add("msg", "请输入提款金额和提款密码！");
                }
            }
            str = JsonConvert.SerializeObject(obj2);
            return Content(str, "application/json");
        }

        public ActionResult zhifuChat()
        {
            string[] strArray = new CDBSystem_config().GetInfo("MONEY_CHONGZHI").Split("|".ToCharArray());
            if(strArray.Length != 0)
            {
                base.ViewData["min_charge_money"] = strArray[0];
            }

            return base.View("zhifuChat");
        }

        public void doZhifuChat()
        {
            if(!base.CheckLoginLoginAgain())
            {
                this.AjaxResult("error", "您登录已经超时,请重新登录.", "", "");
            }
            else
            {
                string str = ssc.system.CSettting.getSetting("OPEN_ZHIFU_CHAT");
                if (string.IsNullOrEmpty(str) || "false".Equals(str.ToLower()))
                {
                    this.AjaxResult("error", "该功能暂未开放.", "", "");
                    return;
                }

                string money = base.Request["money"];
                double num = 0.0;
                try
                {
                    num = Convert.ToDouble(money);
                }
                catch
                {
                    this.AjaxResult("error", "您输入的金额有误.请重新输入.", "", "");
                    return;
                }

                string token = CSession.GetToken(this);
                serverUser user2 = new serverUser(token);
                paul.user.userClass class2 = user2.GetUser();
                string user_id = class2.user_id;
                string vipKefu = class2.vip.vipKefu;
                int num2 = 1;
                lock (symObj)
                {
                    if ((DateTime.Now - last_update_time).TotalMinutes > 3.0)
                    {
                        zhifuDic.Clear();
                        last_update_time = DateTime.Now;
                    }

                    if (zhifuDic.ContainsKey(class2.user_id))
                    {
                        num2 = zhifuDic[user_id];
                        if (num2 > 3)
                        {
                            this.AjaxResult("error", "您操作过于频繁,请稍候...", "", "");
                            return;
                        }

                        num2++;
                        zhifuDic.Remove(user_id);
                        zhifuDic.Add(user_id, num2);
                    }
                    else
                    {
                        zhifuDic.Add(user_id, num2);
                    }
                }

                string[] strArray = new CDBSystem_config().GetInfo("MONEY_CHONGZHI").Split("|".ToCharArray());
                double num4 = 0.0;
                if(strArray.Length != 0)
                {
                    num4 = Convert.ToDouble(strArray[0]);
                }

                if(num < num4)
                {
                    this.AjaxResult("error", string.Concat(new object[] { "最少的充值金额为:", num4, ",请重新输入." }), "", "");
                }
                else
                {
                    string paymentTypeName = "智付微信";
                    string bank_ceng = class2.getBank_ceng();
                    CDBBank bank = new CDBBank();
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
                        DataRow row = table.Rows[0];
                        string str6 = row["Mer_code"].ToString();
                        string str7 = row["Mer_key"].ToString();
                        string dateTimeUUID = paul.Util.DateUtil.getDateTimeUUID();
                        TalviDor.Recharge.RechargeServiceSoapClient client = new TalviDor.Recharge.RechargeServiceSoapClient();
                        string s = client.prePayForScanPayByWechat(METHODKEY, str6, str7, dateTimeUUID, num, class2.user_number, user_id);
                        log.Info("微信速充调用结果：" + s);
                        if (string.IsNullOrEmpty(s))
                        {
                            this.AjaxResult("error", "微信速充提交充值失败,请联系客服.", "", "");
                        }
                        else
                        {
                            XElement element = XElement.Load(new StringReader(s));
                            string str9 = element.XPathSelectElement("/RESPONSE/RSPCODE").Value;
                            if (str9 != "0000")
                            {
                                string str10 = element.XPathSelectElement("/RESPONSE/RSPDESC").Value;
                                log.Error("用户(" + class2.user_id + ")微信速充失败.编码:" + str9 + ", 错误提醒:" + str10);
                                this.AjaxResult("error", "微信速充提交充值失败,请联系客服.", "", "");
                            }
                            else
                            {
                                string g = Guid.NewGuid().ToString();
                                string str12 = element.XPathSelectElement("/YOLLYID").Value;
                                string yolly_key = element.XPathSelectElement("/YOLLYCODE").Value;
                                string yolly_number = element.XPathSelectElement("/YOLLYFLOW").Value;
                                string str15 = element.XPathSelectElement("/YOLLYTIME").Value;
                                string str16 = element.XPathSelectElement("/RESPONSE/RSPCODE").Value;
                                string str17 = element.XPathSelectElement("/RESPONSE/RSPDESC").Value;
                                string flowNumber = element.XPathSelectElement("/RESPONSE/RSPFLOWNUMBER").Value;
                                string str19 = element.XPathSelectElement("/RESPONSE/PRETRADECODE").Value;
                                string str20 = element.XPathSelectElement("/RESPONSE/PAYMENTNAME").Value;
                                string str21 = element.XPathSelectElement("/RESPONSE/PAYMENTAMOUNT").Value;
                                string str22 = element.XPathSelectElement("/RESPONSE/PAYPRODUCTTYPECODE").Value;
                                string str23 = element.XPathSelectElement("/RESPONSE/RSPSTATUS").Value;
                                string str24 = element.XPathSelectElement("/RESPONSE/REMARK").Value;
                                string str25 = element.XPathSelectElement("/RESPONSE/PEYMENTDATETIME").Value;
                                string str26 = element.XPathSelectElement("/RESPONSE/REFUNDAMOUNT").Value;
                                string str27 = element.XPathSelectElement("/RESPONSE/REFUNDDATETIME").Value;
                                CDBPayYolly yolly = new CDBPayYolly();
                                yolly.saveYolly(g, str12, yolly_key, yolly_number, str15, str9, str17, flowNumber, str19, user_id, str21, str22, str23, "", "", "", "");
                                paul.Util.QRCodeHandler handler = new paul.Util.QRCodeHandler();
                                string applicationBase = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
                                string str30 = applicationBase + @"/images/qr/";
                                string codeText = str19;
                                string sourcefileName = str30 + "logo.png";
                                string str33 = str30 + g + ".png";
                                handler.CreateQRCode(codeText, "Byte", 6, 6, "H", str33, true, sourcefileName);
                                this.AjaxResult("ok", g, flowNumber, vipKefu);
                            }
                        }
                    }
                }
            }
        }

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
