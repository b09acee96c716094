/*
 * A plain string pair with key and value properties.
 */
namespace SSCMobile.Controllers
{
    public class KeyValue
    {
        public string key { get; set; }

        public string value { get; set; }
    }
}
