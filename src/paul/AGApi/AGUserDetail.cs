namespace paul.AGApi
{
    /// <summary>
    /// AG 账号：登录名、密码、账号类型（1 真钱，0 试玩）、币种
    /// </summary>
    public class AGUserDetail
    {
        public string agUserId { get; set; }
        public string agUserPassword { get; set; }
        public string acType { get; set; }
        public string cur { get; set; }
    }
}
