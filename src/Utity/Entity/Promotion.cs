namespace Utity.Entity
{
    /// <summary>
    /// 优惠活动（promotion 表的一行）
    /// </summary>
    public class Promotion
    {
        public int id { get; set; }
        public string title { get; set; }
        public string small_pic_url { get; set; }
        public string big_pic_url { get; set; }
        public string active_time { get; set; }
        public string active_object { get; set; }
        public string profile { get; set; }
        public string detail { get; set; }
        public string jump_url { get; set; }
    }
}
