namespace SSCMobile.Controllers
{
    /// <summary>
    /// Plain data holder; member names serialize exactly as written.
    /// </summary>
    public class SystemAbout
    {
        public string id { get; set; }
        public string code { get; set; }
        public string title { get; set; }
        public string content { get; set; }
    }
}
