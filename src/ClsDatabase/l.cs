/*
 * A generic result-and-message pair, set once in the constructor and read-only after that because
 * the setters are private.
 */
namespace ClsDatabase
{
    /// <summary>
    /// JSON结果：result 结果码（1 成功），msg 提示
    /// </summary>
    public class l<T0, T1>
    {
        public l(T0 result, T1 msg)
        {
            this.result = result;
            this.msg = msg;
        }

        public T0 result { get; private set; }
        public T1 msg { get; private set; }
    }
}
