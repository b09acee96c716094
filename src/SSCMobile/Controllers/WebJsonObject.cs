namespace SSCMobile.Controllers
{
    /// <summary>
    /// Generic code/name/value carrier; LoadLucky28Rates fills only the first three properties and
    /// leaves webValue2 and webValue3 null.
    /// </summary>
    public class WebJsonObject
    {
        public string webCode { get; set; }
        public string webName { get; set; }
        public string webValue { get; set; }
        public string webValue2 { get; set; }
        public string webValue3 { get; set; }
    }
}
