using TrackIS.SharedMethods;

namespace TrackIS.Service.Net.Communication
{
    /// <summary>This attribute is used so that we can reject the use of swagger gui 
    /// for the methods that are not yet verified or for the methods that will not be used.
    /// It is primarily used for methods in the Controllers folder</summary>
    public partial class HideInSwaggerAttribute : System.Attribute
    {

    }
}
