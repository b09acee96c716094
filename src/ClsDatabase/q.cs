namespace ClsDatabase
{
    /// <summary>
    /// JSON结果：success 结果码（1 成功，0 失败，-1 参数或登录错误），message 提示
    /// </summary>
    public class q<T0, T1>
    {
        public q(T0 success, T1 message)
        {
            this.success = success;
            this.message = message;
        }

        public T0 success { get; private set; }
        public T1 message { get; private set; }
    }
}
