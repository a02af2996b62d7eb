/*
 * Internal class with only an empty parameterless constructor.
 */
using System.IO.Compression;

namespace TrackIS.Service.Net.Domain
{
    internal class UploadFileSave
    {
        public UploadFileSave()
        {

        }
    }
}
