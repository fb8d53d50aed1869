// Stand-in for the CMS platform's part of QuaraNo.Cms.Html: the IHtmlHelper and IUrlHelper
// extensions the library calls, its client scripts and dynamic forms. Called members only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace QuaraNo.Cms.Html
{
    public enum eClientScript
    {
        GridAutoListform,
        GridAutoListHover,
        Cms_Part_AutoLoadMore
    }

    /// <summary>A form rendered from a view, handed to the client as its HTML.</summary>
    public class DynamicFormContainer
    {
        [JsonProperty("html")]
        public string Html { get; set; }
    }

    public static class CmsHtmlHelperExtensions
    {
        public static CmsRequestContext RequestContext(this IHtmlHelper htmlHelper) => htmlHelper.GetService<CmsRequestContext>();

        public static IUrlHelper UrlHelper(this IHtmlHelper htmlHelper) => htmlHelper.RequestContext().UrlHelper();

        public static T GetService<T>(this IHtmlHelper htmlHelper) => htmlHelper.ViewContext.HttpContext.RequestServices.GetService<T>();

        public static HtmlString Serialize(this IHtmlHelper htmlHelper, object value) => new HtmlString(JsonConvert.SerializeObject(value));

        /// <summary>Records a client script the page needs for this request.</summary>
        public static void RequiresScript(this IHtmlHelper htmlHelper, eClientScript script)
        {
            htmlHelper.RequestContext().Storage(() => new HashSet<eClientScript>()).Add(script);
        }

        /// <summary>The view at path rendered with a new T as its model.</summary>
        public static DynamicFormContainer CreateDynamicFormFromView<T>(this IHtmlHelper htmlHelper, string path) where T : new()
        {
            using var writer = new StringWriter();
            htmlHelper.PartialAsync(path, new T()).GetAwaiter().GetResult().WriteTo(writer, HtmlEncoder.Default);
            return new DynamicFormContainer { Html = writer.ToString() };
        }

        public static string Action<C>(this IUrlHelper url, Expression<Action<C>> action) where C : Controller
        {
            return url.Action<C>(action, null);
        }

        /// <summary>The URL of the called action of controller C through MVC routing.</summary>
        public static string Action<C>(this IUrlHelper url, Expression<Action<C>> action, object routeValues) where C : Controller
        {
            var controller = typeof(C).Name;
            if (controller.EndsWith("Controller"))
                controller = controller.Substring(0, controller.Length - "Controller".Length);
            return url.Action(((MethodCallExpression)action.Body).Method.Name, controller, routeValues);
        }
    }
}
