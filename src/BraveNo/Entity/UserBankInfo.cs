/*
 * One bound bank card with its payment method.
 */
namespace BraveNo.Entity
{
    /// <summary>
    /// 用户绑定的银行卡
    /// </summary>
    public class UserBankInfo
    {
        public int Id { get; set; }
        public string AccName { get; set; }
        public string AccNo { get; set; }
        public PaymentType PaymentType { get; set; }

        /// <summary>
        /// 取款方式名称
        /// </summary>
        public string PaymentTypeName
        {
            // Returns the enum member's name, such as 工商银行 or BankICBC. A number outside the enum
            // yields its digits instead.
            get { return PaymentType.ToString(); }
        }
    }
}
