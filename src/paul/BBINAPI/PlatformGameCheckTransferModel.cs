namespace paul.BBINAPI
{
    /// <summary>
    /// BBIN 查询转账状态结果：result 是否成功，data 结果代码及信息
    /// </summary>
    public class PlatformGameCheckTransferModel
    {
        public bool result { get; set; }
        public BBINData data { get; set; }
    }
}
