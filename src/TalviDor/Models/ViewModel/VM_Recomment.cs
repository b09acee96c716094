/*
 * Nests two shapes: a page that holds a total and its rows, and a report row with one entry per
 * user.
 */
using ClsDatabase;
using System.Collections.Generic;

namespace TalviDor.Models.ViewModel
{
    public class VM_Recomment
    {
        public class RecommendUserReportPage
        {
            /// <summary>
            /// total is set on its own and is not derived from rows.Count.
            /// </summary>
            public int total { get; set; }
            public List<RecommendUserReport> rows { get; set; }
        }

        public class RecommendUserReport
        {
            /// <summary>
            /// Every report value is a string, including the amounts and the times counts.
            /// </summary>
            public string Uid { get; set; }
            public string user_id { get; set; }

            public string date_time { get; set; }

            public string chongzhi_times { get; set; }

            public string chongzhi { get; set; }


            public string acount { get; set; }


            public string bet { get; set; }
        }
    }
}
