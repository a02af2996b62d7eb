using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;

namespace TrackIS.Service.Communication
{
    public class DownloadAPKController : ApiController
    {
        [HttpGet]
        public HttpResponseMessage GetFile()
        {
            // The folder is resolved against the process working directory, not the application
            // base, so it moves with how the host is started.
            string basePath = Directory.GetCurrentDirectory();

            string folderName = "APK";
            string folderPath = Path.Combine(basePath, folderName);

            if (!Directory.Exists(folderPath))
            {
                // A missing folder returns 409 with the full server path in the body, unlike a
                // missing file, which returns a bare 404.
                var notFoundResponse = new HttpResponseMessage(HttpStatusCode.Conflict);
                notFoundResponse.Content = new StringContent("Folder not found: " + folderPath);
                return notFoundResponse;
            }

            DirectoryInfo di = new DirectoryInfo(folderPath);
            // Whichever file the directory listing returns first is served, so the folder should
            // hold exactly one package.
            FileInfo file = di.GetFiles().FirstOrDefault();
            string filePath = file?.FullName;

            if (filePath == null || !File.Exists(filePath))
            {
                return new HttpResponseMessage(HttpStatusCode.NotFound);
            }

            // The whole package is loaded into memory before sending.
            byte[] fileBytes = File.ReadAllBytes(filePath);
            var response = new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new ByteArrayContent(fileBytes)
            };
            response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment");
            // Clients always receive the name WMS.apk regardless of the stored file name.
            response.Content.Headers.ContentDisposition.FileName = "WMS.apk";
            response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/vnd.android.package-archive");
            response.Content.Headers.ContentLength = fileBytes.Length;
            return response;
        }
    }
}
