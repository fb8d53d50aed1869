/*
 * Looks up, through the request context, the authorizations for the controller action given as an
 * expression, and serializes them into an HtmlString for use in a view.
 */
using System;
using System.Linq.Expressions;

using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;

using Newtonsoft.Json;

using QuaraNo.Cms.Html;

namespace QuaraNo.Cms.Html
{
  public static class HtmlRequestContextAuthorizationExtensions
  {
    public static HtmlString GetAuthorizations<T>(this IHtmlHelper htmlHelper, Expression<Action<T>> action) where T : Controller
    {
        var authorizations = htmlHelper.RequestContext().GetAuthorizations(action);
        return htmlHelper.Serialize(authorizations);
    }
  }
}
