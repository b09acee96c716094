/*
 * Holds one setting as a type string and a value string.
 */
using System.Web;
using System.Web.Mvc;

namespace SSCMobile.Models
{
    public class Setting_detail
    {
        public string Setting_type { get; set; }
        public string Setting_value { get; set; }
    }
}
