/*
 * Pairs a lottery id and class id with its display name.
 */
namespace SSCMobile.Models
{
    public class MLotteryName
    {
        public int Lottery_id;
        public int Lottery_class_id;
        public string Lottery_name;
    }
}
