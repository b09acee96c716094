namespace paul.BBINAPI
{
    /// <summary>
    /// BBIN 登入结果：result 是否成功，data 结果代码及信息
    /// </summary>
    public class LoginModel
    {
        public bool result { get; set; }
        public BBINData data { get; set; }
    }
}
