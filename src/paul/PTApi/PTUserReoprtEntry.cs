/*
 * One page of report rows, paired with paging data for the whole report.
 */
using System.Collections.Generic;

namespace paul.PTApi
{
    /// <summary>
    /// PT 报表一页
    /// </summary>
    public class PTUserReoprtEntry
    {
        public List<PTUserReportData> result { get; set; }
        public Pagination pagination { get; set; }
    }
}
