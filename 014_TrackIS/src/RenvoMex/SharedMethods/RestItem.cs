/*
 * Pairs a string key with a string value; both stay settable after construction.
 */
namespace TrackIS.SharedMethods
{
    public class RestItem
    {
        public RestItem(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }
        public string Value { get; set; }
    }
}
