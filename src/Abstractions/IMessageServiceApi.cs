using System.Collections.Generic;
using System.Threading.Tasks;
using BelteLin.RPC.Model.Message;

namespace BelteLin.RPC.Abstractions
{
    /// <summary>
    /// Calls of MessageServiceApi, the client that the application resolves from DI.
    /// </summary>
    public interface IMessageServiceApi
    {
        /// <summary>
        /// 添加消息
        /// </summary>
        Task<ResponseBag<string>> add_message(MessageDto message, string authorization);

        /// <summary>
        /// 改变消息状态
        /// </summary>
        Task<ResponseBag<string>> ChangeMessageStatusAsync(MessageChangeStatusDto input, string authorization);

        /// <summary>
        /// 查询第三方推送账号
        /// </summary>
        Task<ResponseBag<List<UserRelationDto>>> GetUserAccIdsById(List<string> userIds, string authorization);

        /// <summary>
        /// 创建群组
        /// </summary>
        Task<ResponseBag<string>> CreateGroup(CreateGroupDto group, string authorization);
    }
}
