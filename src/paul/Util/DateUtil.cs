/*
 * Date helpers: a readable span between two times, and a time-based id with a process-wide
 * counter.
 */
using System;
using System.Threading;

namespace paul.Util
{
    public static class DateUtil
    {
        private static int sequence = 0;

        /// <summary>
        /// 两个时间的间隔，如 "1天2小时3分钟4秒"
        /// </summary>
        public static string DateDiff(DateTime DateTime1, DateTime DateTime2)
        {
            // Duration makes argument order irrelevant and milliseconds are dropped, e.g. 26 hours
            // gives "1天2小时0分钟0秒".
            TimeSpan ts = (DateTime1 - DateTime2).Duration();
            return ts.Days + "天" + ts.Hours + "小时" + ts.Minutes + "分钟" + ts.Seconds + "秒";
        }

        /// <summary>
        /// 以时间构成的唯一编号：yyyyMMddHHmmssfff 加4位序号（同一进程内不重复）
        /// </summary>
        public static string getDateTimeUUID()
        {
            // Once the counter wraps past int.MaxValue the remainder turns negative, e.g. -3648,
            // and adding 10000 maps it to 6352.
            int n = Interlocked.Increment(ref sequence) % 10000;
            if (n < 0)
            {
                n += 10000;
            }
            return DateTime.Now.ToString("yyyyMMddHHmmssfff") + n.ToString("0000");
        }
    }
}
