/*
 * Defines two models. One lists bet type panels and lottery info, and the other carries the fields
 * of a bet submission.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Web;
using BraveNo.Entity;
namespace TalviDor.Models.ViewModel
{
    public class VM_betting
    {
        public IList<SSCMobile.Models.BetTypePanel> BetTypePanel { get; set; }
        public IList<SSCMobile.Models.Lottery_Info> Lottery_Info { get; set; }
    }


    public class VM_bettingModel
    {
        /// <summary>
        /// Every field is a string. Lists such as bettingList and traceList, and flags such as
        /// isTraceModel, arrive as text and must be parsed by the receiver.
        /// </summary>
        public string bettingList { get; set; }
        public string curIssueNum { get; set; }
        public string price { get; set; }
        public string isTraceModel { get; set; }
        public string traceList { get; set; }
        public string isProfitSubmit { get; set; }
        public string traceTotalMoney { get; set; }
        public string isCheckStopWhenBonus { get; set; }
        public string traceProfitPercent { get; set; }
    }
}
