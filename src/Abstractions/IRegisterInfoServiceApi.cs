using System.Threading.Tasks;
using BelteLin.RPC.Model.RegisterInfo;

namespace BelteLin.RPC.Abstractions
{
    /// <summary>
    /// Calls of RegisterInfoServiceApi, the client that the application resolves from DI.
    /// </summary>
    public interface IRegisterInfoServiceApi
    {
        /// <summary>
        /// 保存客户端注册信息
        /// </summary>
        Task<ResponseBag<bool>> SaveAsync(RegisterInfoInput input);

        /// <summary>
        /// 删除客户端注册信息
        /// </summary>
        Task<ResponseBag<bool>> DeleteAsync(string extra_id);

        /// <summary>
        /// 设置客户端注册信息状态
        /// </summary>
        Task<ResponseBag<bool>> SetStateAsync(string extra_id, bool state);
    }
}
