/*
 * Inlines the HTML's style rules into style attributes with PreMailer.Net and returns only the
 * rewritten HTML from the result.
 */
using PreMailer.Net;

namespace QuaraNo.Cms.Html
{
  public class CssInlineHelper
  {
    public virtual string MoveCssInline(string html)
    {
        var results = PreMailer.Net.PreMailer.MoveCssInline(html, false, "#ignore", null, false, false, null, false, false);
        return results.Html;
    }
  }
}
