/*
 * Form model carrying a user name, the old password fields, a new password with its confirmation,
 * and changepwd, changetype and flag strings.
 */
using System.Web;
using System.Web.Mvc;

namespace SSCMobile.Models
{
    public class Account_detail
    {
        public string user_name { get; set; }
        public string oldpwd { get; set; }
        public string oldsecpwd { get; set; }
        public string newpwd { get; set; }
        public string confirm_newpwd { get; set; }
        public string changepwd { get; set; }
        public string changetype { get; set; }
        public string flag { get; set; }
    }
}
