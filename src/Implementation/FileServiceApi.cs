/*
 * Wraps the file service's HTTP endpoints as Dapr service-invocation calls to the app named by
 * File_AppId. Every public operation follows the same sequence: build a request whose route embeds
 * the arguments, attach a Bearer Authorization header produced by GetAuthenticationHeaderValue,
 * invoke, and deserialize the reply as a ResponseBag. Any exception raised while invoking is
 * logged with a per-operation message and replaced by a freshly constructed ResponseBag, so
 * callers see a failure as an empty result rather than an exception. The injected client, logger
 * and options are only read after construction, so calls do not depend on each other's order.
 */
using BelteLin.RPC.Abstractions;
using BelteLin.RPC.Model.FileService;
using Dapr.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace BelteLin.RPC.Dapr.Implementation
{
    /// <summary>
    /// 文件服务接口
    /// </summary>
    public class FileServiceApi : IFileServiceApi
    {
        /// <summary>
        /// Receives the caught exception and a fixed per-operation message whenever an invocation
        /// fails.
        /// </summary>
        protected readonly ILogger<FileServiceApi> _logger;

        /// <summary>
        /// Used both to build each request and to send it.
        /// </summary>
        protected readonly DaprClient _dapr;

        /// <summary>
        /// Supplies File_AppId, the Dapr app id that every call in this class targets.
        /// </summary>
        protected readonly RPCDaprOption _options;

        public FileServiceApi(DaprClient dapr, ILogger<FileServiceApi> logger, IOptions<RPCDaprOption> options)
        {
            // Dependencies are checked here, so a missing registration fails at construction
            // instead of at the first call.
            _dapr = dapr ?? throw new ArgumentNullException(nameof(dapr));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            // options is dereferenced directly, so only a null Value is reported as
            // ArgumentNullException.
            _options = options.Value ?? throw new ArgumentNullException(nameof(_options));
        }

        /// <summary>
        /// 获取header认证参数
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public AuthenticationHeaderValue GetAuthenticationHeaderValue(string token)
        {
            // Accepts either a raw token or a full "Bearer ..." value. token must not be null:
            // callers build the header before their try block, so a null token throws to the
            // caller instead of producing an empty bag.
            if (token.StartsWith("Bearer"))
            {
                // Replace strips every occurrence of "Bearer " including its space. "Bearer abc"
                // becomes scheme Bearer with parameter "abc". "Bearerabc" starts with Bearer but
                // contains no "Bearer ", so it passes through unchanged.
                return new AuthenticationHeaderValue("Bearer", token.Replace("Bearer ", ""));
            }
            // A bare token such as "abc" is sent as "Bearer abc".
            return new AuthenticationHeaderValue("Bearer", token);
        }

        /// <summary>
        /// 创建文件
        /// </summary>
        /// <param name="input"></param>
        /// <param name="authorization"></param>
        /// <param name="__tenant"></param>
        /// <returns></returns>
        public async Task<ResponseBag<FileInfoDto>> CreateFileAsync(CreateFileInput input, string authorization, string __tenant = "")
        {
            // input is serialized as the JSON body. __tenant is placed in the query string without
            // encoding, and the empty default still sends "?__tenant=" with no value.
            var request = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.File_AppId, $"/file-manage/with-bytes?__tenant={__tenant}", input);
            request.Headers.Authorization = this.GetAuthenticationHeaderValue(authorization);
            try
            {
                // A non-success status or an unreadable body raises an exception from this call,
                // which the catch below handles.
                return await _dapr.InvokeMethodAsync<ResponseBag<FileInfoDto>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "创建文件接口出错:");
                // The bag is default-constructed, so callers must inspect its contents; no
                // exception signals the failure.
                return new ResponseBag<FileInfoDto>();
            }
        }

        /// <summary>
        /// 创建多个文件
        /// </summary>
        /// <param name="input"></param>
        /// <param name="authorization"></param>
        /// <param name="__tenant"></param>
        /// <returns></returns>
        public async Task<ResponseBag<List<FileInfoDto>>> CreateManyAsync(CreateManyFileInput input, string authorization, string __tenant = "")
        {
            // Follows the same flow as CreateFileAsync, but the batch route returns a list with
            // one entry per created file.
            var request = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.File_AppId, $"/file-manage/many/with-bytes?__tenant={__tenant}", input);
            request.Headers.Authorization = this.GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<List<FileInfoDto>>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "创建文件接口出错:");
                return new ResponseBag<List<FileInfoDto>>();
            }
        }

        /// <summary>
        /// 获取所有文件列表
        /// </summary>
        /// <param name="businessTypeCode"></param>
        /// <param name="dataId"></param>
        /// <param name="authorization"></param>
        /// <param name="__tenant"></param>
        /// <returns></returns>
        public async Task<ResponseBag<List<FileInfoDto>>> GetAllFileListAsync(string businessTypeCode, string dataId, string authorization, string __tenant = "")
        {
            // businessTypeCode and dataId are inserted into the path as given, so they must be
            // valid path segments. An empty value leaves a doubled slash in the route.
            var request = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.File_AppId, $"/file-manage/all_file_list/{businessTypeCode}/{dataId}?__tenant={__tenant}");
            request.Headers.Authorization = this.GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<List<FileInfoDto>>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "获取所有文件列表接口出错:");
                return new ResponseBag<List<FileInfoDto>>();
            }
        }

        /// <summary>
        /// 获取下级文件列表
        /// </summary>
        /// <param name="businessTypeCode"></param>
        /// <param name="dataId"></param>
        /// <param name="directory_id"></param>
        /// <param name="authorization"></param>
        /// <param name="__tenant"></param>
        /// <returns></returns>
        public async Task<ResponseBag<List<FileInfoDto>>> GetFileListAsync(string businessTypeCode, string dataId, string directory_id, string authorization, string __tenant = "")
        {
            // Differs from GetAllFileListAsync only by the route name and the extra directory_id
            // query parameter. An empty directory_id is still sent as "directory_id=".
            var request = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.File_AppId, $"/file-manage/file_list/{businessTypeCode}/{dataId}?__tenant={__tenant}&directory_id={directory_id}");
            request.Headers.Authorization = this.GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<List<FileInfoDto>>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "获取下级文件列表接口出错:");
                return new ResponseBag<List<FileInfoDto>>();
            }
        }

        /// <summary>
        /// 获取文件信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<FileInfoDto>> GetFileInfoAsync(string id, string authorization)
        {
            // Unlike the create and list calls, this route carries no __tenant parameter; the path
            // segment id alone selects the record.
            var request = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.File_AppId, $"/file-manage/{id}");
            request.Headers.Authorization = this.GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<FileInfoDto>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "获取文件信息接口出错:");
                return new ResponseBag<FileInfoDto>();
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="id"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<bool>> DeleteFileInfoAsync(string id, string authorization)
        {
            // Uses DELETE on the same /file-manage/{id} route that GetFileInfoAsync reads with
            // GET.
            var request = _dapr.CreateInvokeMethodRequest(HttpMethod.Delete, _options.File_AppId, $"/file-manage/{id}");
            request.Headers.Authorization = this.GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<bool>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "删除文件接口出错:");
                return new ResponseBag<bool>();
            }
        }

        /// <summary>
        /// 文件重命名
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<FileInfoDto>> FileRenameAsync(string id, UpdateFileInfoInput input, string authorization)
        {
            // Rename and move both use PUT. They differ only in the route suffix and in the input
            // type serialized as the body.
            var request = _dapr.CreateInvokeMethodRequest(HttpMethod.Put, _options.File_AppId, $"/file-manage/{id}/filename", input);
            request.Headers.Authorization = this.GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<FileInfoDto>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "文件重命名接口出错:");
                return new ResponseBag<FileInfoDto>();
            }
        }

        /// <summary>
        /// 文件移动
        /// </summary>
        /// <param name="id"></param>
        /// <param name="input"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<FileInfoDto>> FileMoveAsync(string id, MoveFileInput input, string authorization)
        {
            // The MoveFileInput body is sent to the "/move" suffix of the same per-id route.
            var request = _dapr.CreateInvokeMethodRequest(HttpMethod.Put, _options.File_AppId, $"/file-manage/{id}/move", input);
            request.Headers.Authorization = this.GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<FileInfoDto>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "文件移动接口出错:");
                return new ResponseBag<FileInfoDto>();
            }
        }

        /// <summary>
        /// 文件下载(包含字节流)
        /// </summary>
        /// <param name="id"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<FileDownloadOutput>> FileDownloadAsync(string id, string authorization)
        {
            // This is a GET with no body, and its reply is read as FileDownloadOutput instead of
            // FileInfoDto.
            var request = _dapr.CreateInvokeMethodRequest(HttpMethod.Get, _options.File_AppId, $"/file-manage/{id}/download/with-bytes");
            request.Headers.Authorization = this.GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<FileDownloadOutput>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "文件下载接口出错:");
                return new ResponseBag<FileDownloadOutput>();
            }
        }

        /// <summary>
        /// Word转PDF
        /// </summary>
        /// <param name="fileByte"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<byte[]>> WordConversionPdf(FileByte fileByte, string authorization)
        {
            // Posts the FileByte payload to a conversion route on the same File_AppId app and
            // reads the result as a byte array inside the bag.
            var request = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.File_AppId, $"/fileconversion/word_pdf", fileByte);
            request.Headers.Authorization = this.GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<byte[]>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Word转PDF接口出错:");
                return new ResponseBag<byte[]>();
            }
        }

        /// <summary>
        /// Excel转PDF
        /// </summary>
        /// <param name="fileByte"></param>
        /// <param name="authorization"></param>
        /// <returns></returns>
        public async Task<ResponseBag<byte[]>> ExcelConversionPdf(FileByte fileByte, string authorization)
        {
            // Identical to WordConversionPdf apart from the route. On failure, both return a bag
            // that has not been filled from any reply.
            var request = _dapr.CreateInvokeMethodRequest(HttpMethod.Post, _options.File_AppId, $"/fileconversion/excel_pdf", fileByte);
            request.Headers.Authorization = this.GetAuthenticationHeaderValue(authorization);
            try
            {
                return await _dapr.InvokeMethodAsync<ResponseBag<byte[]>>(request);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Excel转PDF接口出错:");
                return new ResponseBag<byte[]>();
            }
        }
    }
}
