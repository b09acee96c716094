/*
 * String-only record of one user message with type, title, content and time.
 */
using System.Web;
using System.Web.Mvc;

namespace SSCMobile.Models
{
    public class Message_Model
    {
        public string id { get; set; }
        public string user_id { get; set; }
        public string message_type { get; set; }
        public string message_title { get; set; }
        public string message_content { get; set; }
        public string date_time { get; set; }
    }
}
