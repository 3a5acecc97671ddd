/*
 * Checks each IBasicPlatFormServiceApi call shown here against the basicplatform-api app id
 * through the DaprSidecar. Each Expect line gives the key the call is expected to arrive under, in
 * the sidecar's "{VERB} {appId}/{path with query}" form, an answer value, the call itself and,
 * where relevant, a body and an authorization argument. The tests share Token, Resolve and Expect
 * from the base class, so this class supplies only routes, arguments and answers. Calls whose
 * client method takes no token give null for authorization. Calls that send a body pass the same
 * instance they hand to the call.
 */
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Model.BasicPlatForm.AutoCode;
using BelteLin.RPC.Model.BasicPlatForm.SimpleFlow;
using BelteLin.RPC.Model.Permission;
using BelteLin.RefitApi.Model.Permission;
using Xunit;

namespace BelteLin.RPC.Dapr.Tests
{
    public class BasicPlatFormServiceApiTests : SidecarTestBase
    {
        /// <summary>
        /// App id that the DaprSidecar parses out between /v1.0/invoke/ and /method/. Every key
        /// below starts with the verb and then this id.
        /// </summary>
        private const string App = "basicplatform-api";

        public BasicPlatFormServiceApiTests(SidecarFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// Expression-bodied, so Resolve runs on every access rather than once per test instance.
        /// </summary>
        private IBasicPlatFormServiceApi Api => Resolve<IBasicPlatFormServiceApi>();

        [Fact]
        public async Task WorkflowCalls_ReachTheirRoutesAndReturnTheAnswer()
        {
            var start = new StartBusinessInstanceInput { BusinessCode = "B1" };
            var form = new RuntimeBusinessSavedFormModel { FormName = "F1" };
            var noTokenForm = new RuntimeBusinessSavedFormNoTokenModel { FormName = "F2", TenantId = "t1", UserId = "u1" };
            var files = new List<CreateFileGroupInstanceModel> { new CreateFileGroupInstanceModel() };
            var phase = new RuntimeExcludePhaseModel();

            // A path argument lands in the route itself: "B1" becomes the last segment after
            // templateinfo.
            await Expect($"GET {App}/simpleflow/businessinstance/templateinfo/B1", new InitBusinessInfoModel(), () => Api.GetConfigBusinessInfo("B1", Token));
            await Expect($"POST {App}/simpleflow/businessinstance", new StartBusinessInstanceOutput(), () => Api.StartBusinessInstance(start, Token), start);
            await Expect($"POST {App}/simpleflow/businessinstance/businessform", true, () => Api.SaveBusinessSavedForm(form, Token), form);
            // The no-token save carries tenant and user inside the form, so the form is the body
            // and null is given for authorization.
            await Expect($"POST {App}/simpleflow/businessinstance/noauth/businessform", true, () => Api.SaveBusinessSavedFormNoToken(noTokenForm), noTokenForm, null);
            // The sidecar looks answers up by plain case-sensitive string, so businesscode and
            // tenant_id must appear in exactly this order and casing.
            await Expect($"GET {App}/simpleflow/config/getbusinessformlistbycode?businesscode=B1&tenant_id=t1", new List<WF_Config_BusinessFormModel> { new WF_Config_BusinessFormModel() }, () => Api.GetBusinessFormList("B1", "t1"), authorization: null);
            await Expect($"GET {App}/simpleflow/filegroupinstance/i1", new List<RuntimeFileGroupInstanceModel>(), () => Api.GetFileGroupInfo("i1", Token));
            await Expect($"POST {App}/simpleflow/filegroupinstance/list", new List<RuntimeFileGroupInstanceModel> { new RuntimeFileGroupInstanceModel() }, () => Api.AddFileGourpInstanceList(files, Token), files);
            // Answers can be scalars; here the phase type is the integer 3.
            await Expect($"GET {App}/simpleflow/processes/current_process_phasetype/i1", 3, () => Api.GetCurrentProcessPhaseType("i1", Token));
            await Expect($"POST {App}/simpleflow/businessinstance/noauth/setdeptfilter", "ok", () => Api.SetDeptFilter(new SetDeptFilterModel()), new SetDeptFilterModel(), null);
            await Expect($"POST {App}/simpleflow/processes/excludephase", "ok", () => Api.ProcessesExcludephase(phase, Token), phase);
            await Expect($"POST {App}/simpleflow/processesnoauth/excludephase", "ok", () => Api.ProcessesNoAuthExcludephase(phase), phase, null);
            // Of the four string arguments, the instance id goes in the path and the rest become
            // tenant_id, user_id and user_name in the query.
            await Expect($"GET {App}/simpleflow/businessinstancedelete/delete/i1?tenant_id=t1&user_id=u1&user_name=Ann", "deleted", () => Api.BusinessInstanceDelete("i1", "t1", "u1", "Ann"), authorization: null);
            await Expect($"GET {App}/simpleflow/processesnoauth/updatebusinessphase/p1?tenant_id=t1", "updated", () => Api.UpdateBusinessPhase("p1", "t1"), authorization: null);
            await Expect($"GET {App}/simpleflow/processesnoauth/getcrosstenantids?businessInstanceId=i1&tenant_id=t1", new List<string> { "t2", "t3" }, () => Api.GetCrossTenantIds("i1", "t1"), authorization: null);
        }

        [Fact]
        public async Task UserDeptRoleAndOrgLookups_ReachTheirRoutesAndReturnTheAnswer()
        {
            await Expect($"GET {App}/users/u1", new UserDetailViewModel(), () => Api.GetUserInfo("u1", Token));
            await Expect($"GET {App}/users/u1?tenant_id=t1", new UserDetailViewModel(), () => Api.GetUserInfoById("u1", "t1", Token));
            // Only user and tenant are passed, yet the key ends in treeId= with an empty value, so
            // an unset tree id is expected as an empty parameter.
            await Expect($"GET {App}/users/logininfo/u1?tenantId=t1&treeId=", new UserLoginInfoViewModel(), () => Api.GetLoginInfo("u1", "t1"), authorization: null);
            await Expect($"GET {App}/users/mobile/13800000000?tenant_id=t1", new UserViewModel(), () => Api.GetUserInfoByMobile("13800000000", "t1"), authorization: null);
            // The user ids go through as one already-joined string, and the comma stays unescaped
            // in the expected query.
            await Expect($"GET {App}/users/sign_picture?userIds=u1,u2", new Dictionary<string, string> { ["u1"] = "/p/u1.png" }, () => Api.GetSignPicture("u1,u2", Token));
            await Expect($"GET {App}/roleusers/rolecode/r1", new List<Role_UserOutPut> { new Role_UserOutPut() }, () => Api.GetRoleUsersByCode("r1", Token));
            await Expect($"GET {App}/roleusers/rolecode/r1?tenant_id=t1", new List<Role_UserOutPut>(), () => Api.GetRoleUsersByCodeNonToken("r1", "t1"), authorization: null);
            await Expect($"GET {App}/deptusers/all/d1", new Page<UserDeptRoleViewModel> { Rows = new List<UserDeptRoleViewModel> { new UserDeptRoleViewModel() } }, () => Api.GetDeptUsersByid("d1", Token));
            await Expect($"GET {App}/deptusers/deptandrole/users?dept_id=d1&roleCodes=r1&tenant_id=t1", new List<FormUserViewModel>(), () => Api.GetUsersByDeptRole("d1", "r1", "t1"), authorization: null);
            await Expect($"GET {App}/deptusers/userdeptinfo/d1", new List<UserAndDeptInfoViewModel>(), () => Api.GetUserDeptInfo("d1", Token));
            await Expect($"GET {App}/deptusers/contacts/list?deptId=d1&search=Ann", new List<GetContactsOutput>(), () => Api.GetContactsList(Token, "d1", "Ann"));
            // GetUserOrgInfo and the next call, GetAllParent, hit the same orgtree/parent/all2/o1
            // route and differ only in the type they read the reply as.
            await Expect($"GET {App}/orgtree/parent/all2/o1", new UserOrgInfo(), () => Api.GetUserOrgInfo("o1"), authorization: null);
            await Expect($"GET {App}/orgtree/parent/all2/o1", new OrgTreeViewModel(), () => Api.GetAllParent("o1"), authorization: null);
            await Expect($"GET {App}/depts/d1", new Sys_Dept(), () => Api.GetDept("d1", Token));
            // The integer level 2 becomes a path segment, and the answer is an anonymous object
            // with an id field rather than a model type.
            await Expect($"GET {App}/orgtree/child/org/o1/2", new { id = "o2" }, () => Api.GetOrgChild("o1", 2), authorization: null);
            // Only the org id and type 4 are passed, yet the key carries page=1&row=1000, so the
            // client is expected to add that fixed paging itself.
            await Expect($"GET {App}/orgtree/orgtype/o1/4?page=1&row=1000", new[] { "o5" }, () => Api.GetOrgType(Token, "o1", 4));
        }

        [Fact]
        public async Task AutoNumbering_WithAndWithoutToken()
        {
            await Expect($"GET {App}/autocode/runtime?code=C1", new GenerateAutoCodeOutPut(), () => Api.GenerateAutoCode("C1", Token));
            // The no-token variant moves the tenant into the path after runtime-no-token and keeps
            // code in the query.
            await Expect($"GET {App}/autocode/runtime-no-token/t1?code=C1", new GenerateAutoCodeOutPut(), () => Api.GenerateAutoCodeNoToken("t1", "C1"), authorization: null);
        }
    }
}
