/*
 * Wraps paged results in Rows, which is how GetDictionary answers its tenants.
 */
using System.Collections.Generic;

namespace BelteLin.RPC.Model
{
    /// <summary>
    /// 分页数据
    /// </summary>
    public class PageModel<T>
    {
        public List<T> Rows { get; set; }
    }
}
