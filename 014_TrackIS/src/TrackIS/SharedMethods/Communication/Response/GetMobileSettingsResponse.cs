/*
 * Response holding one mobile setting value and its optional setting option id.
 */
namespace TrackIS.SharedMethods.Communication.Response
{
    public class GetMobileSettingsResponse
    {
        public int? mobile_setting_option_id { get; set; }
        public string setting_value { get; set; }
    }
}
