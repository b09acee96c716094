/*
 * Masks personal data for display through one private helper shared by the card, name, phone and
 * address formatters. The helper keeps a few leading and trailing characters of the trimmed value
 * and replaces the rest with asterisks. Bank names are only trimmed. User ids keep their first two
 * characters followed by a fixed "***".
 */
using System;

namespace paul.user
{
    /// <summary>
    /// 显示用的格式化：卡号、姓名、电话、地址、用户名打码（'*' 不会出现在首位，调用方据此拒绝回传的打码值）
    /// </summary>
    public static class CStaticUtitl
    {
        /// <summary>
        /// 保留前 keepHead 位和后 keepTail 位，其余换成 *
        /// </summary>
        private static string mask(string value, int keepHead, int keepTail)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            value = value.Trim();
            // When the value is too short to keep both ends, at least one character is still
            // masked: keepTail shrinks first. For example, "12345" with 3 and 4 gives keepTail 1
            // and the result "123*5".
            if (value.Length <= keepHead + keepTail)
            {
                keepTail = Math.Max(0, value.Length - keepHead - 1);
                if (value.Length <= keepHead)
                {
                    // A one-character value gets keepHead 0 and is returned unmasked below; a
                    // whitespace-only value trims to "" and comes back as "".
                    keepHead = Math.Min(1, value.Length - 1);
                    keepTail = 0;
                }
            }
            if (keepHead < 1)
            {
                return value;
            }
            // A 16-digit card with 4 and 4 keeps the first four and last four digits around eight
            // asterisks; "张三" with 1 and 0 gives "张*".
            return value.Substring(0, keepHead) + new string('*', value.Length - keepHead - keepTail) + value.Substring(value.Length - keepTail);
        }

        /// <summary>
        /// 银行卡号：6222********1234
        /// </summary>
        public static string FormatBank_Number(string bank_number)
        {
            return mask(bank_number, 4, 4);
        }

        /// <summary>
        /// 开户人姓名：张**
        /// </summary>
        public static string FormatBank_user(string bank_user)
        {
            return mask(bank_user, 1, 0);
        }

        /// <summary>
        /// 银行名称（不打码）
        /// </summary>
        public static string FormatBank_Name(string bank_name)
        {
            return (bank_name ?? "").Trim();
        }

        /// <summary>
        /// 电话：138****5678
        /// </summary>
        public static string FormatTel(string tel)
        {
            return mask(tel, 3, 4);
        }

        /// <summary>
        /// 地址：只显示前 6 个字
        /// </summary>
        public static string FormatAddress(string address)
        {
            return mask(address, 6, 0);
        }

        /// <summary>
        /// 用户名：ab***
        /// </summary>
        public static string FormatUserId(string user_id)
        {
            if (string.IsNullOrEmpty(user_id))
            {
                return "";
            }
            // Unlike the other formatters this does not trim; a one-character id becomes that
            // character plus "***".
            return user_id.Substring(0, Math.Min(2, user_id.Length)) + "***";
        }
    }
}
