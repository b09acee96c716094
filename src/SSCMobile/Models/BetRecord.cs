/*
 * View model for bet-record pages. It holds select-list options for lottery, money and open-time
 * filters, bet-type and digit-type arrays, and one record list per bet category.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
namespace SSCMobile.Models
{
    public class BetRecord
    {
        public IEnumerable<SelectListItem> lotteryInfo { get; set; }
        public IEnumerable<SelectListItem> moneyInfo { get; set; }
        public IEnumerable<SelectListItem> lottery_opentime { get; set; }
        public string[] Arr_BetType { get; set; }
        /// <summary>
        /// Column headings per bet type. Each BetTitle pairs a Type key with up to three title
        /// strings.
        /// </summary>
        public List<BetTitle> Arr_BetType_Title { get; set; }
        public string[] Arr_DigitType { get; set; }
        public List<Bet1_Record> List_Bet1_Record { get; set; }
        public List<Bet2_Record> List_Bet2_Record { get; set; }
        public List<Bet3_Record> List_Bet3_Record { get; set; }
        public List<Bet4_Record> List_Bet4_Record { get; set; }
        public List<Bet5_Record> List_Bet5_Record { get; set; }
        public List<Bet6_Record> List_Bet6_Record { get; set; }
        public List<PCEGG_Record> List_PCEGG_Record { get; set; }
        public List<Bet10_Record> List_Bet10_Record { get; set; }
    }
    /// <summary>
    /// One Type key with first, second and third heading strings.
    /// </summary>
    public class BetTitle
    {
        public string Type { get; set; }
        public string Fst_Title { get; set; }
        public string Sec_Title { get; set; }
        public string Trd_Title { get; set; }
    }
}
