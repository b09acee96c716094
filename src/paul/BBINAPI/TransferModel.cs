namespace paul.BBINAPI
{
    /// <summary>
    /// BBIN 额度转换结果：result 是否成功，data 结果代码及信息
    /// </summary>
    public class TransferModel
    {
        public bool result { get; set; }
        public BBINData data { get; set; }
    }
}
