/*
 * Checks the IRegisterInfoServiceApi calls on the datapush app id. All are POSTs that take no
 * token, so each gives null for authorization.
 */
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Model.RegisterInfo;
using Xunit;

namespace BelteLin.RPC.Dapr.Tests
{
    public class RegisterInfoServiceApiTests : SidecarTestBase
    {
        private const string App = "datapush";

        public RegisterInfoServiceApiTests(SidecarFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public async Task RegisterInfo()
        {
            var api = Resolve<IRegisterInfoServiceApi>();
            var input = new RegisterInfoInput { extra_id = "x1" };
            await Expect($"POST {App}/registerinfo/save", true, () => api.SaveAsync(input), input, null);
            await Expect($"POST {App}/registerinfo/delete/x1", true, () => api.DeleteAsync("x1"), authorization: null);
            // Only the save sends a body; delete and state put x1 in the path, and state adds the
            // flag in .NET's casing, True.
            await Expect($"POST {App}/registerinfo/state/x1/True", true, () => api.SetStateAsync("x1", true), authorization: null);
        }
    }
}
