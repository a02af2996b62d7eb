/*
 * Key/value string pair, set through the constructor and still settable afterwards.
 */
namespace TrackIS.SharedProperties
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
