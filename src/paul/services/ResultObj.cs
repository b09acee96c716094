/*
 * Outcome of a bet or similar call, with defaults of "no", empty text and zero amounts. No builds
 * a failure carrying just a message. ToXml escapes message and order_id but inserts result and
 * both amounts unchanged, so those must already be plain text.
 */
namespace paul.services
{
    /// <summary>
    /// 投注的结果：result 为 yes/no，message 为提示；成功时另有注单号、余额和冻结金额
    /// </summary>
    public class ResultObj
    {
        /// <summary>yes 或 no</summary>
        public string result = "no";

        /// <summary>提示</summary>
        public string message = "";

        /// <summary>注单号（成功时）</summary>
        public string order_id = "";

        /// <summary>余额 [user].user_money</summary>
        public string userMoney = "0";

        /// <summary>冻结金额 [user].bet_money</summary>
        public string money_dongjie = "0";

        /// <summary>
        /// 同样内容的XML：&lt;root&gt;&lt;result/&gt;&lt;message/&gt;&lt;order_id/&gt;&lt;user_money/&gt;&lt;money_dongjie/&gt;&lt;/root&gt;
        /// </summary>
        public string ToXml()
        {
            // For example, a message "a<b" becomes "a&lt;b", and a null message or order id gives
            // an empty element.
            return "<root><result>" + result + "</result><message>" + System.Security.SecurityElement.Escape(message ?? "") + "</message><order_id>"
                + System.Security.SecurityElement.Escape(order_id ?? "") + "</order_id><user_money>" + userMoney + "</user_money><money_dongjie>" + money_dongjie + "</money_dongjie></root>";
        }

        public static ResultObj No(string message)
        {
            return new ResultObj { result = "no", message = message };
        }
    }
}
