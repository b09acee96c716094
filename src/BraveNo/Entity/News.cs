/*
 * Plain row of the news table, with property names matching its columns; SiteNew carries the same
 * content for display.
 */
using System;

namespace BraveNo.Entity
{
    /// <summary>
    /// 公告（news 表的一行）
    /// </summary>
    public class News
    {
        public int id { get; set; }
        public int news_type { get; set; }
        public string news_title { get; set; }
        public string news_content { get; set; }
        public DateTime date_time { get; set; }
    }
}
