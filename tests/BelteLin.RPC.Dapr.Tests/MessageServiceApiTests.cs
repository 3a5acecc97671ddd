/*
 * Covers the IMessageServiceApi calls on the message app id, each made with the test Token. Adding
 * a message and changing its status go under MessageInfo. Looking up accounts and creating a group
 * go under MessageNetease.
 */
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Model.Message;
using Xunit;

namespace BelteLin.RPC.Dapr.Tests
{
    public class MessageServiceApiTests : SidecarTestBase
    {
        private const string App = "message";

        public MessageServiceApiTests(SidecarFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public async Task Messages()
        {
            var api = Resolve<IMessageServiceApi>();
            var userIds = new List<string> { "u1", "u2" };
            await Expect($"POST {App}/MessageInfo/add_message", "m1", () => api.add_message(new MessageDto(), Token), new MessageDto());
            await Expect($"PUT {App}/MessageInfo/change_status", "ok", () => api.ChangeMessageStatusAsync(new MessageChangeStatusDto(), Token), new MessageChangeStatusDto());
            // The two user ids are posted as the body itself, not as query values.
            await Expect($"POST {App}/MessageNetease/get_accids_by_id", new List<UserRelationDto> { new UserRelationDto() }, () => api.GetUserAccIdsById(userIds, Token), userIds);
            await Expect($"POST {App}/MessageNetease/create_group", "g1", () => api.CreateGroup(new CreateGroupDto(), Token), new CreateGroupDto());
        }
    }
}
