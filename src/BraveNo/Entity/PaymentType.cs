/*
 * Lists the payment and withdrawal methods twice, first by Chinese bank or wallet name and then by
 * payment code. Values are implicit and numbered from 0 in declaration order, so inserting or
 * reordering members changes the number of every later member.
 */
namespace BraveNo.Entity
{
    /// <summary>
    /// 收款/取款方式：银行名称与银行、在线支付代码
    /// </summary>
    public enum PaymentType
    {
        工商银行,
        建设银行,
        农业银行,
        中国银行,
        交通银行,
        招商银行,
        中信银行,
        中国民生银行,
        光大银行,
        华夏银行,
        兴业银行,
        平安银行,
        浦东发展银行,
        北京银行,
        邮政储蓄银行,
        福建农村信用社,
        农村信用合作社,
        支付宝,
        财付通,
        BankICBC,
        BankCCB,
        BankABC,
        BankBOC,
        BankBOCOM,
        BankCMB,
        BankCNCB,
        BankCMBC,
        BankCEBBANK,
        BankHXB,
        BankCIB,
        BankSDB,
        BankSPDB,
        BankBCCB,
        BankYZCX,
        BankFJNX,
        BankRCC,
        OnlineAlipay,
        OnlineTenpay
    }
}
