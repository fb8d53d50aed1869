/*
 * Gives views one entry point per kind of content, each creating a ContentParser for the current
 * IHtmlHelper. The model helpers end in the ParseViewModel overload that takes a parser, which
 * picks the parse method from the article format, while the BBCode helpers call
 * ContentParser.ParseBBCode directly and adjust AbsoluteUrls after the context is created. The
 * first-paragraph variants set FirstParagraphOnly, which ContentParser passes only to the BBCode
 * context.
 */
using System;

using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;

using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.BBCode;
using QuaraNo.Cms.BBCode.TagSets;

namespace QuaraNo.Cms.Html
{
  public static class ParseContextHtmlHelperExtensions
  {
    /// <summary>
    /// Uses the "default" BBCode configuration with relative URLs and no node.
    /// </summary>
    public static HtmlString ParseBBCodeDefault(this IHtmlHelper htmlHelper, string body)
    {
      return htmlHelper.ParseBBCode(BBCodeConfigurationContainer.Instance["default"], body, false);
    }


    public static HtmlString ParseBBCodeCms(this IHtmlHelper htmlHelper, string body)
    {
      return htmlHelper.ParseBBCodeCms(body, false);
    }

    public static HtmlString ParseBBCodeCms(this IHtmlHelper htmlHelper, string body, bool UseAbsoluteUrls)
    {
      var parser = new ContentParser(htmlHelper);
      var bbcodeContext = parser.CreateBBCodeContext(null, null);
      // This is set after CreateBBCodeContext, which always starts with relative URLs, so passing
      // true switches links to absolute form.
      bbcodeContext.AbsoluteUrls = UseAbsoluteUrls;
      return parser.ParseBBCode(BBCodeConfigurationContainer.Instance["cms"], bbcodeContext, body);
    }

    public static HtmlString ParseBBCode(this IHtmlHelper htmlHelper, BBCodeParserConfiguration bbcodes, string body, bool UseAbsoluteUrls)
    {
        var parser = new ContentParser(htmlHelper);
        var bbcodeContext = parser.CreateBBCodeContext(null, null);
        bbcodeContext.AbsoluteUrls = UseAbsoluteUrls;
        return parser.ParseBBCode(bbcodes, bbcodeContext, body);
    }
    

    /// <summary>
    /// Takes a context built by the caller as it is, so the node id, paragraph and URL settings all
    /// come from the caller.
    /// </summary>
    public static HtmlString ParseBBCode(this IHtmlHelper htmlHelper, BBCodeParserConfiguration bbcodes, string body, BBCode.TagSets.CmsTagset.BBCodeCmsContext bbcodeContext)
    {
        return new ContentParser(htmlHelper).ParseBBCode(bbcodes, bbcodeContext, body);
    }

    public static HtmlString ParseArticleModel(this IHtmlHelper htmlHelper, ArticleModel model)
    {
      // Article models pass their own Id as the node id.
      return htmlHelper.ParseViewModel(model.ArticleFormat, model.Article, model.Id, model);
    }

    public static HtmlString ParseArticleShortModel(this IHtmlHelper htmlHelper, ArticleModel model)
    {
      // Falls back to Article only when ArticleShort is null; an empty short text is parsed as
      // empty.
      return htmlHelper.ParseViewModel(model.ArticleFormat, model.ArticleShort ?? model.Article, model.Id, model);
    }

    public static HtmlString ParseViewModel(this IHtmlHelper htmlHelper, ViewNodeModel model)
    {
      ContentParser parser = new ContentParser(htmlHelper);
      return htmlHelper.ParseViewModel(model.ArticleFormat, model.Article, model.Node?.Id, model, parser);
    }

    public static HtmlString ParseFirstParagraphViewModel(this IHtmlHelper htmlHelper, ViewNodeModel model)
    {
      ContentParser parser = new ContentParser(htmlHelper);
      // This must be set before parsing, because CreateBBCodeContext copies it at parse time; the
      // HTML, text, Markdown and partial-view paths ignore it.
      parser.FirstParagraphOnly = true;
      return htmlHelper.ParseViewModel(model.ArticleFormat, model.Article, model.Node?.Id, model, parser);
    }

    public static HtmlString ParseFirstParagraphArticleModel(this IHtmlHelper htmlHelper, ArticleModel model)
    {
      ContentParser parser = new ContentParser(htmlHelper);
      parser.FirstParagraphOnly = true;
      return htmlHelper.ParseViewModel(model.ArticleFormat, model.Article, model.Id, model, parser);
    }

    /// <summary>
    /// Parses the view model.
    /// </summary>
    /// <param name="htmlHelper">The HTML helper.</param>
    /// <param name="model">The model.</param>
    /// <returns></returns>
    public static HtmlString ParseViewModel(this IHtmlHelper htmlHelper, eNodeArticleFormat? articleFormat, string article, uint? fkNode, object model)
    {
      ContentParser parser = new ContentParser(htmlHelper);
      return htmlHelper.ParseViewModel(articleFormat, article, fkNode, model, parser);
    }

    /// <summary>
    /// Parses the view model.
    /// </summary>
    /// <param name="htmlHelper">The HTML helper.</param>
    /// <param name="model">The model.</param>
    /// <returns></returns>
    [Obsolete("Dont use!", true)]
    public static HtmlString ParseViewModel(this IHtmlHelper htmlHelper, eNodeArticleFormat? articleFormat, string article, uint? fkNode, object model, BBCode.TagSets.CmsTagset.BBCodeCmsContext contextOverride)
    {
      // The overload is marked obsolete as an error, so any call to it fails to compile.
      ContentParser parser = new ContentParser(htmlHelper);
      return htmlHelper.ParseViewModel(articleFormat, article, fkNode, model, parser);
    }

    /// <summary>
    /// Parses the view model.
    /// </summary>
    /// <param name="htmlHelper">The HTML helper.</param>
    /// <param name="model">The model.</param>
    /// <returns></returns>
    public static HtmlString ParseViewModel(this IHtmlHelper htmlHelper, eNodeArticleFormat? articleFormat, string article, uint? fkNode, object model, ContentParser parser)
    {
      // A null format becomes the enum's default value before the switch, and any value without a
      // case throws NotImplementedException.
      switch (articleFormat.GetValueOrDefault())
      {
        case eNodeArticleFormat.HTML:
          return parser.ParseHtml(htmlHelper.RequestContext(), article, fkNode);

        case eNodeArticleFormat.PLAIN:
          return parser.ParseText(article);

        case eNodeArticleFormat.MARKDOWN:
          return parser.ParseMarkdown(htmlHelper, model, article, fkNode);

        case eNodeArticleFormat.CSHTML:
          // Only the first line of the article is used, as the name of the partial view, which is
          // rendered with the model.
          return parser.ParsePartialView(article.FirstLine(), model);

        case eNodeArticleFormat.BBC_DEFAULT:
          // Models that are not an ArticleModel arrive as null, because "as" returns null instead
          // of throwing.
          return parser.ParseBBCode(article, fkNode, model as ArticleModel);

        case eNodeArticleFormat.BBC_CMS:
          return parser.ParseBBCodeCms(article, fkNode, model as ArticleModel);

        default:
          throw new NotImplementedException("Article format is not implemented at the moment");
      }
    }
  }
}
