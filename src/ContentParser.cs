/*
 * Turns stored article content into HtmlString output in one of several ways: raw HTML with
 * app-relative URLs resolved, encoded plain text, Markdown through CmsMarkdownHelper, a rendered
 * partial view, or BBCode through BBCodeProgressiveParser. The parser is built around one
 * IHtmlHelper whose request context and services the formats draw on.
 */
using AngleSharp.Html.Parser;

using System;
using System.Linq;
using System.Net;

using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;

using AngleSharp.Html.Dom;
using AngleSharp.Dom;
using QuaraNo.Cms.BBCode;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.MarkdownParser;
using QuaraNo.Cms.Nodes;

namespace QuaraNo.Cms.Html
{
  public class ContentParser
  {
    public bool FirstParagraphOnly { get; set; }

    public ContentParser(IHtmlHelper htmlHelper)
    {
      this.HtmlHelper = htmlHelper;
    }

    public virtual IHtmlHelper HtmlHelper { get; private set; }

    /// <summary>
    /// Rewrites each element carrying the attribute whose value starts with "~" by resolving it
    /// through IUrlHelper.Content, so "~/img/a.png" becomes a path under the app's base path;
    /// absolute and plain relative values are left as they are.
    /// </summary>
    protected virtual void HandleUrlsInHtml(IHtmlDocument document, string attributeName, IUrlHelper urlHelper)
    {
      var elements = document.All.Where(m => m.HasAttribute(attributeName));
      foreach(var element in elements) {
        var href = element.GetAttribute(attributeName);
        if(href!=null && href.StartsWith("~")) {
          element.SetAttribute(attributeName, urlHelper.Content(href));
        }
      }
    }

    public virtual HtmlString ParseHtml(CmsRequestContext requestContext, string html, uint? fkNode)
    {
      var urlHelper = requestContext.UrlHelper();
      return new HtmlString(FixUrlsInHtml(urlHelper, html));
    }

    public virtual string FixUrlsInHtml(IUrlHelper urlHelper, string html)
    {
      var parser = new HtmlParser();
      // A null input parses as an empty document, and because AngleSharp wraps fragments in html
      // and body elements, only the body's inner HTML is returned.
      var document = parser.ParseDocument(html ?? String.Empty);
      HandleUrlsInHtml(document, "href", urlHelper);
      HandleUrlsInHtml(document, "src", urlHelper);
      return document.Body?.InnerHtml;
    }

    public virtual HtmlString ParseText(string text)
    {
      return new HtmlString(WebUtility.HtmlEncode(text));
    }

    /// <summary>
    /// Passes the view model's node id as fkNode, or null when the model or its node is missing;
    /// the object overload always passes null.
    /// </summary>
    public virtual HtmlString ParseMarkdown(string markdown, ViewNodeModel model)
    {
      return this.ParseMarkdown(this.HtmlHelper, model, markdown, model?.Node?.Id);
    }

    public virtual HtmlString ParseMarkdown(string markdown, object model)
    {
      return this.ParseMarkdown(this.HtmlHelper, model, markdown, null);
    }

    public virtual HtmlString ParseMarkdown(IHtmlHelper htmlHelper, object model, string markdown, uint? fkNode)
    {
      var markdownCms = htmlHelper.GetService<CmsMarkdownHelper>();
      return new HtmlString(markdownCms.Parse(htmlHelper, htmlHelper.RequestContext(), model, markdown, fkNode));
    }

    public virtual HtmlString ParsePartialView(string partialView, object model)
    {
      // Blocks on the async partial render and writes its content into a string so it can be
      // returned as one HtmlString.
      var writer = new System.IO.StringWriter();
      this.HtmlHelper.PartialAsync(partialView, model, this.HtmlHelper.ViewData).Result.WriteTo(writer, System.Text.Encodings.Web.HtmlEncoder.Default);
      return new HtmlString(writer.ToString());
    }

    /// <summary>
    /// Builds the context shared by both BBCode tag sets: links stay relative, paragraphs are
    /// created, and FirstParagraphOnly is copied in here, so it must be set before this runs.
    /// </summary>
    public virtual BBCode.TagSets.CmsTagset.BBCodeCmsContext CreateBBCodeContext(uint? fkNode, ArticleModel articleModel)
    {
      return new BBCode.TagSets.CmsTagset.BBCodeCmsContext() {
        FkNode = fkNode,
        HtmlHelper = this.HtmlHelper,
        RequestContext = this.HtmlHelper.RequestContext(),
        AbsoluteUrls = false, //write as relative, not with absolute urls
        FirstBlockElementOnly = this.FirstParagraphOnly,
        CreateParagraphs = true,
        AbsoluteUrlTarget = true
      };
    }

    /// <summary>
    /// The "cms" and "default" keys select different tag configurations from the shared container,
    /// which decides which BBCode tags are recognised.
    /// </summary>
    public virtual HtmlString ParseBBCodeCms(string article, uint? fkNode, ArticleModel model)
    {
      return this.ParseBBCode(BBCodeConfigurationContainer.Instance["cms"], this.CreateBBCodeContext(fkNode, model), article);
    }

    public virtual HtmlString ParseBBCode(string article, uint? fkNode, ArticleModel model)
    {
      return this.ParseBBCode(BBCodeConfigurationContainer.Instance["default"], this.CreateBBCodeContext(fkNode, model), article);
    }

    public virtual HtmlString ParseBBCode(BBCodeParserConfiguration tagSet, BBCode.TagSets.CmsTagset.BBCodeCmsContext bbcodeContext, string article)
    {
      var parser = new BBCodeProgressiveParser();

      return new HtmlString(parser.Parse(article.AsSpan(), tagSet, bbcodeContext));
    }
  }
}
