using System;
using System.Threading;
using System.Web.Http;
using Microsoft.Owin.Hosting;
using Owin;

namespace CounterpointWebhookHost
{
    /// <summary>
    /// Example web host of the framework's webhook controller: Web API on the OWIN HttpListener,
    /// bound to 127.0.0.1 on the port given. `mono CounterpointWebhookHost.exe PORT`; stop it with kill.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (Start(int.Parse(args[0])))
            {
                Console.WriteLine($"Webhooks listening on http://127.0.0.1:{args[0]}/api/webhooks/");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public static IDisposable Start(int port) => WebApp.Start($"http://127.0.0.1:{port}/", app =>
        {
            var config = new HttpConfiguration();
            config.MapHttpAttributeRoutes();
            app.UseWebApi(config);
        });
    }
}
