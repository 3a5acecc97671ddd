/*
 * Checks rules shared by the Dapr clients rather than single routes. One test covers how a token
 * becomes the Authorization header. The other covers what a call returns and logs when the sidecar
 * has no answer for it. Requests are read back from the sidecar's Requests queue, and log lines
 * from the base class's Logs.
 */
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Model.Development;
using BelteLin.RPC.Model.Message;
using Microsoft.Extensions.Logging;
using Xunit;

namespace BelteLin.RPC.Dapr.Tests
{
    public class ClientRulesTests : SidecarTestBase
    {
        public ClientRulesTests(SidecarFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// Both forms must reach the sidecar as "Bearer abc": a bare token gains the scheme, and
        /// one that already has it is not doubled.
        /// </summary>
        [Theory]
        [InlineData("Bearer abc")]
        [InlineData("abc")]
        public async Task ATokenWithOrWithoutItsScheme_ReachesTheServiceAsBearer(string token)
        {
            await Resolve<IBasicPlatFormServiceApi>().GetUserInfo("u1", token);
            await Resolve<IDevOpsAdminServiceApi>().GetProcessTenants(token);
            await Resolve<IFileServiceApi>().GetFileInfoAsync("f1", token);
            await Resolve<IMessageServiceApi>().CreateGroup(new CreateGroupDto(), token);

            // Four calls on four different clients are recorded once each, in call order.
            Assert.Equal(Enumerable.Repeat("Bearer abc", 4), Sidecar.Requests.Select(r => r.Authorization));
        }

        [Fact]
        public async Task ACallWithNoAnswer_ReturnsAnEmptyBagAndLogsAnError()
        {
            AssertEmpty(await Resolve<IBasicPlatFormServiceApi>().GetCurrentProcessPhaseType("i1", Token));
            AssertEmpty(await Resolve<IDevOpsAdminServiceApi>().GetTenantInfo("t1", Token));
            AssertEmpty(await Resolve<IDevelpomentServiceApi>().DeleteDeptByTenantAsync(new DeleteDeptByTenantOrgInput(), "t1"));
            AssertEmpty(await Resolve<IFileServiceApi>().FileDownloadAsync("f1", Token));
            AssertEmpty(await Resolve<IMessageServiceApi>().GetUserAccIdsById(new List<string>(), Token));
            AssertEmpty(await Resolve<IRegisterInfoServiceApi>().SetStateAsync("x1", false));
            AssertEmpty(await Resolve<ITenantServiceApi>().GetTenantInfoByCode("t1"));
            AssertEmpty(await Resolve<ITenantDbConnServiceApi>().GetTenantDbconnCollection("9f1c"));

            // No answer is set in this test, and each failing call still reaches the sidecar
            // exactly once, so eight calls give eight requests.
            Assert.Equal(8, Sidecar.Requests.Count);
            // Messages come in call order and must match exactly, including the full-width colon
            // in the last one and the bool rendered as False in the register-info message.
            Assert.Equal(
                new[]
                {
                    "获取当前处理环节的环节类型接口出错:i1",
                    "查询租户信息出错:",
                    "删除部门信息出错:",
                    "文件下载接口出错:",
                    "查询第三方推送账号接口出错:",
                    "设置客户端注册信息状态接口出错:x1-False",
                    "获取租户信息接口出错:t1",
                    "获取租户服务数据连接信息接口出错：9f1c",
                },
                Logs.Where(l => l.Level == LogLevel.Error).Select(l => l.Message));
        }

        private static void AssertEmpty<T>(ResponseBag<T> bag)
        {
            // A bag counts as empty when its error code is anything but "0" and its DataContext is
            // T's default: null for models, 0 for an int, false for a bool.
            Assert.NotEqual("0", bag.ErrorCode.Code);
            Assert.Equal(default(T), bag.DataContext);
        }
    }
}
