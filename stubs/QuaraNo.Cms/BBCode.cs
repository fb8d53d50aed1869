// Stand-in for the CMS platform's BBCode engine (QuaraNo.Cms.BBCode, .TagSets): a small parser
// with the tag sets "default" ([b] [i] [u] [url]) and "cms" (those and [img]).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Mvc.Rendering;
using QuaraNo.Cms.BBCode.TagSets;

namespace QuaraNo.Cms.BBCode
{
    /// <summary>The tags a parse knows: each writes its HTML from the argument, the raw content and the content's HTML.</summary>
    public class BBCodeParserConfiguration
    {
        public delegate string Tag(string argument, string content, string contentHtml, CmsTagset.BBCodeCmsContext context);

        internal Dictionary<string, Tag> Tags { get; } = new Dictionary<string, Tag>();
    }

    public class BBCodeConfigurationContainer
    {
        public static BBCodeConfigurationContainer Instance { get; } = new BBCodeConfigurationContainer();

        readonly Dictionary<string, BBCodeParserConfiguration> configurations = new Dictionary<string, BBCodeParserConfiguration>
        {
            ["default"] = CmsTagset.Default(),
            ["cms"] = CmsTagset.Cms()
        };

        public BBCodeParserConfiguration this[string name] => configurations[name];
    }

    public class BBCodeProgressiveParser
    {
        static readonly Regex BlockSeparator = new Regex(@"\r?\n[ \t]*\r?\n\s*");
        static readonly Regex Element = new Regex(@"\[(\w+)(?:=([^\]]*))?\](.*?)\[/\1\]", RegexOptions.Singleline | RegexOptions.IgnoreCase);

        /// <summary>Text is HTML-encoded, known tags become HTML, an unknown tag stays as text.</summary>
        public string Parse(ReadOnlySpan<char> text, BBCodeParserConfiguration configuration, CmsTagset.BBCodeCmsContext context)
        {
            IEnumerable<string> blocks = BlockSeparator.Split(text.ToString().Trim());
            if (context.FirstBlockElementOnly)
                blocks = blocks.Take(1);
            var html = blocks.Select(block => ParseInline(block, configuration, context));
            return context.CreateParagraphs ? string.Concat(html.Select(block => "<p>" + block + "</p>")) : string.Join("\n\n", html);
        }

        static string ParseInline(string text, BBCodeParserConfiguration configuration, CmsTagset.BBCodeCmsContext context)
        {
            var html = new StringBuilder();
            var position = 0;
            foreach (Match element in Element.Matches(text))
            {
                var content = element.Groups[3];
                var contentHtml = ParseInline(content.Value, configuration, context);
                html.Append(WebUtility.HtmlEncode(text.Substring(position, element.Index - position)));
                if (configuration.Tags.TryGetValue(element.Groups[1].Value.ToLowerInvariant(), out var tag))
                    html.Append(tag(element.Groups[2].Success ? element.Groups[2].Value : null, content.Value, contentHtml, context));
                else
                    html.Append(WebUtility.HtmlEncode(text.Substring(element.Index, content.Index - element.Index)))
                        .Append(contentHtml)
                        .Append(WebUtility.HtmlEncode(text.Substring(content.Index + content.Length, element.Index + element.Length - content.Index - content.Length)));
                position = element.Index + element.Length;
            }
            return html.Append(WebUtility.HtmlEncode(text.Substring(position))).ToString();
        }
    }
}

namespace QuaraNo.Cms.BBCode.TagSets
{
    public class CmsTagset
    {
        public class BBCodeCmsContext
        {
            public uint? FkNode { get; set; }
            public IHtmlHelper HtmlHelper { get; set; }
            public CmsRequestContext RequestContext { get; set; }
            /// <summary>"~/" links get the request's scheme and host.</summary>
            public bool AbsoluteUrls { get; set; }
            public bool FirstBlockElementOnly { get; set; }
            /// <summary>Blocks split by a blank line are wrapped in &lt;p&gt;.</summary>
            public bool CreateParagraphs { get; set; }
            /// <summary>Links to other sites open in a new window.</summary>
            public bool AbsoluteUrlTarget { get; set; }
        }

        internal static BBCodeParserConfiguration Default()
        {
            var configuration = new BBCodeParserConfiguration();
            configuration.Tags["b"] = (argument, content, html, context) => "<strong>" + html + "</strong>";
            configuration.Tags["i"] = (argument, content, html, context) => "<em>" + html + "</em>";
            configuration.Tags["u"] = (argument, content, html, context) => "<u>" + html + "</u>";
            configuration.Tags["url"] = (argument, content, html, context) => Link(argument ?? content, html, context);
            return configuration;
        }

        internal static BBCodeParserConfiguration Cms()
        {
            var configuration = Default();
            configuration.Tags["img"] = (argument, content, html, context) =>
                "<img src=\"" + WebUtility.HtmlEncode(ResolveUrl(content.Trim(), context)) + "\" alt=\"\" />";
            return configuration;
        }

        static string ResolveUrl(string url, BBCodeCmsContext context)
        {
            if (!url.StartsWith("~/"))
                return url;
            var path = context.RequestContext.UrlHelper().Content(url);
            var request = context.HtmlHelper.ViewContext.HttpContext.Request;
            return context.AbsoluteUrls ? request.Scheme + "://" + request.Host + path : path;
        }

        static string Link(string url, string html, BBCodeCmsContext context)
        {
            var href = ResolveUrl(url.Trim(), context);
            var otherSite = context.AbsoluteUrlTarget
                && Uri.TryCreate(href, UriKind.Absolute, out var uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                && uri.Authority != context.HtmlHelper.ViewContext.HttpContext.Request.Host.Value;
            return "<a href=\"" + WebUtility.HtmlEncode(href) + "\"" + (otherSite ? " target=\"_blank\"" : "") + ">" + html + "</a>";
        }
    }
}
