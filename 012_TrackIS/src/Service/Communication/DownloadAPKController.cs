/*
 * Serves an Android package over HTTP GET from an APK folder under the process's current working
 * directory, sending the first file listed there under the fixed download name WMS.apk. A missing
 * folder returns 409 Conflict with the full path, and an empty folder returns 404.
 */
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Mvc;

namespace TrackIS.Service.Communication
{
    [Route("TrackIS_Service/[controller]")]
    public class DownloadAPKController : ControllerBase
    {
        [HttpGet]
        public IActionResult GetFile()
        {
            string basePath = Directory.GetCurrentDirectory();

            string folderName = "APK";
            string folderPath = Path.Combine(basePath, folderName);

            if (!Directory.Exists(folderPath))
            {
                return Conflict("Folder not found: " + folderPath);
            }

            DirectoryInfo di = new DirectoryInfo(folderPath);
            // With several files in the folder, the directory listing order decides which one is
            // served.
            FileInfo file = di.GetFiles().FirstOrDefault();
            string filePath = file?.FullName;

            if (filePath == null || !System.IO.File.Exists(filePath))
            {
                return NotFound();
            }

            byte[] fileBytes = System.IO.File.ReadAllBytes(filePath);
            return File(fileBytes, "application/vnd.android.package-archive", "WMS.apk");
        }
    }
}
