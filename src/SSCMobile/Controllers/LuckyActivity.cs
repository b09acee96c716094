namespace SSCMobile.Controllers
{
    /// <summary>
    /// Plain data holder; all three members hold URL strings.
    /// </summary>
    public class LuckyActivity
    {
        public string titleImageUrl { get; set; }
        public string contentImageUrl { get; set; }
        public string forwardUrl { get; set; }
    }
}
