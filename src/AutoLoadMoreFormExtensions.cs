/*
 * Two IHtmlHelper extensions that register the auto-load-more client script and return an
 * AutoLoadMoreForm<M> whose jQuerySelector is a JavaScript expression, built either from a CSS
 * selector string or from a Razor template.
 */
using System;
namespace QuaraNo.Cms.Html
{
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Newtonsoft.Json;

    public static class AutoLoadMoreFormExtensions
    {
        /// <summary>
        /// A null selector falls back to "ul.overview", giving the expression $("ul.overview"); the
        /// selector is inserted as is.
        /// </summary>
        public static AutoLoadMoreForm<M> AutoLoadMoreForm<M>(this IHtmlHelper html, string selector) where M : new()
        {
            html.RequiresScript(eClientScript.Cms_Part_AutoLoadMore);
            return new AutoLoadMoreForm<M>(html)
            {
                jQuerySelector = new JavascriptExpressionModel { Expression = $"$(\"{selector ?? "ul.overview"}\")" }
            };
        }
        public static AutoLoadMoreForm<M> AutoLoadMoreForm<M>(this IHtmlHelper html, Func<object, Microsoft.AspNetCore.Mvc.Razor.HelperResult> script) where M : new()
        {
            html.RequiresScript(eClientScript.Cms_Part_AutoLoadMore);
            return new AutoLoadMoreForm<M>(html)
            {
                jQuerySelector = JavascriptExpressionModel.Create(script)
            };
        }
    }
}
