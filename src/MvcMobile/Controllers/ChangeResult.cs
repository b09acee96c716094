/*
 * Holds a result as five strings, money amounts included. Anything that needs a number must parse
 * these fields, and a field that is never set stays null.
 */
namespace MvcMobile.Controllers
{
    using System.Web.Mvc;
    using log4net;
    using PagedList;
    using ssc.system;
    using System.Web;
    using TalviDor;
    using TalviDor.ViewModels;
    using System.Data.SqlClient;
    using System.Data.Common;
    using System.Xml.Schema;


    public class ChangeResult
    {
        public string status { get; set; }
        public string userMoney { get; set; }
        public string money { get; set; }
        public string code { get; set; }
        public string msg { get; set; }

    }
}
