namespace SSCMobile.Controllers
{
    /// <summary>
    /// 公告（help/AjaxNotice 的 JSON 元素）
    /// </summary>
    public class NoticeEntity
    {
        public string title { get; set; }
        public string content { get; set; }
        public string date { get; set; }
    }
}
