/*
 * Links a user id to a SignalR connection id; Broadcaster sends per-user messages to ConnectionId.
 */
namespace SSCMobile.Models
{
    public class SignalRUser
    {
        public string AppId { get; set; }
        public string UserId { get; set; }
        public string ConnectionId { get; set; }
        public string BrowserType { get; set; }
    }
}
