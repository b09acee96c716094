/*
 * One page of bet rounds, paired with the paging data that places it within the full result.
 */
using System.Collections.Generic;

namespace paul.PTApi
{
    /// <summary>
    /// PT 玩家投注记录一页
    /// </summary>
    public class PTUserBetRecords
    {
        public List<PTUserBetData> result { get; set; }
        public Pagination pagination { get; set; }
    }
}
