/*
 * Checks the IFileServiceApi routes on the fileservice-api app id, both for file records and for
 * converting documents to PDF. Calls that take a tenant put it in ?__tenant=, and every call here
 * passes the test Token.
 */
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Model.FileService;
using System.Text;
using Xunit;

namespace BelteLin.RPC.Dapr.Tests
{
    public class FileServiceApiTests : SidecarTestBase
    {
        /// <summary>
        /// App id between /v1.0/invoke/ and /method/ in each key.
        /// </summary>
        private const string App = "fileservice-api";

        public FileServiceApiTests(SidecarFixture fixture) : base(fixture)
        {
        }

        private IFileServiceApi Api => Resolve<IFileServiceApi>();

        [Fact]
        public async Task Files()
        {
            var rename = new UpdateFileInfoInput { FileName = "b.txt" };
            var files = new List<FileInfoDto> { new FileInfoDto() };
            await Expect($"POST {App}/file-manage/with-bytes?__tenant=t1", new FileInfoDto(), () => Api.CreateFileAsync(new CreateFileInput(), Token, "t1"), new CreateFileInput());
            // CreateManyAsync is called without a tenant, yet the key still ends in ?__tenant=
            // with an empty value, unlike CreateFileAsync above, which passes t1.
            await Expect($"POST {App}/file-manage/many/with-bytes?__tenant=", files, () => Api.CreateManyAsync(new CreateManyFileInput(), Token), new CreateManyFileInput());
            await Expect($"GET {App}/file-manage/all_file_list/contract/c1?__tenant=t1", files, () => Api.GetAllFileListAsync("contract", "c1", Token, "t1"));
            // The type contract and id c1 sit in the path, and directory_id follows __tenant in
            // the query.
            await Expect($"GET {App}/file-manage/file_list/contract/c1?__tenant=t1&directory_id=dir1", files, () => Api.GetFileListAsync("contract", "c1", "dir1", Token, "t1"));
            await Expect($"GET {App}/file-manage/f1", new FileInfoDto(), () => Api.GetFileInfoAsync("f1", Token));
            await Expect($"DELETE {App}/file-manage/f1", true, () => Api.DeleteFileInfoAsync("f1", Token));
            await Expect($"PUT {App}/file-manage/f1/filename", new FileInfoDto(), () => Api.FileRenameAsync("f1", rename, Token), rename);
            await Expect($"PUT {App}/file-manage/f1/move", new FileInfoDto(), () => Api.FileMoveAsync("f1", new MoveFileInput(), Token), new MoveFileInput());
            // The download answer holds the five UTF-8 bytes of hello.
            await Expect($"GET {App}/file-manage/f1/download/with-bytes", new FileDownloadOutput { Bytes = Encoding.UTF8.GetBytes("hello") }, () => Api.FileDownloadAsync("f1", Token));
        }

        [Fact]
        public async Task Conversion()
        {
            var document = new FileByte { Bytes = Encoding.UTF8.GetBytes("document") };
            byte[] pdf = Encoding.UTF8.GetBytes("%PDF-1.7");
            // The same document goes to both conversion routes, and both answer with the same
            // bytes, the eight ASCII characters of %PDF-1.7.
            await Expect($"POST {App}/fileconversion/word_pdf", pdf, () => Api.WordConversionPdf(document, Token), document);
            await Expect($"POST {App}/fileconversion/excel_pdf", pdf, () => Api.ExcelConversionPdf(document, Token), document);
        }
    }
}
