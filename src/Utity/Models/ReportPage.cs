using System.Collections.Generic;

namespace Utity.Models
{
    /// <summary>
    /// 报表分页：本页各行、合计行与总行数
    /// </summary>
    public class ReportPage
    {
        public List<ReportView> rows { get; set; }

        public List<ReportView> footer { get; set; }

        public int total { get; set; }

        /// <summary>
        /// 从登录代理到当前查看用户的上级路径
        /// </summary>
        public List<string> upUser_Path { get; set; }
    }
}
