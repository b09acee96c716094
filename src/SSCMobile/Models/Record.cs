/*
 * Plain data classes for per-period result rows: Record holds the shared fields, and each subclass
 * adds the extra status fields its lottery kind carries. Every value is a string, a BaseInfo of
 * three strings, or a list of these, so any number or time formatting happens wherever the objects
 * are filled.
 */
namespace SSCMobile.Models
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Base row: period number, open time and total, a BaseInfo for the total, then twenty
    /// per-position number strings from Fst_num to Twenty_num; positions a kind does not use can
    /// stay null.
    /// </summary>
    public class Record
    {
        public string Periods_num { get; set; }

        public string Open_time { get; set; }

        public string Total { get; set; }

        public BaseInfo Total_BSandOE { get; set; }

        public string Fst_num { get; set; }

        public string Sec_num { get; set; }

        public string Thr_num { get; set; }

        public string Four_num { get; set; }

        public string Five_num { get; set; }

        public string Six_num { get; set; }

        public string Seven_num { get; set; }

        public string Eight_num { get; set; }

        public string Nine_num { get; set; }

        public string Ten_num { get; set; }

        public string Eleven_num { get; set; }

        public string Twelve_num { get; set; }

        public string Thirdteen_num { get; set; }

        public string Fourteen_num { get; set; }

        public string Fiveteen_num { get; set; }

        public string Sixteen_num { get; set; }

        public string Seventeen_num { get; set; }

        public string Eighteen_num { get; set; }

        public string Nineteen_num { get; set; }

        public string Twenty_num { get; set; }
    }

    public class BettypeInfo
    {
        public string Type { get; set; }

        public string Index { get; set; } 
    }

    /// <summary>
    /// Bet1_Record keeps lists of BetType and DigitInfo entries, each a small set of strings.
    /// </summary>
    public class BetType
    {
        public string Type { get; set; }

        public string Fst_Num { get; set; }

        public string Sec_Num { get; set; }

        public string Thd_Num { get; set; }
    }

    public class DigitInfo
    {

        public string Digittype { get; set; }

        public string Index { get; set; }

        public string Fst_Num { get; set; }
    }

    /// <summary>
    /// Index, Classname and Text travel together, so one status can sit in a single property or in
    /// lists such as Bet10_Record's per-digit entries.
    /// </summary>
    public class BaseInfo
    {
        public string Index { get; set; }

        public string Classname { get; set; }

        public string Text { get; set; }
    }

    //重庆，天津
    public class Bet1_Record : Record
    {
        //玩法
        public List<BetType> Bettype { get; set; }
        //号码
        public List<DigitInfo> Digit { get; set; }

        public string Baccarat { get; set; }

        public string Excellencies { get; set; }

        public string Bullfight { get; set; }

        public string Texas { get; set; }
    }

    //江西，黑龙江，新疆
    public class Bet2_Record : Record
    {

    }

    /// <summary>
    /// Bet3_Record and PCEGG_Record each add only a GroupStatus, while Bet2_Record and Bet6_Record
    /// add nothing to Record.
    /// </summary>
    public class Bet3_Record : Record
    {
        public BaseInfo GroupStatus { get; set; }
    }

    //幸运农场
    public class Bet4_Record : Record
    {
        /// <summary>
        /// Holds eight separate BaseInfo statuses as named properties rather than in a list.
        /// </summary>
        public BaseInfo Total_OddorEven { get; set; }

        public BaseInfo Total_BigorSmall { get; set; }

        public BaseInfo Spec_OddorEven { get; set; }

        public BaseInfo Spec_BigorSmall { get; set; }

        public BaseInfo SpecTotal_OddorEven { get; set; }

        public BaseInfo SpecTotal_BigorSmall { get; set; }

        public BaseInfo SpecTail_BigorSmall { get; set; }

        public BaseInfo GroupStatus { get; set; }
    }

    //幸运28
    public class Bet5_Record : Record
    {
        public BaseInfo NumberStatus { get; set; }

        public BaseInfo Total_BigorSmall { get; set; }
    }

    //飞艇
    public class Bet6_Record : Record
    {

    }

    //官方PC蛋蛋
    public class PCEGG_Record : Record
    {
        public BaseInfo GroupStatus { get; set; }
    }

    //PK10
    public class Bet10_Record : Record
    {
        /// <summary>
        /// Adds a total BaseInfo and two BaseInfo lists whose lengths are set by whatever code
        /// fills them.
        /// </summary>
        public BaseInfo Total_BigorSmall { get; set; }

        public List<BaseInfo> Digit_BSandOE { get; set; }

        public List<BaseInfo> Digit_DragonorTigar { get; set; }
    }
}
