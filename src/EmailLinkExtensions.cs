/*
 * Renders an e-mail address as a link that is assembled in the browser on click, so no mailto
 * address appears as a whole in the markup.
 */
using System;
using System.Net;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;



namespace QuaraNo.Cms.Html
{
  public static class EmailLinkExtensions
  {
    public static HtmlString EmailLink(this IHtmlHelper html, string emailAddr)
    {
      var arrEmail = emailAddr.Split('@');
      if (arrEmail != null && arrEmail.Length == 2)
        return new HtmlString(String.Format("<a href=\"javascript:void(0);\" onclick=\"document.location.href='mail' + 'to:' + '{2}' + '@' + '{3}';\">{0}<span style=\"display:none;\">&nbsp;</span>@<span style =\"display:none;\">&nbsp;</span>{1}</a>", WebUtility.HtmlEncode(arrEmail[0]), WebUtility.HtmlEncode(arrEmail[1]), JavaScriptEncoder.Default.Encode(arrEmail[0]), JavaScriptEncoder.Default.Encode(arrEmail[1])));
      return new HtmlString(WebUtility.HtmlEncode(emailAddr));
    }
  }
}
