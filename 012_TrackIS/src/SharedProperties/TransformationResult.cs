/*
 * Pairs a plugin's name with the value it produced; TransformationJson is typed object, so any
 * value can be stored and consumers must cast or serialize it themselves.
 */
namespace TrackIS.SharedProperties
{
    /// <summary>
    /// Used as sting property inside TAGAnalyseResult
    /// </summary>
    public class TransformationResult
    {
        private string transformationPluginName;
        public string TransformationPluginName { get => transformationPluginName; set => transformationPluginName = value; }
        private object transformationJson;
        public object TransformationJson { get => transformationJson; set => transformationJson = value; }
    }
}
