/*
 * Renders the opening part of an article as HtmlString by picking a ContentParser method from the
 * article's format. Text, markdown and partial-view articles are cut to their first line before
 * parsing, BBCode articles are passed whole with a context flagged for the first block element,
 * and HTML articles are passed whole with the request context.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc.Rendering;
using QuaraNo.Cms.BBCode.TagSets;
using QuaraNo.Cms.Html;
using QuaraNo.Cms.Nodes;

namespace QuaraNo.Cms
{
    /// <summary>
    /// Extensions for the ArticleModel
    /// </summary>
    public static class ArticleModelExtensions
    {
        /// <summary>
        /// Returns the content of the model
        /// FirstParagraph block
        /// </summary>
        public static HtmlString FirstParagraph(this ArticleModel model, IHtmlHelper htmlHelper)
        {
            Html.ContentParser parser = new Html.ContentParser(htmlHelper);

            // GetValueOrDefault turns a null format into the enum's default value, which then
            // takes whichever case matches it.
            switch (model.ArticleFormat.GetValueOrDefault())
            {
                case Entities.eNodeArticleFormat.HTML:
                    return parser.ParseHtml(htmlHelper.RequestContext(), model.Article, model.Id);

                case Entities.eNodeArticleFormat.TEXT:
                    return parser.ParseText(model.Article.FirstLine());

                case Entities.eNodeArticleFormat.MARKDOWN:
                    return parser.ParseMarkdown(model.Article.FirstLine(), model.Id);

                case Entities.eNodeArticleFormat.PARTIALVIEW:
                    return parser.ParsePartialView(model.Article.FirstLine(), model);

                case Entities.eNodeArticleFormat.CMSBBCODE:
                    var cmsTagSetContext = parser.CreateBBCodeContext(model.Id, model);
                    // The flag is set on the context before ParseBBCode, which receives the whole
                    // article rather than its first line; the two BBCode cases differ only in the
                    // configuration name, cms or default.
                    cmsTagSetContext.FirstBlockElementOnly = true;
                    return parser.ParseBBCode(Cms.BBCode.BBCodeConfigurationContainer.Instance["cms"], cmsTagSetContext, model.Article);

                case Entities.eNodeArticleFormat.BBCODE:
                    var defaultTagSetContext = parser.CreateBBCodeContext(model.Id, model);
                    defaultTagSetContext.FirstBlockElementOnly = true;
                    return parser.ParseBBCode(Cms.BBCode.BBCodeConfigurationContainer.Instance["default"], defaultTagSetContext, model.Article);

                default:
                    // Any other format, including enum values with no case here, throws
                    // NotImplementedException rather than returning empty content.
                    throw new NotImplementedException("Articleformat is not implemented at the moment");
            }
        }
    }
}
