/*
 * Shared string constants: a service endpoint path, a log table name and a value named AES.
 */
namespace TrackIS.SharedProperties
{
    public static class Constants
    {
        public const string WCFEndpoint = "/APIServiceModel/service";
        public const string SQLLogTable = "system_log";
        public const string AES = "AES_KEY_PLACEHOLDER";
    }
}
