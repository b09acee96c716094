namespace paul.PTApi
{
    /// <summary>
    /// PT 创建玩家的结果：玩家名（PT 返回的大写名）及 PT 生成的密码
    /// </summary>
    public class PTCreatePlayerEntity
    {
        public string playername { get; set; }
        public string password { get; set; }
        public string adminname { get; set; }
    }
}
