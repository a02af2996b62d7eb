using System;
using System.Collections.Generic;
using System.Linq;
using Swashbuckle.AspNetCore.SwaggerGen;
using Microsoft.OpenApi.Models;
using Microsoft.AspNetCore.Mvc.ApiExplorer;
using TrackIS.SharedMethods;

namespace TrackIS.Service.Net.Communication
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public partial class HideInSwaggerAttribute : Attribute
    {
    }

    public class HideInSwaggerDocumentFilter : IDocumentFilter
    {
        public void Apply(OpenApiDocument swaggerDoc, DocumentFilterContext context)
        {
            // Controllers on this list stay documented even when their actions carry
            // HideInSwagger.
            var allowedControllers = CommonVariables.Instance.SwaggerSettings.allowedControllers.AllowedSwaggerControllers;

            // dobimo iz endpointa /api so še zmeraj na voljo
            var excludedPaths = context.ApiDescriptions
                .Where(apiDesc => apiDesc.CustomAttributes().OfType<HideInSwaggerAttribute>().Any())
                .Select(apiDesc => "/" + apiDesc.RelativePath)
                .ToList();

            // zakomentiraj vrstico spodaj ce ti slucajno preseda se nabor PLCxyz (če pa so le te exposane na /api) zato da jih tudi slučajno ne odstranimo
            excludedPaths = excludedPaths.Where(path => !(allowedControllers.Any(controller => path.Contains("/" + controller, StringComparison.InvariantCultureIgnoreCase)))).ToList();

            foreach (var path in excludedPaths)
            {
                // Hidden actions are only taken out of the document; they remain reachable through
                // the API.
                swaggerDoc.Paths.Remove(path);
            }
        }
    }
}
