using TrackIS.SharedMethods;

namespace TrackIS.Manager
{
    /// <summary>
    /// The shared IP check and licence encryption, called on the string.
    /// </summary>
    public static class StringExtensions
    {
        public static bool ValidateIPv4(this string ip) => SharedFunctions.IsValidIPv4(ip);

        public static string EncryptNumber(this string value) => SharedFunctions.EncryptNumber(value);

        public static string DecryptNumber(this string value) => SharedFunctions.DecryptNumber(value);
    }
}
