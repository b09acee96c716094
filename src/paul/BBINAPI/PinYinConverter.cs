using System;
using System.Text;

namespace paul.BBINAPI
{
    /// <summary>
    /// 汉字转拼音首字母，用于由会员名生成平台账号：一级汉字（GB2312 按拼音排序）转为其拼音首字母（小写），
    /// 英文字母和数字照留，其他字符去掉。
    /// </summary>
    public static class PinYinConverter
    {
        // GB2312 一级汉字中各拼音首字母的第一个字的编码：啊 芭 擦 搭 蛾 发 噶 哈 击 喀 垃 妈 拿 哦 啪 期 然 撒 塌 挖 昔 压 匝；座(0xD7F9)为最后一字
        private static readonly int[] FIRST_CODES = { 45217, 45253, 45761, 46318, 46826, 47010, 47297, 47614, 48119, 49062, 49324, 49896, 50371, 50614, 50622, 50906, 51387, 51446, 52218, 52698, 52980, 53689, 54481 };
        private const string LETTERS = "abcdefghjklmnopqrstwxyz";
        private const int LAST_CODE = 55289;

        public static string Get(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c < 128)
                {
                    if (char.IsLetterOrDigit(c))
                    {
                        sb.Append(c);
                    }
                    continue;
                }
                byte[] bytes = gb2312.GetBytes(c.ToString());
                if (bytes.Length != 2)
                {
                    continue;
                }
                int code = bytes[0] * 256 + bytes[1];
                if (code < FIRST_CODES[0] || code > LAST_CODE)
                {
                    continue;
                }
                int i = FIRST_CODES.Length - 1;
                while (code < FIRST_CODES[i])
                {
                    i--;
                }
                sb.Append(LETTERS[i]);
            }
            return sb.ToString();
        }
    }
}
