/*
 * BankInfo holds bank account fields with a holder, bank name and pay URL. Bank keeps only
 * bank_no, bank_name and pay_url.
 */
using System.Web;
using System.Web.Mvc;

namespace SSCMobile.Models
{
    public class BankInfo
    {
        public string bank_no { get; set; }
        public string bank_number { get; set; }

        public string bank_user { get; set; }
        public string bank_name { get; set; }

        public string pay_url { get; set; }        
    }

    public class Bank {
        public string bank_no { get; set; }
        public string bank_name { get; set; }

        public string pay_url { get; set; }        
    }
}
