/*
 * Describes one bet game: its own id, the id of its lottery, and its name, model, bonus, odds and
 * description.
 */
using System.Web;

namespace TalviDor.Models
{
    public class BetGame
    {
        public int Id
        {
            get;
            set;
        }

        public int LotteryId
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Model
        {
            get;
            set;
        }

        /// <summary>
        /// Bonus is a double, but Odds is kept as a string, so the two are read differently.
        /// </summary>
        public double Bonus
        {
            get;
            set;
        }

        public string Odds
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }
    }
}
