/*
 * Pairs a transformation plugin's name with its output, held as object so that any
 * JSON-serializable shape fits.
 */
namespace TrackIS.SharedMethods
{

    public class TransformationResult
    {
        string transformationPluginName;
        object transformationJson;

        public string TransformationPluginName { get => transformationPluginName; set => transformationPluginName = value; }
        public object TransformationJson { get => transformationJson; set => transformationJson = value; }

    }
}
