using System.Collections.Generic;
using System.Threading.Tasks;
using BelteLin.RPC.Model.FileService;

namespace BelteLin.RPC.Abstractions
{
    /// <summary>
    /// Calls of FileServiceApi, the client that the application resolves from DI.
    /// </summary>
    public interface IFileServiceApi
    {
        /// <summary>
        /// 创建文件
        /// </summary>
        Task<ResponseBag<FileInfoDto>> CreateFileAsync(CreateFileInput input, string authorization, string __tenant = "");

        /// <summary>
        /// 创建多个文件
        /// </summary>
        Task<ResponseBag<List<FileInfoDto>>> CreateManyAsync(CreateManyFileInput input, string authorization, string __tenant = "");

        /// <summary>
        /// 获取所有文件列表
        /// </summary>
        Task<ResponseBag<List<FileInfoDto>>> GetAllFileListAsync(string businessTypeCode, string dataId, string authorization, string __tenant = "");

        /// <summary>
        /// 获取下级文件列表
        /// </summary>
        Task<ResponseBag<List<FileInfoDto>>> GetFileListAsync(string businessTypeCode, string dataId, string directory_id, string authorization, string __tenant = "");

        /// <summary>
        /// 获取文件信息
        /// </summary>
        Task<ResponseBag<FileInfoDto>> GetFileInfoAsync(string id, string authorization);

        /// <summary>
        /// 删除文件
        /// </summary>
        Task<ResponseBag<bool>> DeleteFileInfoAsync(string id, string authorization);

        /// <summary>
        /// 文件重命名
        /// </summary>
        Task<ResponseBag<FileInfoDto>> FileRenameAsync(string id, UpdateFileInfoInput input, string authorization);

        /// <summary>
        /// 文件移动
        /// </summary>
        Task<ResponseBag<FileInfoDto>> FileMoveAsync(string id, MoveFileInput input, string authorization);

        /// <summary>
        /// 文件下载(包含字节流)
        /// </summary>
        Task<ResponseBag<FileDownloadOutput>> FileDownloadAsync(string id, string authorization);

        /// <summary>
        /// Word转PDF
        /// </summary>
        Task<ResponseBag<byte[]>> WordConversionPdf(FileByte fileByte, string authorization);

        /// <summary>
        /// Excel转PDF
        /// </summary>
        Task<ResponseBag<byte[]>> ExcelConversionPdf(FileByte fileByte, string authorization);
    }
}
