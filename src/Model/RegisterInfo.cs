/*
 * One-field input carrying extra_id; the registration save call sends it as body.
 */
namespace BelteLin.RPC.Model.RegisterInfo
{
    /// <summary>
    /// 客户端注册信息
    /// </summary>
    public class RegisterInfoInput
    {
        public string extra_id { get; set; }
    }
}
