/*
 * Reports the check of one lottery id as a boolean result plus a message.
 */
namespace TalviDor.Models.ViewModel
{
    public class VM_lotteryChk
    {
        public string lottery_id { get; set; }
        public bool result { get; set; }
        public string msg { get; set; }
    }
}
