/*
 * Pairs one ReportData_Json row, held in UserInfo, with a paged list of further ReportData_Json
 * rows for a report view.
 */
using System.Web;
using PagedList;
using SSCMobile.Controllers;
namespace TalviDor.Models.ViewModel
{
    public class GroupReport
    {
        public ReportData_Json UserInfo
        {
            get;
            set;
        }
        public IPagedList<ReportData_Json> List_UserInfo
        {
            get;
            set;
        } 
    }
}
