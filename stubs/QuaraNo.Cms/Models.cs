// Stand-in for the CMS platform's entities and settings (QuaraNo.Cms.Entities, .Nodes, .Common,
// .Requests, .Cookies, .MarkdownParser): the types and members the library calls.
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using QuaraNo.Cms.Entities;

namespace QuaraNo.Cms.Entities
{
    /// <summary>HTML first, so a null format reads as HTML; the last four names are aliases.</summary>
    public enum eNodeArticleFormat
    {
        HTML = 0,
        PLAIN,
        MARKDOWN,
        CSHTML,
        BBC_DEFAULT,
        BBC_CMS,
        TEXT = PLAIN,
        PARTIALVIEW = CSHTML,
        CMSBBCODE = BBC_CMS,
        BBCODE = BBC_DEFAULT
    }

    public enum eNodeState
    {
        WRITE
    }

    public enum eNodeContentType
    {
        PAGE,
        LINK,
        BLOG,
        POINTER,
        NEWS
    }

    public class SiteOwnerModel
    {
        public string FacebookPixelId { get; set; }
    }
}

namespace QuaraNo.Cms.Nodes
{
    public class SiteNode
    {
        public uint Id { get; set; }
        public SiteNode Parent { get; set; }
        public eNodeState? State { get; set; }
        public eNodeContentType? ContentType { get; set; }
        public string Title { get; set; }
        public string TitleMenu { get; set; }
        /// <summary>An application path such as "~/news".</summary>
        public string Url { get; set; }
    }

    public static class SiteNodeUrlExtensions
    {
        public static string Action(this IUrlHelper urlHelper, SiteNode node) => urlHelper.Content(node.Url);
    }

    public class ArticleModel
    {
        public uint Id { get; set; }
        public eNodeArticleFormat? ArticleFormat { get; set; }
        public string Article { get; set; }
        public string ArticleShort { get; set; }
    }

    public class ViewNodeModel
    {
        public SiteNode Node { get; set; }
        public eNodeArticleFormat? ArticleFormat { get; set; }
        public string Article { get; set; }
    }
}

namespace QuaraNo.Cms.Common
{
    public enum CmsApplicationProfile
    {
        PRODUCTIE,
        ONTWIKKELING
    }

    public class CmsApplicationInfo
    {
        public CmsApplicationProfile ApplicationProfile { get; set; }
    }
}

namespace QuaraNo.Cms.Requests
{
    public class CmsViewHelper
    {
        public bool? DisableTracking { get; set; }
    }
}

namespace QuaraNo.Cms.Cookies
{
    public interface ICmsConfigureAcceptCookieSettings
    {
        CookieAcceptItem AcceptCookieSettings(CmsRequestContext requestContext);
    }

    public class CookieAcceptItem
    {
        public string Info { get; set; }
        public string Settings { get; set; }
    }
}

namespace QuaraNo.Cms.Cookies.AcceptCookie
{
    public class CmsAcceptCookieModel
    {
        public bool Set { get; set; }
        public bool DisableAnalytics { get; set; }
    }
}

namespace QuaraNo.Cms.MarkdownParser
{
    /// <summary>Hands Markdown to Markdig; the host registers it as a service.</summary>
    public class CmsMarkdownHelper
    {
        public string Parse(IHtmlHelper htmlHelper, CmsRequestContext requestContext, object model, string markdown, uint? fkNode)
        {
            return Markdig.Markdown.ToHtml(markdown ?? string.Empty);
        }
    }
}
