/*
 * Receives uploaded inventory files and looks up workers and RFID inventory rows for HTTP clients.
 * UploadFile writes the posted file to a shared uploads folder under the application's base
 * directory. It renames the file when the name is taken, and unpacks .gz uploads with a size cap.
 * GetWorkerByNFC and GetByCabinet each open their own SQL connection from the shared connection
 * string and map the rows to the nested result classes. Every action logs its exceptions through
 * SharedFunctions and answers 500 with the exception message.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using TrackIS.SharedMethods;

namespace TrackIS.Service.Net.Communication
{
    /// <summary>
    /// With the [controller] token, routes resolve to paths such as
    /// TrackIS_Service/GalbevexRFIDInventory/UploadFile.
    /// </summary>
    [ApiController]
    [Route("TrackIS_Service/[controller]/[action]")]
    public class GalbevexRFIDInventoryController : ControllerBase
    {
        /// <summary>
        /// Shared by all requests; it is created on demand at the start of each upload, so it need
        /// not exist at startup.
        /// </summary>
        private static readonly string UploadFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "uploads");
        // An unpacked .gz may be as large as Kestrel lets a request body be (its default limit).
        private const long MaxUnpackedBytes = 30_000_000;

        [HttpPost]
        public async Task<IActionResult> UploadFile(IFormFile file)
        {
            // An empty upload is refused before anything touches the disk.
            if (file == null || file.Length == 0)
                return BadRequest("No file provided.");

            try
            {
                Directory.CreateDirectory(UploadFolder);

                // GetFileName drops any directory part of the client-supplied name, so the file
                // always lands directly in UploadFolder.
                string fileName = Path.GetFileName(file.FileName);
                string destination = Path.Combine(UploadFolder, fileName);
                // report.txt is the one name that overwrites an existing file; every other name is
                // kept apart by a counter.
                bool isReport = fileName.Equals("report.txt", StringComparison.OrdinalIgnoreCase);

                // Sequential files: append counter if filename already taken
                if (!isReport && System.IO.File.Exists(destination))
                {
                    // The base name comes from the client name, so "scan.csv" becomes
                    // "scan_1.csv", then "scan_2.csv", until a free name is found.
                    string nameOnly = Path.GetFileNameWithoutExtension(file.FileName);
                    string ext = Path.GetExtension(file.FileName);
                    int counter = 1;
                    do { destination = Path.Combine(UploadFolder, $"{nameOnly}_{counter++}{ext}"); }
                    while (System.IO.File.Exists(destination));
                }

                // CreateNew throws if the chosen name appears between the existence check and this
                // open; the catch then answers 500.
                var fileMode = isReport ? FileMode.Create : FileMode.CreateNew;
                using (var stream = new FileStream(destination, fileMode))
                    await file.CopyToAsync(stream);

                // If .gz, decompress into UploadFolder and delete the .gz
                if (Path.GetExtension(destination).Equals(".gz", StringComparison.OrdinalIgnoreCase))
                {
                    // "data.csv.gz" unpacks to "data.csv". A renamed upload "data.csv_1.gz"
                    // unpacks to "data.csv_1".
                    string decompressedName = Path.GetFileNameWithoutExtension(destination);
                    string decompressedPath = Path.Combine(UploadFolder, decompressedName);

                    if (System.IO.File.Exists(decompressedPath))
                    {
                        // An existing "data.csv" is avoided the same way, giving "data_1.csv".
                        string nameOnly = Path.GetFileNameWithoutExtension(decompressedName);
                        string ext = Path.GetExtension(decompressedName);
                        int counter = 1;
                        do { decompressedPath = Path.Combine(UploadFolder, $"{nameOnly}_{counter++}{ext}"); }
                        while (System.IO.File.Exists(decompressedPath));
                    }

                    long unpacked = 0;
                    using (var gzStream = new FileStream(destination, FileMode.Open, FileAccess.Read))
                    using (var decompressStream = new GZipStream(gzStream, CompressionMode.Decompress))
                    using (var outStream = new FileStream(decompressedPath, FileMode.Create))
                    {
                        byte[] buffer = new byte[81920];
                        int read;
                        // The size check runs before each read, so reading stops after the first
                        // buffer that pushes the total past the cap. The partial output can reach
                        // the cap plus one buffer before it is removed below.
                        while (unpacked <= MaxUnpackedBytes && (read = await decompressStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            unpacked += read;
                            await outStream.WriteAsync(buffer, 0, read);
                        }
                    }

                    // The compressed upload is removed whether or not unpacking stayed within the
                    // cap, so only the unpacked file is kept.
                    System.IO.File.Delete(destination);
                    if (unpacked > MaxUnpackedBytes)
                    {
                        System.IO.File.Delete(decompressedPath);
                        return StatusCode(413, $"Unpacked file is larger than {MaxUnpackedBytes} bytes.");
                    }
                    // Clients get the final stored name, which may differ from the uploaded one
                    // after renaming or unpacking.
                    return Ok(new { fileName = Path.GetFileName(decompressedPath) });
                }

                return Ok(new { fileName = Path.GetFileName(destination) });
            }
            catch (Exception ex)
            {
                // Any IO, decompression or file-mode error ends here; files already written are
                // left in place.
                SharedFunctions.LogEvent(
                    SharedFunctions.GetCurrentMethod(),
                    "GalbevexRFIDInventory UploadFile error: " + ex.Message,
                    SharedMethods.CommonVariables.Instance.ProgramVersion,
                    Serilog.Events.LogEventLevel.Error,
                    ex);
                return StatusCode(500, ex.Message);
            }
        }

        [HttpGet]
        public async Task<IActionResult> GetWorkerByNFC(string nfc)
        {
            // Blank or whitespace-only values are rejected before a connection is opened.
            if (string.IsNullOrWhiteSpace(nfc))
                return BadRequest("NFC value is required.");

            try
            {
                using (SqlConnection connection = new SqlConnection(CommonVariables.Instance.ConnectionString))
                {
                    await connection.OpenAsync();
                    const string sql = "SELECT id, full_name FROM worker WHERE NFC = @nfc";
                    using (SqlCommand command = new SqlCommand(sql, connection))
                    {
                        // The tag is bound as a parameter, not spliced into the SQL text.
                        command.Parameters.AddWithValue("@nfc", nfc);
                        using (SqlDataReader reader = await command.ExecuteReaderAsync())
                        {
                            // Only the first matching row is used if several workers share a tag.
                            // full_name is read without a null check, so a NULL raises an error
                            // and ends in the 500 branch.
                            if (await reader.ReadAsync())
                            {
                                return Ok(new WorkerNFCResult
                                {
                                    Id = reader.GetInt32(0),
                                    FullName = reader.GetString(1)
                                });
                            }
                        }
                    }
                }

                // Reached both when no row matches and after the reader is disposed without a row.
                return NotFound($"No worker found for NFC tag '{nfc}'.");
            }
            catch (Exception ex)
            {
                // Connection and query errors are logged and returned as 500; a missing worker is
                // a 404 instead.
                SharedFunctions.LogEvent(
                    SharedFunctions.GetCurrentMethod(),
                    "GalbevexRFIDInventory GetWorkerByNFC error: " + ex.Message,
                    SharedMethods.CommonVariables.Instance.ProgramVersion,
                    Serilog.Events.LogEventLevel.Error,
                    ex);
                return StatusCode(500, ex.Message);
            }
        }

        [HttpGet]
        public async Task<IActionResult> GetByCabinet(int id_cabinet)
        {
            try
            {
                // A cabinet with no rows yields 200 with an empty list, not 404.
                var result = new System.Collections.Generic.List<GalbevexRFIDInventoryItem>();

                using (SqlConnection connection = new SqlConnection(CommonVariables.Instance.ConnectionString))
                {
                    await connection.OpenAsync();
                    // The reader ordinals below depend on this column order; a change here must be
                    // matched in the mapping.
                    const string sql = "SELECT id, barcode, lot, due_date, rfid, product_code, product_name, id_product, due_date_dt, id_cabinet FROM galbevex_rfid_inventory WHERE id_cabinet = @id_cabinet";
                    using (SqlCommand command = new SqlCommand(sql, connection))
                    {
                        command.Parameters.AddWithValue("@id_cabinet", id_cabinet);
                        using (SqlDataReader reader = await command.ExecuteReaderAsync())
                        {
                            while (await reader.ReadAsync())
                            {
                                // id is read directly, while every other column is null-checked,
                                // so only id must be non-NULL for a row to map.
                                result.Add(new GalbevexRFIDInventoryItem
                                {
                                    Id           = reader.GetInt32(0),
                                    Barcode      = reader.IsDBNull(1) ? null : reader.GetString(1),
                                    Lot          = reader.IsDBNull(2) ? null : reader.GetString(2),
                                    DueDate      = reader.IsDBNull(3) ? null : reader.GetString(3),
                                    Rfid         = reader.IsDBNull(4) ? null : reader.GetString(4),
                                    ProductCode  = reader.IsDBNull(5) ? null : reader.GetString(5),
                                    ProductName  = reader.IsDBNull(6) ? null : reader.GetString(6),
                                    IdProduct    = reader.IsDBNull(7) ? (int?)null : reader.GetInt32(7),
                                    DueDateDt    = reader.IsDBNull(8) ? (DateTime?)null : reader.GetDateTime(8),
                                    IdCabinet    = reader.IsDBNull(9) ? (int?)null : reader.GetInt32(9),
                                });
                            }
                        }
                    }
                }

                // ASP.NET Core serializes the list as JSON with the property names of
                // GalbevexRFIDInventoryItem.
                return Ok(result);
            }
            catch (Exception ex)
            {
                // As in the other actions, the exception message is sent back to the caller with
                // the 500 status.
                SharedFunctions.LogEvent(
                    SharedFunctions.GetCurrentMethod(),
                    "GalbevexRFIDInventory GetByCabinet error: " + ex.Message,
                    SharedMethods.CommonVariables.Instance.ProgramVersion,
                    Serilog.Events.LogEventLevel.Error,
                    ex);
                return StatusCode(500, ex.Message);
            }
        }

        /// <summary>
        /// One row of galbevex_rfid_inventory as returned by GetByCabinet; properties follow the
        /// SELECT column order.
        /// </summary>
        public class GalbevexRFIDInventoryItem
        {
            public int Id { get; set; }
            public string Barcode { get; set; }
            public string Lot { get; set; }
            /// <summary>
            /// Holds the raw string column, kept separate from the typed DueDateDt read from
            /// due_date_dt.
            /// </summary>
            public string DueDate { get; set; }
            public string Rfid { get; set; }
            public string ProductCode { get; set; }
            public string ProductName { get; set; }
            public int? IdProduct { get; set; }
            public DateTime? DueDateDt { get; set; }
            /// <summary>
            /// Nullable because the column is null-checked, though the query filters on it.
            /// </summary>
            public int? IdCabinet { get; set; }
        }

        /// <summary>
        /// The id and full name of the worker matched by GetWorkerByNFC.
        /// </summary>
        public class WorkerNFCResult
        {
            public int Id { get; set; }
            public string FullName { get; set; }
        }
    }
}
