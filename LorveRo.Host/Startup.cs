/*
 * An OWIN startup that hosts ASP.NET Web API with CORS enabled. It routes
 * api/{controller}/{action}/{id}, so the action name comes from the URL and id may be left out.
 */
using System.Web.Http;
using Owin;

namespace LorveRo.Host
{
    public class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            HttpConfiguration config = new HttpConfiguration();
            config.EnableCors();
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional });
            app.UseWebApi(config);
        }
    }
}
