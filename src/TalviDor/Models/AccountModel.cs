/*
 * Holds the username, password and validcode from a login, as strings.
 */
using System.Web;

namespace TalviDor.Models
{
    public class AccountModel
    {
        public string username { get; set; }
        public string password { get; set; }
        public string validcode { get; set; }
    }
}
