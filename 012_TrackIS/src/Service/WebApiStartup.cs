/*
 * Sets up the service's OWIN Web API pipeline. It maps one route with optional action and id
 * segments, registers Swagger on the same configuration, and then attaches that configuration to
 * the app.
 */
using Microsoft.Owin;
using Microsoft.Owin.Hosting;
using Owin;
using System.Web.Http;

namespace TrackIS.Service
{
    internal class WebApiStartup
    {
        public void Configuration(IAppBuilder appBuilder)
        {
            HttpConfiguration config = new HttpConfiguration();

            // For example, TrackIS_Service/Readers/Get/5 selects the Readers controller, action
            // Get, with id 5.
            config.Routes.MapHttpRoute(
                name: "TrackIS_Service_API",
                routeTemplate: "TrackIS_Service/{controller}/{action}/{id}",
                defaults: new { action = RouteParameter.Optional, id = RouteParameter.Optional }
            );

            SwaggerConfig.Register(config);

            appBuilder.UseWebApi(config);
        }
    }
}
