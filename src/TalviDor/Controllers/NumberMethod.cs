/*
 * Classifies drawn lottery numbers into display labels. It computes sums over all, leading,
 * trailing or middle positions; big or small and odd or even; repeat patterns; and dragon or tiger
 * pairs. The classifiers return a BaseInfo whose Text holds the label and whose Classname is c1,
 * c2 or c3 for styling. The sum methods keep their running total in the instance field result,
 * while the classifiers declare a local BaseInfo with the same name. numLength, set by the
 * constructor, is read only by GetNumBigorSmall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ssc.system;
using System.Web;
using System.Web.Security;
using System.Security.Principal;
using ClsDatabase;
using Newtonsoft.Json;
using log4net;
using System.Web.Mvc;
using System.Timers;
using System.Web.Caching;


using Utity.Common;
using System.Reflection.Emit;
using System.Linq.Expressions;
using SSCMobile.Models;
namespace TalviDor.Controllers
{
    public class NumberMethod
    {
        /// <summary>
        /// Accumulator shared by GetTotal, GetBack_plus, GetNum_plus and GetMid_plus; each resets
        /// it to 0 before adding.
        /// </summary>
        int result;
        /// <summary>
        /// Count of drawn positions; it starts at 5 and is always replaced by the constructor
        /// argument.
        /// </summary>
        private int numLength = 5;
        string strResult = string.Empty;
        

        public NumberMethod(int length)
        {
            numLength = length;
        }
        /// <summary>
        ///求各数之和
        /// </summary>
        /// <param name="arr_num">数组</param>
        public int GetTotal(string[] arr_num)
        {
            result = 0;
            for (int i = 0; i < arr_num.Length; i++)
            {
                // Convert.ToInt32 throws on non-numeric text and turns a null element into 0.
                result += Convert.ToInt32(arr_num[i]);
            }
            return result;
        }
        /// <summary>
        /// 获取大小 单双属性
        /// </summary>
        /// <param name="num">数值</param>
        ///  <param name="TotalNum">基数  奇数的最大数比如分分彩是4  偶数的最大数是比如3</param>
        ///  <param name="Index">索引</param>
        public BaseInfo GetNumstatus(int num, int TotalNum,string Index = null)
        {
            BaseInfo result = new BaseInfo();
            #region 大小属性
            // Because integer division rounds down, both branches give the same boundary for
            // non-negative TotalNum: 10 gives 5 and 9 gives 4. A num above the boundary is 大; for
            // example, with 10, the values 6 to 9 are 大 and 0 to 5 are 小.
            if (TotalNum % 2 == 0)
            {
                //假如是偶数 那么TotalNum属于偶数 比如3
                //实际5位  数据为 0  1  2  3  4  最大值4分界线为 2
                //实际4位  数据为 0  1  2  3       最大值3分界线为1
                int boundary = TotalNum / 2;
                if (num > boundary)
                {
                    result.Text = "大";
                }
                else
                {
                    result.Text = "小";
                }
            }
            else
            {
                //假如是奇数 那么TotalNum属于奇数 比如4
                //实际5位  数据为 0  1  2  3  4 5 6 7 8 9  最大值9分界线为 (TatolNum-1)/2
                int boundary = (TotalNum - 1) / 2;
                if (num > boundary)
                {
                    result.Text = "大";
                }
                else
                {
                    result.Text = "小";
                }
            }
            #endregion

            #region 单双属性
            // Parity is appended to the size label, so Text becomes a two-character label, and
            // Classname follows parity only: c1 for even, c2 for odd.
            if (num % 2 == 0)
            {
                result.Text += "双";
                result.Classname = "c1";
            }
            else
            {
                result.Text += "单";
                result.Classname = "c2";
            }
            #endregion
            // Index is set only for a non-blank value; otherwise BaseInfo keeps its default.
            if (!string.IsNullOrWhiteSpace(Index))
            {
                result.Index = Index;
            }
            return result;
        }
        /// <summary>
        ///求单双 只求一个数值
        /// </summary>
        public BaseInfo GetOddorEven(int num)
        {
            BaseInfo result = new BaseInfo();

            if (num % 2 == 0)
            {
                result.Classname = "c1";
                result.Text = "双";
            }
            else
            {
                result.Classname = "c2";
                result.Text = "单";
            }
            return result;
        }
        
        /// <summary>
        /// 快乐8大小单双
        /// </summary>
        public BaseInfo GetHappy8Status(int num)
        {
            BaseInfo result = new BaseInfo();
            // Values above 810 are 大 and 810 or below are 小; parity is then appended as in
            // GetNumstatus.
            if (num > 810)
                result.Text = "大";
            else
                result.Text = "小";

            if (num % 2 == 0)
            {
                result.Classname = "c1";
                result.Text += "双";
            }
            else
            {
                result.Classname = "c2";
                result.Text += "单";
            }
            return result;
        }
        /// <summary>
        /// 判断组三  组六
        /// </summary>
        /// <param name="arr_num">五个数值</param>
        public BaseInfo GetGroupStatus(string[] arr_num)
        {
            BaseInfo result = new BaseInfo();
            // Any repeated entry gives 组三, otherwise 组六; for example, 1,1,2 repeats and 1,2,3 does
            // not. Comparison is on the raw strings, so "1" and "01" count as different.
            string[] arrDis = arr_num.Distinct().ToArray();
            if (arr_num.Length != arrDis.Length)
            {
                result.Classname = "c1";
                result.Text = "组三";
            }
            else
            {
                result.Classname = "c2";
                result.Text = "组六";
            }
            return result;
        }
        /// <summary>
        /// 求后多位之和
        /// </summary>
        public int GetBack_plus(string[] arr_num, int digit)
        {
            result = 0;
            int fullLength = arr_num.Length;
            // Walks backwards over the last digit entries; for example, five entries with digit 3
            // add indexes 4, 3 and 2. A digit larger than the array length reaches a negative
            // index and throws.
            for (int i = fullLength - 1; i >= fullLength - digit; i--)
            {
                result += Convert.ToInt32(arr_num[i]);
            }
            return result;
        }
        /// <summary>
        /// 求前多位之和
        /// </summary>
        public int GetNum_plus(string[] arr_num, int digit)
        {
             result = 0;
             
            // Adds indexes 0 through digit-1, so digit must not exceed the array length.
            for (int i = 0; i < digit; i++)
            {
                result += Convert.ToInt32(arr_num[i]);
            }
            return result;
        }
        /// <summary>
        /// 求中三位之和
        /// </summary>
        public int GetMid_plus(string[] arr_num)
        {
            result = 0;
            // Uses the fixed indexes 1 to 3, so the array needs at least four entries.
            result = Convert.ToInt32(arr_num[1]) + Convert.ToInt32(arr_num[2]) + Convert.ToInt32(arr_num[3]);
            return result;
        }
        /// <summary>
        /// 总和单双判断
        /// </summary>
        public BaseInfo GetTotal_OddorEven(string[] arr_num)
        {
            BaseInfo result = new BaseInfo();

            if (GetTotal(arr_num) % 2 == 0)
            {
                result.Classname = "c1";
                result.Text = "总和双";
            }
            else
            {
                result.Classname = "c2";
                result.Text = "总和单";
            }
            return result;
        }
        /// <summary>
        /// 大小和值
        /// </summary>
        public BaseInfo GetBigorSmall(int num, int Total)
        {
            BaseInfo result = new BaseInfo();
            // For even Total, num up to Total/2 is 小 and anything above is 大. For odd Total, num
            // up to (Total-1)/2 is 小, exactly one more is 和值 (c3), and higher is 大; for example,
            // Total 27 gives 0 to 13 小, 14 和值 and 15 upward 大.
            if (Total % 2 == 0)
            {
                int boundary = Total / 2;
                if (num <= boundary) { result.Classname = "c2"; result.Text = "小"; } else { result.Classname = "c1"; result.Text = "大"; }
            }
            else
            {
                int boundary = (Total - 1) / 2;
                if (num <= boundary) { result.Classname = "c2"; result.Text = "小"; } else if (num == boundary + 1) { result.Classname = "c3"; result.Text = "和值"; } else { result.Classname = "c1"; result.Text = "大"; }
            }
            return result;
        }

        public BaseInfo GetNumBigorSmall(int num, int Total)
        {
            // Total is scaled by numLength first. For example, numLength 5 and Total 9 give 45, an
            // odd value with boundary 22, so 0 to 22 is 小, 23 is 和值 and 24 upward is 大.
            Total = numLength * Total;
            BaseInfo result = new BaseInfo();
            if (Total % 2 == 0)
            {
                int boundary = Total / 2;
                if (num <= boundary) { result.Classname = "c2"; result.Text = "小"; } else { result.Classname = "c1"; result.Text = "大"; }
            }
            else
            {
                int boundary = (Total - 1) / 2;
                if (num <= boundary) { result.Classname = "c2"; result.Text = "小"; } else if (num == boundary + 1) { result.Classname = "c3"; result.Text = "和值"; } else { result.Classname = "c1"; result.Text = "大"; }
            }
            return result;
        }
        /// <summary>
        ///判断三同号 二同号 三不同号
        /// </summary>
        /// <param name="arr_num"></param>
        public BaseInfo GetNumberStatus(string[] arr_num)
        {
            BaseInfo result = new BaseInfo();
            string first = arr_num[0];
            string second = arr_num[1];
            string third = arr_num[2];
            // Only the first three entries are compared, as strings: all equal gives 三同号 (c3), any
            // one equal pair gives 二同号 (c1), and otherwise 三不同号 (c2).
            if (first == second && first == third)
            {
                result.Text = "三同号";
                result.Classname = "c3";

            }
            else if (first == second || second == third || first == third)
            {
                result.Text = "二同号";
                result.Classname = "c1";

            }
            else
            {
                result.Text = "三不同号";
                result.Classname = "c2";

            }
            return result;
        }

        public BaseInfo GetDragonorTigar(int Comp_num, int Base_num, string Index)
        {
            BaseInfo result = new BaseInfo();
            // Equal numbers return a BaseInfo with no Text, Classname or Index. Otherwise a larger
            // Comp_num gives 龙 (c1) and a smaller one gives 虎 (c2).
            if (Comp_num == Base_num)
                return result;
            else
                if (Comp_num > Base_num)
                {
                    result.Classname = "c1";
                    result.Text = "龙";
                }
                else
                {
                    result.Classname = "c2";
                    result.Text = "虎";
                }
            if (!string.IsNullOrWhiteSpace(Index)) result.Index = Index;
            return result;
        }
        public List<BaseInfo> GetDigit_DragonorTigar(ref string[] Period_num, out List<BaseInfo> Digit_DragonorTigar)
        {
            // Pairs position i with position 9-i for i from 0 to 4, so Period_num needs ten
            // entries. The list is both assigned to the out parameter and returned, and Period_num
            // is only read.
            Digit_DragonorTigar = new List<BaseInfo>();
            Digit_DragonorTigar.Add(GetDragonorTigar(Convert.ToInt32(Period_num[0]), Convert.ToInt32(Period_num[9]), "0"));
            Digit_DragonorTigar.Add(GetDragonorTigar(Convert.ToInt32(Period_num[1]), Convert.ToInt32(Period_num[8]), "1"));
            Digit_DragonorTigar.Add(GetDragonorTigar(Convert.ToInt32(Period_num[2]), Convert.ToInt32(Period_num[7]), "2"));
            Digit_DragonorTigar.Add(GetDragonorTigar(Convert.ToInt32(Period_num[3]), Convert.ToInt32(Period_num[6]), "3"));
            Digit_DragonorTigar.Add(GetDragonorTigar(Convert.ToInt32(Period_num[4]), Convert.ToInt32(Period_num[5]), "4"));
            return Digit_DragonorTigar;

        }
        public List<BaseInfo> GetDigit_BSandOE(ref string[] Period_num, out  List<BaseInfo> Digit_BSandOE)
        {
            Digit_BSandOE = new List<BaseInfo>();
            // Each of the first five positions is classed with TotalNum 10, whose boundary of 5
            // makes 6 to 9 大 and 0 to 5 小. The index string records the position.
            Digit_BSandOE.Add(GetNumstatus(Convert.ToInt32(Period_num[0]), 10, "0"));
            Digit_BSandOE.Add(GetNumstatus(Convert.ToInt32(Period_num[1]), 10, "1"));
            Digit_BSandOE.Add(GetNumstatus(Convert.ToInt32(Period_num[2]), 10, "2"));
            Digit_BSandOE.Add(GetNumstatus(Convert.ToInt32(Period_num[3]), 10, "3"));
            Digit_BSandOE.Add(GetNumstatus(Convert.ToInt32(Period_num[4]), 10, "4"));
            return Digit_BSandOE;
        }
        
    }
}
