// Stand-in for the CMS platform (QuaraNo.Cms): the per-request context, the hooks the host calls
// and the small string and collection helpers. Called members only.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Cookies.AcceptCookie;
using QuaraNo.Cms.CSP;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Requests;

namespace QuaraNo.Cms
{
    /// <summary>The host's domain setting.</summary>
    public class CmsDomain
    {
        public bool CSPEnabled { get; set; }
    }

    /// <summary>
    /// One per request, created by the host from the HttpContext; the host settings come from the
    /// request's services.
    /// </summary>
    public class CmsRequestContext
    {
        readonly HttpContext httpContext;
        readonly Dictionary<Type, object> storage = new Dictionary<Type, object>();

        public CmsRequestContext(HttpContext httpContext)
        {
            this.httpContext = httpContext;
        }

        public IServiceProvider Services => httpContext.RequestServices;

        public CmsDomain Domain => Services.GetService<CmsDomain>();

        public T Storage<T>(Func<T> create)
        {
            if (!storage.TryGetValue(typeof(T), out var value))
                storage[typeof(T)] = value = create();
            return (T)value;
        }

        public T Storage<T>() => storage.TryGetValue(typeof(T), out var value) ? (T)value : default;

        public SiteOwnerModel SiteOwner() => Services.GetService<SiteOwnerModel>();

        public CmsApplicationInfo ApplicationInfo() => Services.GetService<CmsApplicationInfo>();

        public CmsViewHelper ViewHelper() => Storage(() => new CmsViewHelper());

        public ContentSecurityPolicyDirective ContentSecurityPolicy() => Storage(() => new ContentSecurityPolicyDirective());

        public IUrlHelper UrlHelper() => Storage(() => Services.GetRequiredService<IUrlHelperFactory>()
            .GetUrlHelper(new ActionContext(httpContext, httpContext.GetRouteData(), new ActionDescriptor())));

        /// <summary>
        /// The consent the page script stored in the CookieAccept cookie, such as
        /// {"v":1,"A":false,"AS":["fb_pixel_accept"]}: set once a version is there, A disables analytics.
        /// </summary>
        public CmsAcceptCookieModel CookieSettings()
        {
            var cookie = httpContext.Request.Cookies["CookieAccept"];
            var settings = cookie.IsEmpty() ? null : JObject.Parse(cookie);
            return new CmsAcceptCookieModel
            {
                Set = settings?["v"] != null,
                DisableAnalytics = settings?.Value<bool?>("A") == true
            };
        }

        /// <summary>
        /// The action's name and whether the current user may call it, from [AllowAnonymous] and
        /// [Authorize(Roles = …)] on the controller and the action.
        /// </summary>
        public Dictionary<string, bool> GetAuthorizations<C>(Expression<Action<C>> action)
        {
            var method = ((MethodCallExpression)action.Body).Method;
            var user = httpContext.User;
            var allowed = typeof(C).IsDefined(typeof(AllowAnonymousAttribute), true)
                || method.IsDefined(typeof(AllowAnonymousAttribute), true)
                || typeof(C).GetCustomAttributes<AuthorizeAttribute>(true).Concat(method.GetCustomAttributes<AuthorizeAttribute>(true))
                    .All(a => user.Identity?.IsAuthenticated == true
                        && (a.Roles.IsEmpty() || a.Roles.Split(',').Any(role => user.IsInRole(role.Trim()))));
            return new Dictionary<string, bool> { [method.Name] = allowed };
        }
    }

    public interface ICmsConfigureServices
    {
        void ConfigureServices(IServiceCollection services);
    }

    public interface ICmsConfigureViewHelperRenderEndOfHead
    {
        IHtmlContent RenderEndOfHead(IHtmlHelper htmlHelper, CmsRequestContext requestContext, ViewNodeModel model);
    }

    public static class CmsExtensions
    {
        public static bool IsEmpty(this string value) => string.IsNullOrEmpty(value);

        public static bool IsEmpty<T>(this IEnumerable<T> items) => items == null || !items.Any();

        /// <summary>The text up to the first line break.</summary>
        public static string FirstLine(this string value)
        {
            var end = value?.IndexOfAny(new[] { '\r', '\n' }) ?? -1;
            return end < 0 ? value : value.Substring(0, end);
        }
    }
}
