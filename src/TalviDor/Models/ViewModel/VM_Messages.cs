/*
 * Adds a list of messages to the paging members inherited from PageInfo.
 */
using System.Collections.Generic;
using System.Web;
namespace TalviDor.Models.ViewModel
{
    public class VM_Messages : PageInfo
    {
        public List<SSCMobile.Models.Message_Model> Messages { get; set; }
    }
}
