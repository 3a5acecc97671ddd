namespace BelteLin.RPC.Abstractions
{
    /// <summary>
    /// What every service call answers: its error code and its data. A new bag, which the clients
    /// return when a call fails, has an error code whose Code is not "0".
    /// </summary>
    public class ResponseBag<T>
    {
        /// <summary>
        /// 错误码，"0" 表示成功
        /// </summary>
        public ErrorCode ErrorCode { get; set; } = new ErrorCode();

        /// <summary>
        /// 返回数据
        /// </summary>
        public T DataContext { get; set; }
    }

    /// <summary>
    /// 错误码
    /// </summary>
    public class ErrorCode
    {
        /// <summary>
        /// "0" on success; null until a service sets it.
        /// </summary>
        public string Code { get; set; }
    }
}
