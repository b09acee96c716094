namespace paul.PTApi
{
    /// <summary>
    /// 本地生成的 PT 账号（管理员）及密码
    /// </summary>
    public class PTAccount
    {
        public string ptName { get; set; }
        public string ptPwd { get; set; }
    }
}
