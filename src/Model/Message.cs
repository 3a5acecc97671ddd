namespace BelteLin.RPC.Model.Message
{
    /// <summary>
    /// Its members are the service's contract, which is not in this repo.
    /// </summary>
    public class MessageDto
    {
    }

    public class MessageChangeStatusDto
    {
    }

    public class UserRelationDto
    {
    }

    public class CreateGroupDto
    {
    }
}
