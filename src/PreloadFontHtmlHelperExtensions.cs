/*
 * Collects font stylesheet URLs during a request and renders them later as preload links.
 * PreloadFonts adds each URL to a set kept in request storage and, when the domain has CSP
 * enabled, extends the font-src and style-src directives. PreloadScript reads the same set, so
 * every PreloadFonts call must run before PreloadScript renders.
 */
using System.Collections.Generic;
using System.Security;
using System.Text;

using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using QuaraNo.Cms.CSP;

namespace QuaraNo.Cms.Html
{
    public class PreloadFontContainer
    {
        public HashSet<string> PreloadUrls { get; set; }
    }

    public static class PreloadFontHtmlHelperExtensions
    {
        public static HtmlString PreloadFonts(this CmsRequestContext requestContext, string fontUrl)
        {
            // The factory gives the container an empty set, and the HashSet keeps a URL that is
            // added twice only once.
            requestContext.Storage(() => new PreloadFontContainer()
                {
                    PreloadUrls = new HashSet<string>()
                }).PreloadUrls.Add(fontUrl);

            if (requestContext != null)
            {
                if (requestContext.Domain?.CSPEnabled == true)
                {
                    var csp = requestContext.ContentSecurityPolicy();
                    if (csp != null) {
                        var fonts = csp.FontSrc ?? (csp.FontSrc = new ContentSecurityPolicy());
                        var cssStyle = csp.StyleSrc ?? (csp.StyleSrc = new ContentSecurityPolicy());
                        // The font host is allowed for both fonts and styles, since the URL is
                        // loaded as a stylesheet; when no domain can be taken from the URL, both
                        // directives fall back to unsafe-inline.
                        var domain = ContentSecurityPolicyDirective.GetDomainNameAndPort(fontUrl);
                        if (domain != null) {
                            fonts.AddDomain(domain);
                            cssStyle.AddDomain(domain);
                        } else {
                            fonts.Source = ContentSecurityPolicySource.UnsafeInline;
                            cssStyle.Source = ContentSecurityPolicySource.UnsafeInline;
                        }
                    }
                }
            }
            // Returns null so the Razor call writes nothing; the helper only records state.
            return null;
        }

        public static HtmlString PreloadFonts(this IHtmlHelper htmlHelper, string fontUrl)
        {
            var requestContext = htmlHelper.RequestContext();
            requestContext.PreloadFonts(fontUrl);
            return null;
        }

        public static HtmlString PreloadFonts(this IHtmlHelper htmlHelper, List<string> fontUrl)
        {
            foreach (var s in fontUrl)
            {
                htmlHelper.PreloadFonts(s);
            }

            return null;
        }

        /// <summary>
        /// Renders preload links for the registered font stylesheets.
        /// </summary>
        /// <param name="htmlHelper">The HTML helper.</param>
        /// <returns></returns>
        public static HtmlString PreloadScript(this IHtmlHelper htmlHelper)
        {
            StringBuilder html = new StringBuilder();

            var container = htmlHelper.RequestContext().Storage<PreloadFontContainer>();
            if (container != null && container.PreloadUrls.IsEmpty() == false) 
            {
                foreach(var url in container.PreloadUrls) {
                    // Each URL is escaped with SecurityElement.Escape, which replaces <, >, &,
                    // quotes and apostrophes, so an apostrophe in it does not end the
                    // single-quoted href.
                    html.Append($"<link rel='preload' property='stylesheet' href='{htmlHelper.Escape(url)}' type='text/css' as='style' />\n");    
                }
                
                // The script then turns every preload link into a stylesheet link, so the
                // preloaded styles are applied once the script runs.
                html.AppendLine("<script type='text/javascript'>")
                  .AppendLine("document.querySelectorAll('link[rel=preload]').forEach(function(node) { node.setAttribute('rel', 'stylesheet'); });")
                  .AppendLine("</script>");
            }
            return new HtmlString(html.ToString());
        }

        public static string Escape(this IHtmlHelper htmlHelper, string text)
        {
          return SecurityElement.Escape(text);
        }
    }
}
