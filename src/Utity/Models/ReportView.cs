namespace Utity.Models
{
    /// <summary>
    /// 报表的一行
    /// </summary>
    public class ReportView
    {
    }
}
