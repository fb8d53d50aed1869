using System;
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
        return new HtmlString(String.Format("<a href=\"javascript:void(0);\" onclick=\"document.location.href='mail' + 'to:' + '{0}' + '@' + '{1}';\">{0}<span style=\"display:none;\">&nbsp;</span>@<span style =\"display:none;\">&nbsp;</span>{1}</a>", arrEmail[0], arrEmail[1]));
      return new HtmlString(emailAddr);
    }
  }
}
