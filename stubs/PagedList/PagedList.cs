// Stand-in for the PagedList NuGet package (not served here): one page of a list and its position.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PagedList
{
    /// <summary>
    /// This stub declares only these four counts; the package's IPagedList also has
    /// HasPreviousPage, HasNextPage, IsFirstPage, IsLastPage, FirstItemOnPage and LastItemOnPage.
    /// </summary>
    public interface IPagedList<T> : IEnumerable<T>
    {
        int PageNumber { get; }
        int PageSize { get; }
        int TotalItemCount { get; }
        int PageCount { get; }
    }

    public class PagedList<T> : List<T>, IPagedList<T>
    {
        public int PageNumber { get; private set; }
        public int PageSize { get; private set; }
        public int TotalItemCount { get; private set; }
        public int PageCount { get; private set; }

        public PagedList(IEnumerable<T> source, int pageNumber, int pageSize)
        {
            if (pageNumber < 1) throw new ArgumentOutOfRangeException("pageNumber");
            if (pageSize < 1) throw new ArgumentOutOfRangeException("pageSize");
            List<T> all = source == null ? new List<T>() : source.ToList();
            PageNumber = pageNumber;
            PageSize = pageSize;
            TotalItemCount = all.Count;
            PageCount = (all.Count + pageSize - 1) / pageSize;
            AddRange(all.Skip((pageNumber - 1) * pageSize).Take(pageSize));
        }
    }

    public static class PagedListExtensions
    {
        public static IPagedList<T> ToPagedList<T>(this IEnumerable<T> source, int pageNumber, int pageSize)
        {
            return new PagedList<T>(source, pageNumber, pageSize);
        }
    }
}
