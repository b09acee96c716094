using System.Collections.Generic;
using System.Web;
using Utity.Helper;
namespace TalviDor.Models.ViewModel
{
    /// <summary>
    /// A paged message list; paging fields come from PageInfo.
    /// </summary>
    public class VM_Messages : PageInfo
    {
        public List<SSCMobile.Models.Message_Model> Messages { get; set; }
    }
}
