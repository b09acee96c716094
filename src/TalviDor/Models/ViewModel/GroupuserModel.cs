/*
 * Describes one row of a group-user listing. Every value is held as a string, including the
 * balances, dates and counts.
 */
using System.Web;
namespace TalviDor.Models.ViewModel
{
    public class GroupuserModel
    {
        public string id
        {
            get;
            set;
        }
        public string userName
        {
            get;
            set;
        }
        public string returnPoint
        {
            get;
            set;
        }
        public string underUser
        {
            get;
            set;
        }
        public string userBalance
        {
            get;
            set;
        }
        public string groupBalance
        {
            get;
            set;
        }
        public string registDate
        {
            get;
            set;
        }
        public string lastLoginDate
        {
            get;
            set;
        }
        public string bet
        {
            get;
            set;
        }
        public string userType
        {
            get;
            set;
        }
        /// <summary>
        /// bet_Group is a second bet figure next to bet. This class gives it no format or check.
        /// </summary>
        public string bet_Group { get; set; }

        /// <summary>
        /// TransactionCount is the only public field here; every other member is a property. This
        /// matters to any tool that reads only properties.
        /// </summary>
        public string TransactionCount;
    }
}
