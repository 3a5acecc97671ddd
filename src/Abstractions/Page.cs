using System.Collections.Generic;

namespace BelteLin.RPC.Abstractions
{
    /// <summary>
    /// 分页数据
    /// </summary>
    public class Page<T>
    {
        /// <summary>
        /// 当前页的数据
        /// </summary>
        public List<T> Rows { get; set; }
    }
}
