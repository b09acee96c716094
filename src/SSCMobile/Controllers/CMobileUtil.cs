/*
 * Static helpers for the mobile site: code-to-label conversions, user-agent sniffing, reformatting
 * of stored bet strings, time-to-number conversions, bank name to payment-type mapping in both
 * directions, and big/small and odd/even labels for draw digits. Two lookups keep process-wide
 * caches in static Hashtables. GetHomeRuleId fills ht or ht_11x5 from fixed pairs on first use.
 * GetHomeRuleName loads a pan's rule names from lottery_setting once and then serves them from
 * ht_name. GetRuleId queries lottery_mobile_setting on every call and caches nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Text.RegularExpressions;
using ClsDatabase;
using ssc.system;
using config;
using Utity;
using paul.validator;
using SSCMobile.Models;
using TalviDor.Models;

using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web.Security;
using SSCMobile;

namespace SSCMobile.Controllers
{
    public class CMobileUtil
    {
        public static string GetUrlDomainName(string strHtmlPagePath)
        {
            var reg = new Regex(@"http://[^\.]*\.(?<domain>[^/]*)", RegexOptions.IgnoreCase);
            return reg.Match(strHtmlPagePath).Groups["domain"].Value;
        }

        /// <summary>
        /// Returns the first eight characters of md5.getMd5's output in upper case; an output
        /// shorter than eight characters makes Substring throw.
        /// </summary>
        public static string GetEncodeId(string id)
        {
            return md5.getMd5(id).Substring(0, 8).ToUpper();
        }
        /// <summary>
        /// Maps order source codes "1", "2", "3" and "7" to their labels; every other code,
        /// including null, gives an empty string.
        /// </summary>
        public static string GetSourceTypeString(string orderType)
        {
            switch (orderType)
            {
                case "1":
                    return "提现";
                case "2":
                    return "盈亏";
                case "3":
                    return "返水";
                case "7":
                    return "彩金";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Maps user type codes "1" to "3" to their labels; any other code, including null, gives
        /// an empty string.
        /// </summary>
        public static string GetUserTypeString(string userType)
        {
            switch (userType)
            {
                case "1":
                    return "总代理";
                case "2":
                    return "代理";
                case "3":
                    return "会员";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Lower-cases and trims the User-Agent and returns true when any listed token appears
        /// anywhere in it, so short tokens such as "mot" or "lg" also match inside longer words. A
        /// missing or blank User-Agent is treated as mobile.
        /// </summary>
        public static bool IsWap(HttpRequestBase request)
        {
            string userAgent = (request.UserAgent ?? "").ToLower().Trim();
            if (
              userAgent == "" ||
              userAgent.IndexOf("mobile") != -1 ||
              userAgent.IndexOf("mobi") != -1 ||
              userAgent.IndexOf("nokia") != -1 ||
              userAgent.IndexOf("samsung") != -1 ||
              userAgent.IndexOf("sonyericsson") != -1 ||
              userAgent.IndexOf("mot") != -1 ||
              userAgent.IndexOf("blackberry") != -1 ||
              userAgent.IndexOf("lg") != -1 ||
              userAgent.IndexOf("htc") != -1 ||
              userAgent.IndexOf("j2me") != -1 ||
              userAgent.IndexOf("ucweb") != -1 ||
              userAgent.IndexOf("opera mini") != -1 ||
              userAgent.IndexOf("mobi") != -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for one or more ASCII digits 0-9; an empty string fails, and null makes
        /// Regex.Match throw.
        /// </summary>
        public static bool IsNumber(string id)
        {
            var numericRegex = new Regex(@"^[0-9]+$");
            return numericRegex.Match(id).Success;
        }
        /// <summary>
        /// int.Parse throws on empty, non-numeric or out-of-range input; IsNumber alone does not
        /// rule out overflow for a long digit string. "0012" parses to 12.
        /// </summary>
        public static int GetLotteryId(string id)
        {
            return int.Parse(id);
        }
        /// <summary>
        /// Builds a fresh settingClass on each call and indexes lotteryNamerray at id - 1, so id 1
        /// returns the first name; id 0 or an id past the end throws.
        /// </summary>
        public static string GetLotteryName(int id)
        {
            settingClass _settingClass = new settingClass();
            return _settingClass.lotteryNamerray[id - 1];
        }
        /// <summary>
        /// Shared across all requests and filled lazily on first use, each under a lock on itself.
        /// </summary>
        public static Hashtable ht = new Hashtable();
        /// <summary>
        /// Class-2 counterpart of ht, read and filled only by GetHomeRuleId.
        /// </summary>
        public static Hashtable ht_11x5 = new Hashtable();
        /// <summary>
        /// Rule-name cache for GetHomeRuleName: one marker entry per loaded pan plus one
        /// "pan_type_betid" entry per lottery_setting row.
        /// </summary>
        public static Hashtable ht_name = new Hashtable();

        /// <summary>
        /// Splits content on commas and spaces out each group: classes 1 and 3 use one character
        /// per number, every other class uses two. For class 2, "0102,03" becomes "01 02,03"; for
        /// class 1, "123,45" becomes "1 2 3,4 5".
        /// </summary>
        public static string bet_record_format(int lottery_class_id, string content)
        {
            // Content that already contains a non-breaking space is taken as pre-formatted. Those
            // spaces become normal spaces, ", " collapses to ",", and the per-character split is
            // skipped.
            if (content.IndexOf("\u00A0") >= 0)
            {
                return content.Replace("\u00A0", " ").Replace(", ", ",").Trim();
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string[] strArray = content.Split(",".ToCharArray());
            for (int x = 0; x < strArray.Length; x++)
            {
                System.Text.StringBuilder sbInfo = new System.Text.StringBuilder();
                int m = 1;
                if (lottery_class_id == 1 || lottery_class_id == 3)
                {
                    m = 1;
                }
                else
                {
                    m = 2;
                }
                // With m = 2, a group of odd length makes Substring read past the end and throw.
                for (int n = 0; n < strArray[x].Length; n += m)
                {
                    sbInfo.Append(strArray[x].Substring(n, m) + " ");
                }
                // Only the last group gets no trailing comma, so exactly one comma separates
                // consecutive groups.
                if (x == strArray.Length - 1)
                {
                    sb.Append(sbInfo.ToString().Trim());
                }
                else
                {
                    sb.Append(sbInfo.ToString().Trim() + ",");
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Puts a comma between every character of each comma-separated group and joins groups with
        /// semicolons, so "123,45" becomes "1,2,3;4,5". An empty group stays as an empty slot:
        /// "12,,3" becomes "1,2;;3".
        /// </summary>
        public static string bet_record_format2(string content)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach(string item in content.Split(",".ToCharArray()))
            {
                System.Text.StringBuilder sbItem = new System.Text.StringBuilder();
                foreach(char item1 in item)
                {
                    sbItem.Append(item1.ToString()+",");
                }
                sb.Append(sbItem.ToString().Trim(",".ToCharArray()) + ";");
            }
            // The trim removes the final separator, and also any leading semicolon left by an
            // empty first group.
            return sb.ToString().Trim(";".ToCharArray());
        }
        
        /// <summary>
        /// Each pair of characters becomes its own number: "0102,03" gives "01,02;03".
        /// </summary>
        public static string bet_record_format3(string content)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string[] strArray = content.Split(",".ToCharArray());
            for (int x = 0; x < strArray.Length; x++)
            {
                System.Text.StringBuilder sbInfo = new System.Text.StringBuilder();
                int m = 2;
                for (int n = 0; n < strArray[x].Length; n += m)
                {
                    // A group of odd length throws here, since the last Substring needs two
                    // characters.
                    sbInfo.Append(strArray[x].Substring(n, m) +",");
                }
                sb.Append(sbInfo.ToString().Trim(',') + ";");
            }
            return sb.ToString().Trim(';');
        }

        /// <summary>
        /// Queries lottery_mobile_setting on every call and returns old_bet_id from the first row,
        /// or -1 when no row matches. The lottery type is bound as a VarChar string, so 3 is sent
        /// as "3".
        /// </summary>
        public static int GetRuleId(int lotteryType, string bet_id_code)
        {
            string sql = "SELECT * FROM lottery_mobile_setting WHERE lottery_type=@lottery_type AND bet_id_code=@bet_id_code ";
            manageDB db = new manageDB();
            db.comm.Parameters.Clear();
            db.comm.Parameters.Add("@lottery_type", SqlDbType.VarChar).Value =  lotteryType.ToString();
            db.comm.Parameters.Add("@bet_id_code", SqlDbType.VarChar).Value =  bet_id_code;

            DataTable dt = db.getDataTable(sql);
            if (dt.Rows.Count > 0)
            {
                // An empty or non-integer old_bet_id makes int.Parse throw instead of returning
                // -1.
                return int.Parse(dt.Rows[0]["old_bet_id"].ToString());
            }
            return -1;
        }
        /// <summary>
        /// Maps a rule name to a rule id through a fixed table chosen by lottery class: classes 1
        /// and 3 share ht, class 2 uses ht_11x5, and any other class returns -1. Names missing from
        /// the table, such as "17" for class 1, also return -1; "11" for class 1 returns 2.
        /// </summary>
        public static int GetHomeRuleId(int lottery_class_id, string ruleName)
        {
            if(lottery_class_id==1||lottery_class_id==3)
            {
            #region ssc
            // The lock covers only the fill below. The first caller builds the table while others
            // wait and then see Count > 0; the ContainsKey lookup afterwards runs outside the
            // lock.
            lock (ht)
            if (ht.Count <= 0)
            {
                ht.Add("1", 76);
                ht.Add("2", 176);
                ht.Add("7", 75);
                ht.Add("8", 175);
                ht.Add("9", 74);
                ht.Add("10", 174);
                // Several names share one id: "11", "33" and "45" all give 2.
                ht.Add("11", 2);
                ht.Add("12", 102);
                ht.Add("13", 0);
                ht.Add("14", 100);
                ht.Add("15", 8);
                ht.Add("16", 7);
                ht.Add("18", 4);
                ht.Add("19", 3);
                ht.Add("21", 17);
                ht.Add("22", 117);
                ht.Add("23", 15);
                ht.Add("24", 115);
                ht.Add("25", 18);
                ht.Add("27", 16);
                ht.Add("29", 79);
                ht.Add("30", 21);
                ht.Add("31", 19);
                ht.Add("32", 22);
                ht.Add("33", 2);
                ht.Add("34", 102);
                ht.Add("35", 8);
                ht.Add("36", 7);
                ht.Add("38", 17);
                ht.Add("39", 117);
                ht.Add("40", 18);
                ht.Add("42", 79);
                ht.Add("43", 21);
                ht.Add("44", 22);
                ht.Add("45", 2);
                ht.Add("46", 102);
                ht.Add("47", 8);
                ht.Add("48", 7);
                ht.Add("50", 21);

                ht.Add("80", 80);
                ht.Add("81", 81);

            }
            if(ht.ContainsKey(ruleName))
            {
                // Values in ht are int literals, so the cast unboxes them directly.
                return (int)ht[ruleName];
            }
            return -1;
            #endregion
            }
            else if(lottery_class_id==2)
            {
                #region eleven
                lock (ht_11x5)
                if (ht_11x5.Count <= 0)
                {

                    // Entries come from config.CEnum11x5Lottery2_BetType members, some offset by
                    // 100; "29" is the only plain number in this table.
                    ht_11x5.Add("11", config.CEnum11x5Lottery2_BetType.str后三直选);
                    ht_11x5.Add("12", 100 + config.CEnum11x5Lottery2_BetType.str后三直选单式);
                    ht_11x5.Add("13", config.CEnum11x5Lottery2_BetType.str前三直选);
                    ht_11x5.Add("14", 100 + config.CEnum11x5Lottery2_BetType.str前三直选单式);
                    ht_11x5.Add("15", config.CEnum11x5Lottery2_BetType.str后三组选);
                    ht_11x5.Add("16", config.CEnum11x5Lottery2_BetType.str中三组选);
                    ht_11x5.Add("17", config.CEnum11x5Lottery2_BetType.str前三组选);

                    ht_11x5.Add("21", config.CEnum11x5Lottery2_BetType.str后二直选);
                    ht_11x5.Add("22", 100 + config.CEnum11x5Lottery2_BetType.str后二直选);
                    ht_11x5.Add("23", config.CEnum11x5Lottery2_BetType.str前二直选);
                    ht_11x5.Add("24", 100 + config.CEnum11x5Lottery2_BetType.str前二直选);
                    ht_11x5.Add("25", config.CEnum11x5Lottery2_BetType.str后二组选);
                    ht_11x5.Add("27", config.CEnum11x5Lottery2_BetType.str前二组选);
                    ht_11x5.Add("29", 79);

                    ht_11x5.Add("30", config.CEnum11x5Lottery2_BetType.str后三不定位);
                    ht_11x5.Add("31", config.CEnum11x5Lottery2_BetType.str前三不定位);

                    ht_11x5.Add("32", config.CEnum11x5Lottery2_BetType.str定位胆);

                }
                if (ht_11x5.ContainsKey(ruleName))
                {
                    return (int)ht_11x5[ruleName];
                }
                return -1;
                #endregion
            }

            // Reached only for classes other than 1, 2 and 3.
            return -1;
            
        }
        /// <summary>
        /// Returns the bet_name stored for a pan, lottery type and bet id, or an empty string when
        /// there is none. lotteryId and ruleId only pick the key; the query loads every row of the
        /// pan, ordered by bet_id. This process never sees later database changes for a pan it has
        /// already loaded.
        /// </summary>
        public static string GetHomeRuleName(int lotteryId, string lotteryPan, int ruleId)
        {
           
            // Cached per lotteryPan on its first call; the pan's own key marks it loaded.
            lock (ht_name)
            if (!ht_name.ContainsKey(lotteryPan))
            {
                manageDB info_DB = new manageDB();

                string sql = "SELECT * FROM lottery_setting WHERE [lottery_pan]=@lottery_pan ORDER BY [bet_id] ASC";
                info_DB.comm.Parameters.Clear();
                info_DB.comm.Parameters.Add("@lottery_pan", SqlDbType.NChar).Value = lotteryPan;

                SqlDataReader betSetData = info_DB.getDataReader(sql);
                while (betSetData.Read())
                {  
                    // Key is "pan_lottery_type_bet_id", matched below as lotteryPan + "_" + lotteryId
                    // + "_" + ruleId; a duplicate pair throws on Add.
                    ht_name.Add(lotteryPan + "_" + betSetData["lottery_type"]+"_"+ betSetData["bet_id"], betSetData["bet_name"].ToString());
                }
                betSetData.Close();
                info_DB.closeDB();
                // Added after the loop, so the marker appears only once every row of the pan is in
                // the table.
                ht_name.Add(lotteryPan, lotteryPan);
            }
            // Example key for pan A, lottery 3, rule 17: "A_3_17".
            string key = lotteryPan + "_" + lotteryId + "_" + ruleId;
            // This lookup runs after the lock is released.
            if (ht_name.ContainsKey(key))
            {
                   return ht_name[key].ToString();
                   
            }
            return "";
            
        }


        public static string GetPhpTime(DateTime dt)
        {
            // Epoch taken at 08:00 local time, i.e. UTC midnight when the server runs at UTC+8.
            DateTime unixEpoch = Convert.ToDateTime("1970-1-1 8:00:00");
            // The subtraction ignores DateTime.Kind, so dt is read in the same wall-clock zone as
            // the epoch.
            TimeSpan unixSpan = dt - unixEpoch;

            // Milliseconds, truncated toward zero: 1970-01-01 08:00:01.5 gives "1500", and times
            // before the epoch give negative values.
            return ((long)unixSpan.TotalMilliseconds).ToString();
        }
        /// <summary>
        /// Tick count of 1970-01-01 00:00, in 100-nanosecond ticks counted from 0001-01-01.
        /// </summary>
        private static long unixEpochTicks = 621355968000000000;

        /// <summary>
        /// Converts dt to UTC first, treating an Unspecified Kind as local. It then turns ticks
        /// since the epoch into whole seconds by dividing by 10,000,000, so UTC 1970-01-01 00:00:05
        /// gives "5".
        /// </summary>
        public static string GetIntFromTime(DateTime dt)
        {
            return ((dt.ToUniversalTime().Ticks - unixEpochTicks) / 10000000).ToString();
        }

        /// <summary>
        /// Maps each of 19 bank display names to the name of a PaymentType member; unknown names,
        /// including null, give an empty string. Display and member names differ for some banks:
        /// "中国工商银行" maps to 工商银行, and "深圳平安银行" to 平安银行.
        /// </summary>
        public static string GetbankInfoPayType(string bankName)
        {
            switch (bankName)
            {
                case "中国工商银行":
                    return BraveNo.Entity.PaymentType.工商银行.ToString();
                case "支付宝":
                    return BraveNo.Entity.PaymentType.支付宝.ToString();
                case "中国建设银行":
                    return BraveNo.Entity.PaymentType.建设银行.ToString();
                case "财付通":
                    return BraveNo.Entity.PaymentType.财付通.ToString();
                case "中国农业银行":
                    return BraveNo.Entity.PaymentType.农业银行.ToString();
                case "福建农村信用社":
                    return BraveNo.Entity.PaymentType.福建农村信用社.ToString();
                case "邮政储蓄银行":
                    return BraveNo.Entity.PaymentType.邮政储蓄银行.ToString();
                case "交通银行":
                    return BraveNo.Entity.PaymentType.交通银行.ToString();
                case "招商银行":
                    return BraveNo.Entity.PaymentType.招商银行.ToString();
                case "中信银行":
                    return BraveNo.Entity.PaymentType.中信银行.ToString();
                case "中国民生银行":
                    return BraveNo.Entity.PaymentType.中国民生银行.ToString();
                case "光大银行":
                    return BraveNo.Entity.PaymentType.光大银行.ToString();
                case "华夏银行":
                    return BraveNo.Entity.PaymentType.华夏银行.ToString();
                case "中国银行":
                    return BraveNo.Entity.PaymentType.中国银行.ToString();
                case "兴业银行":
                    return BraveNo.Entity.PaymentType.兴业银行.ToString();
                case "深圳平安银行":
                    return BraveNo.Entity.PaymentType.平安银行.ToString();
                case "上海浦东发展银行":
                    return BraveNo.Entity.PaymentType.浦东发展银行.ToString();
                case "北京银行":
                    return BraveNo.Entity.PaymentType.北京银行.ToString();
                case "农村信用合作社":
                    return BraveNo.Entity.PaymentType.农村信用合作社.ToString();
                default:
                    return "";
            }
        }
        /// <summary>
        /// Inverse of GetbankInfoPayType: for each of its 19 names,
        /// GetBankName(GetbankInfoPayType(name)) returns that name again.
        /// </summary>
        public static string GetBankName(string bankInfoPayType)
        {
            BraveNo.Entity.PaymentType payType;
            // Enum.TryParse is case-sensitive here and also accepts a numeric string, which then
            // maps like the member with that value. Null, an unknown name or an unlisted number
            // gives an empty string.
            if (!Enum.TryParse(bankInfoPayType, out payType))
            {
                return "";
            }
            switch (payType)
            {
                case BraveNo.Entity.PaymentType.工商银行:
                    return "中国工商银行";
                case BraveNo.Entity.PaymentType.支付宝:
                    return "支付宝";
                case BraveNo.Entity.PaymentType.建设银行:
                    return "中国建设银行";
                case BraveNo.Entity.PaymentType.财付通:
                    return "财付通";
                case BraveNo.Entity.PaymentType.农业银行:
                    return "中国农业银行";
                case BraveNo.Entity.PaymentType.福建农村信用社:
                    return "福建农村信用社";
                case BraveNo.Entity.PaymentType.邮政储蓄银行:
                    return "邮政储蓄银行";
                case BraveNo.Entity.PaymentType.交通银行:
                    return "交通银行";
                case BraveNo.Entity.PaymentType.招商银行:
                    return "招商银行";
                case BraveNo.Entity.PaymentType.中信银行:
                    return "中信银行";
                case BraveNo.Entity.PaymentType.中国民生银行:
                    return "中国民生银行";
                case BraveNo.Entity.PaymentType.光大银行:
                    return "光大银行";
                case BraveNo.Entity.PaymentType.华夏银行:
                    return "华夏银行";
                case BraveNo.Entity.PaymentType.中国银行:
                    return "中国银行";
                case BraveNo.Entity.PaymentType.兴业银行:
                    return "兴业银行";
                case BraveNo.Entity.PaymentType.平安银行:
                    return "深圳平安银行";
                case BraveNo.Entity.PaymentType.浦东发展银行:
                    return "上海浦东发展银行";
                case BraveNo.Entity.PaymentType.北京银行:
                    return "北京银行";
                case BraveNo.Entity.PaymentType.农村信用合作社:
                    return "农村信用合作社";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Labels the five draw digits in order, tagging them with positions "0" to "4".
        /// </summary>
        public static List<DigitInfo> GetSSCNumberStatus(int fstNum, int secNum, int trdNum, int thuNum, int friNum)
        {
            List<DigitInfo> digits = new List<DigitInfo> { GetNumstatus(fstNum, "0"), GetNumstatus(secNum, "1"), GetNumstatus(trdNum, "2"), GetNumstatus(thuNum, "3"), GetNumstatus(friNum, "4") };

            return digits;
        }

        /// <summary>
        /// Digits 5 and above are 大 and 0 to 4 are 小. Then 双 or 单 is appended by parity, with
        /// Digittype set to "even" or "odd": 7 gives "大单" and "odd", 4 gives "小双" and "even".
        /// </summary>
        public static DigitInfo GetNumstatus(int number, string index)
        {
            DigitInfo digit = new DigitInfo();
            if (number> 4)
            {
                digit.Fst_Num = "大";              
            }
            else
            {                
                digit.Fst_Num = "小";              
            }
            if (number % 2 == 0)
            {
                digit.Fst_Num = digit.Fst_Num + "双";
                digit.Digittype = "even";
            }
            else
            {
                digit.Fst_Num = digit.Fst_Num + "单";
                digit.Digittype = "odd";                
            }
            digit.Index = index;
            return digit;
        }

    }
}
