/*
 * Bundles three lists, for lottery info, bet type panels and lottery schedules, into one view
 * model.
 */
using System.Collections.Generic;
using BraveNo.Entity;

namespace TalviDor.ViewModels
{
    public class BetModel
    {
        public List<SSCMobile.Models.Lottery_Info> Lottery_list { get; set; }
        public List<SSCMobile.Models.BetTypePanel> BetType_list { get; set; }
        public List<LotterySchedule> LotterySchedule_list { get; set; }
    }
}
