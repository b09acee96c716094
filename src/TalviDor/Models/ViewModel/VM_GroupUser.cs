/*
 * Gathers the data for a group-user page: the current user's id and upper user id, the login
 * user's id, the list of upper users, and the rows.
 */
using Newtonsoft.Json;
using PagedList;
using BraveNo.Entity;
using System.Collections.Generic;
using System.Web;
namespace TalviDor.Models.ViewModel
{
   public class VM_GroupUser
    {
        public string Current_UserID { get; set; }
        public string Current_UpUserID { get; set; }
        public string LoginUserID { get; set; }
        public List<string> List_Up_User { get; set; }
        /// <summary>
        /// The rows come in two forms, a paged list and a RecordPager, alongside pageInfo. Which of
        /// them a view reads is up to the caller.
        /// </summary>
        public IPagedList<GroupuserModel> Groupuser { get; set; }
        public RecordPager _Groupuser { get; set; }
        public PageInfo pageInfo { get; set; }
    }
}
