// Stand-in for the OWIN self-host the manager uses (Owin.IAppBuilder, UseWebApi from the Web API OWIN adapter,
// Microsoft.Owin.Hosting.WebApp.Start). The startup's HttpConfiguration is served by Web API's own HttpServer
// behind an HttpListener; empty path segments ("http://host:port//TrackIS_Manager/...") are collapsed first.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace Owin
{
    public interface IAppBuilder
    {
    }

    public static class WebApiAppBuilderExtensions
    {
        /// <summary>
        /// Unlike the Web API OWIN adapter, which adds a middleware to the pipeline on each call,
        /// this stub only stores the configuration on the builder, so a later call replaces an
        /// earlier one, and a builder not created by WebApp.Start makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public static IAppBuilder UseWebApi(this IAppBuilder builder, HttpConfiguration configuration)
        {
            ((Microsoft.Owin.Hosting.WebApp.AppBuilder)builder).Configuration = configuration;
            return builder;
        }
    }
}

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        internal class AppBuilder : global::Owin.IAppBuilder
        {
            public HttpConfiguration Configuration;
        }

        /// <summary>Runs TStartup.Configuration(IAppBuilder) and listens on url until the result is disposed.</summary>
        public static IDisposable Start<TStartup>(string url)
        {
            AppBuilder builder = new AppBuilder();
            object startup = Activator.CreateInstance(typeof(TStartup), true);
            typeof(TStartup).GetMethod("Configuration", new[] { typeof(global::Owin.IAppBuilder) }).Invoke(startup, new object[] { builder });
            return new Host(url.EndsWith("/") ? url : url + "/", builder.Configuration ?? new HttpConfiguration());
        }

        private sealed class Host : IDisposable
        {
            private readonly HttpListener listener = new HttpListener();
            private readonly HttpMessageInvoker invoker;

            public Host(string prefix, HttpConfiguration configuration)
            {
                invoker = new HttpMessageInvoker(new HttpServer(configuration), true);
                listener.Prefixes.Add(prefix);
                // HttpListener on Windows reports a taken address as HttpListenerException; Mono's throws SocketException.
                try { listener.Start(); }
                catch (System.Net.Sockets.SocketException ex) { throw new HttpListenerException(ex.ErrorCode, ex.Message); }
                Task.Run(Accept);
            }

            private async Task Accept()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Serve(context));
                }
            }

            private async Task Serve(HttpListenerContext context)
            {
                HttpListenerRequest req = context.Request;
                HttpListenerResponse res = context.Response;
                try
                {
                    string path = req.RawUrl;
                    int query = path.IndexOf('?');
                    string pathOnly = query < 0 ? path : path.Substring(0, query);
                    while (pathOnly.Contains("//")) pathOnly = pathOnly.Replace("//", "/");
                    Uri uri = new Uri("http://" + (req.UserHostName ?? req.LocalEndPoint.ToString()) + pathOnly + (query < 0 ? "" : path.Substring(query)));

                    using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(req.HttpMethod), uri))
                    {
                        if (req.HasEntityBody) request.Content = new StreamContent(req.InputStream);
                        foreach (string name in req.Headers.AllKeys)
                        {
                            string[] values = req.Headers.GetValues(name);
                            if (!request.Headers.TryAddWithoutValidation(name, values))
                                request.Content?.Headers.TryAddWithoutValidation(name, values);
                        }
                        using (HttpResponseMessage response = await invoker.SendAsync(request, CancellationToken.None))
                        {
                            res.StatusCode = (int)response.StatusCode;
                            foreach (var header in response.Headers.Where(h => h.Key != "Transfer-Encoding"))
                                res.Headers.Add(header.Key, string.Join(",", header.Value));
                            if (response.Content != null)
                            {
                                byte[] body = await response.Content.ReadAsByteArrayAsync();
                                if (response.Content.Headers.ContentType != null) res.ContentType = response.Content.Headers.ContentType.ToString();
                                res.ContentLength64 = body.Length;
                                await res.OutputStream.WriteAsync(body, 0, body.Length);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Web API host: " + ex);
                    res.StatusCode = 500;
                }
                finally
                {
                    res.Close();
                }
            }

            public void Dispose()
            {
                listener.Close();
                invoker.Dispose();
            }
        }
    }
}
