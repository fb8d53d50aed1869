/*
 * Hosts the example site in-process for the tests and offers ways to fetch and inspect its output.
 * One shared factory serves most tests, and WithSetting and WithEditor derive variant hosts from
 * it. Page sends a GET for the root through whichever host it is given, optionally with a consent
 * cookie. Helper builds an html helper outside any real request by faking an HTTP context and a
 * view context from a fresh service scope. Element and Head cut pieces out of the fetched HTML for
 * the assertions.
 */
using System.Security.Claims;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;

namespace QuaraNo.Cms.Html.Tests
{
    /// <summary>The example site, run in-process, and what the tests read of it.</summary>
    public static class Site
    {
        /// <summary>
        /// Static and shared, so tests reuse one running host; each WithWebHostBuilder variant is a
        /// separate factory with its own host.
        /// </summary>
        public static readonly WebApplicationFactory<Program> Factory = new WebApplicationFactory<Program>();

        public static WebApplicationFactory<Program> WithSetting(string key, string value) =>
            Factory.WithWebHostBuilder(builder => builder.UseSetting(key, value));

        public static WebApplicationFactory<Program> WithEditor() =>
            Factory.WithWebHostBuilder(builder => builder.ConfigureServices(services => services.AddSingleton<IStartupFilter, EditorUser>()));

        /// <summary>
        /// A null factory means the shared default host. The cookie value is URL-escaped under the
        /// name CookieAccept, and a non-success status throws before any body is read.
        /// </summary>
        public static async Task<string> Page(WebApplicationFactory<Program> factory = null, string cookie = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "/");
            if (cookie != null)
                request.Headers.Add("Cookie", "CookieAccept=" + Uri.EscapeDataString(cookie));
            var response = await (factory ?? Factory).CreateClient().SendAsync(request);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>The inner HTML of the first element with this id.</summary>
        public static string Element(string page, string id) =>
            Regex.Match(page, "<(\\w+) id=\"" + id + "\">(.*?)</\\1>", RegexOptions.Singleline).Groups[2].Value;

        /// <summary>
        /// Returns everything before the closing head tag; a page without one makes IndexOf return
        /// -1 and Substring throw.
        /// </summary>
        public static string Head(string page) => page.Substring(0, page.IndexOf("</head>"));

        /// <summary>An html helper of the site for one request, as a view has it.</summary>
        public static IHtmlHelper Helper()
        {
            // Each call opens a new scope, so scoped services are separate for every helper.
            var services = Factory.Services.CreateScope().ServiceProvider;
            var http = new DefaultHttpContext { RequestServices = services };
            http.Request.Scheme = "http";
            http.Request.Host = new HostString("localhost");
            // The accessor is pointed at the fake context so services that read the current
            // request see it.
            services.GetRequiredService<IHttpContextAccessor>().HttpContext = http;
            // The helper cannot render until it is contextualized; here it gets no real view,
            // empty view data and a writer that discards output.
            var helper = services.GetRequiredService<IHtmlHelper>();
            ((IViewContextAware)helper).Contextualize(new ViewContext(
                new ActionContext(http, new RouteData(), new ActionDescriptor()), new NoView(),
                new ViewDataDictionary(new EmptyModelMetadataProvider(), new ModelStateDictionary()),
                services.GetRequiredService<ITempDataDictionaryFactory>().GetTempData(http), TextWriter.Null, new HtmlHelperOptions()));
            return helper;
        }

        /// <summary>
        /// A view with an empty path that renders nothing, existing only to satisfy the view
        /// context constructor.
        /// </summary>
        class NoView : IView
        {
            public string Path => "";
            public Task RenderAsync(ViewContext context) => Task.CompletedTask;
        }

        /// <summary>
        /// Registered as a startup filter, so its middleware is added ahead of the site's own
        /// pipeline and every request gets a principal in the Editor role.
        /// </summary>
        class EditorUser : IStartupFilter
        {
            public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next) => app =>
            {
                app.Use((context, nextMiddleware) =>
                {
                    // A non-empty authentication type makes the identity count as authenticated.
                    context.User = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Role, "Editor") }, "Test"));
                    return nextMiddleware(context);
                });
                // The site's own pipeline is added after the role middleware, so authorization
                // there already sees the user.
                next(app);
            };
        }
    }
}
