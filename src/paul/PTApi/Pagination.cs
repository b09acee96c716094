/*
 * Paging counters for a report page: which page this is, how many pages and items exist, and the
 * page size.
 */
namespace paul.PTApi
{
    /// <summary>
    /// PT 报表分页信息
    /// </summary>
    public class Pagination
    {
        public int currentPage { get; set; }
        public int totalPages { get; set; }
        public int itemsPerPage { get; set; }
        public int totalCount { get; set; }
    }
}
