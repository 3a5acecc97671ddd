namespace BelteLin.RPC.Model.FileService
{
    /// <summary>
    /// Its members are the service's contract, which is not in this repo.
    /// </summary>
    public class FileInfoDto
    {
    }

    public class CreateFileInput
    {
    }

    public class CreateManyFileInput
    {
    }

    /// <summary>
    /// 文件重命名: the new name
    /// </summary>
    public class UpdateFileInfoInput
    {
        public string FileName { get; set; }
    }

    public class MoveFileInput
    {
    }

    /// <summary>
    /// 文件下载: the file's bytes
    /// </summary>
    public class FileDownloadOutput
    {
        public byte[] Bytes { get; set; }
    }

    /// <summary>
    /// The document's bytes to convert
    /// </summary>
    public class FileByte
    {
        public byte[] Bytes { get; set; }
    }
}
