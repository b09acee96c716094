/*
 * Carries ten summary figures for a group as strings. Any calculation happens before the values
 * are set, and they reach the view as text.
 */
using System.Web;

namespace TalviDor.Models.ViewModel
{
    public class GroupAnaysis
    {
        public string TopUp
        {
            get;
            set;
        }

        public string Withdraw
        {
            get;
            set;
        }

        public string ServiceFee
        {
            get;
            set;
        }

        public string Bet
        {
            get;
            set;
        }

        public string ReturnPoint
        {
            get;
            set;
        }

        public string ReturnPointOther
        {
            get;
            set;
        }

        public string Win
        {
            get;
            set;
        }

        /// <summary>
        /// ProfitLoss is stored separately from Win, Bet and the return-point fields, and nothing
        /// in this class derives it from them.
        /// </summary>
        public string ProfitLoss
        {
            get;
            set;
        }

        /// <summary>
        /// Before_15_Days is the only member named for a time window. Like the others, it is a
        /// plain string with no rule on its content.
        /// </summary>
        public string Before_15_Days
        {
            get;
            set;
        }

        public string Fenhong
        {
            get;
            set;
        }
    }
}
