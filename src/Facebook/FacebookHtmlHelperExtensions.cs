/*
 * Renders a Facebook like-button iframe for a URL. The plugin address is built as a
 * protocol-relative query string with the URL-encoded target, a fixed layout, a 100 by 24 size and
 * the light scheme, and is then passed with the other attributes to SimpleXmlTagGenerator to
 * produce the iframe tag.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;

using QuaraNo.Common.Extensions;


namespace QuaraNo.Cms.Html.Facebook
{
  public static class FacebookHtmlHelperExtensions
  {
    public static HtmlString FacebookLikeButton(this IHtmlHelper htmlHelper, string url)
    {
      StringBuilder src = new StringBuilder()
        .Append("//www.facebook.com/plugins/like.php?")
        .AppendFormat("href={0}", WebUtility.UrlEncode(url))
        .Append("&send=false")
        .AppendFormat("&layout=button_count")
        .Append("&show_faces=false")
        .AppendFormat("&width={0}", 100)
        .Append("&action=like")
        .Append("&colorscheme=light")
        .AppendFormat("&height={0}", 24);

      Dictionary<string, string> attributes = new Dictionary<string, string>();
      attributes.Add("src", src.ToString());
      attributes.Add("scrolling", "no");
      attributes.Add("frameborder", "0");
      attributes.Add("class", "FBLikeButton");

      // The markup is wrapped as HtmlString, so Razor writes it without encoding it again.
      var html = SimpleXmlTagGenerator.Create("iframe", attributes);
      return new HtmlString(html);
    }
  }
}
