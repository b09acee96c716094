namespace paul.BBINAPI
{
    /// <summary>
    /// BBIN 应答的 data：Code/Message 结果代码及信息；查询转账时 TransID、TransType（IN/OUT）、Status（1 成功）
    /// </summary>
    public class BBINData
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public string TransID { get; set; }
        public string TransType { get; set; }
        public string Status { get; set; }
    }
}
