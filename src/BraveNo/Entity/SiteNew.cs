/*
 * Display form of one announcement on the notice pages. It holds data only and applies none of
 * Priority, SortOrder or Enabled itself.
 */
using System;

namespace BraveNo.Entity
{
    /// <summary>
    /// 公告页面上的一条公告（由 news 表的一行填充）
    /// </summary>
    public class SiteNew
    {
        public int id { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public int Priority { get; set; }
        public int SortOrder { get; set; }
        public int LastModifiedID { get; set; }
        public DateTime DateInserted { get; set; }
        public DateTime DateModified { get; set; }
        public bool Enabled { get; set; }
    }
}
