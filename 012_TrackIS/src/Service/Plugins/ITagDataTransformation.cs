/*
 * Contract for plugins that turn a tag name into an object and report a transformation status.
 */
namespace TrackIS.Service.Plugins
{
    public interface ITagDataTransformation
    {
        object TransformTAGName(string TAGName);
        TransformationStatus GetStatus();
    }
}
