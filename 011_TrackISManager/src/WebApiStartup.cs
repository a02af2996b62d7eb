using Owin;
using System.Web.Http;

namespace TrackIS.Manager
{
    /// <summary>
    /// The manager's REST host for the service's callbacks.
    /// </summary>
    public class WebApiStartup
    {
        public void Configuration(IAppBuilder appBuilder)
        {
            HttpConfiguration config = new HttpConfiguration();

            // Routes are "TrackIS_Manager/{controller}/{action}/{id}", with action and id
            // optional, so the action is chosen by verb where the URL names none.
            config.Routes.MapHttpRoute(
                name: "TrackIS_Manager_API",
                routeTemplate: "TrackIS_Manager/{controller}/{action}/{id}",
                defaults: new { action = RouteParameter.Optional, id = RouteParameter.Optional }
            );

            // The shared classes the service posts (ReaderState) are [Serializable]; they bind by
            // their public properties, as the service writes them, not by backing fields.
            var resolver = new Newtonsoft.Json.Serialization.DefaultContractResolver { IgnoreSerializableAttribute = true };
            config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = resolver;

            appBuilder.UseWebApi(config);
        }
    }
}
