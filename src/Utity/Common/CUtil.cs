using System;
using System.Globalization;

namespace Utity.Common
{
    /// <summary>
    /// 字符串转换：无法转换（空、NULL、格式错误）时返回0
    /// </summary>
    public static class CUtil
    {
        public static decimal string2decimal(string str)
        {
            decimal d = 0;
            if (string.IsNullOrEmpty(str))
            {
                return d;
            }
            // The invariant culture with NumberStyles.Any reads "1,234.5" as 1234.5 whatever the
            // server culture.
            if (!decimal.TryParse(str.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out d))
            {
                d = 0;
            }
            return d;
        }

        public static double string2double(string str)
        {
            double d = 0;
            if (string.IsNullOrEmpty(str))
            {
                return d;
            }
            if (!double.TryParse(str.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out d))
            {
                d = 0;
            }
            return d;
        }

        public static int string2int(string str)
        {
            int i = 0;
            if (string.IsNullOrEmpty(str))
            {
                return i;
            }
            // "12.7" fails as an integer and becomes 12 through the decimal path. A value beyond
            // int range makes the cast throw OverflowException.
            if (!int.TryParse(str.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
            {
                // "12.0" and the like: take the whole part
                i = (int)string2decimal(str);
            }
            return i;
        }
    }
}
