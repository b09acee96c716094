namespace paul.PTApi
{
    /// <summary>
    /// 接口结果：error 提示，errorCode 结果代码
    /// </summary>
    public class ErrorEntry
    {
        public string error { get; set; }
        public string errorCode { get; set; }
    }
}
