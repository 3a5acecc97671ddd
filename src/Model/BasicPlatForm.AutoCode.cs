namespace BelteLin.RPC.Model.BasicPlatForm.AutoCode
{
    /// <summary>
    /// 自动编号. Its members are the service's contract, which is not in this repo.
    /// </summary>
    public class GenerateAutoCodeOutPut
    {
    }
}
