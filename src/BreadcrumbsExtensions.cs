/*
 * Builds a breadcrumb trail for a site node. GetParentList walks up the Parent chain and keeps the
 * visible ancestors in top-down order, and Breadcrumbs turns that list into an HTML list of links
 * whose URLs come from the request's URL helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using System.Text;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;

using QuaraNo.Cms.Nodes;

namespace QuaraNo.Cms.Html
{
  public static class BreadcrumbsExtensions
  {
    public static List<SiteNode> GetParentList(this SiteNode currentNode, SiteNode rootNode)
    {
        var done = new List<SiteNode>();
        var parents = new List<SiteNode>();
        var tempNode = currentNode;
        // The root test runs before each step up, so rootNode itself is still visited and can
        // appear first; with rootNode null the walk goes to the top. Example: for Home > Section >
        // Page with current Page, the result is [Home, Section], and the current node is never
        // included.
        while ((tempNode != rootNode) && ((tempNode = tempNode.Parent) != null)) {
            // Only WRITE nodes are recorded in done, so this check ends the walk when one of them
            // is reached a second time.
            if (done.Contains(tempNode)) {
                break;
            }
            if (tempNode.State == Entities.eNodeState.WRITE) {
                switch (tempNode.ContentType.Value) {
                    case Entities.eNodeContentType.PAGE:
                    case Entities.eNodeContentType.LINK:
                    case Entities.eNodeContentType.BLOG:
                    case Entities.eNodeContentType.POINTER:
                    case Entities.eNodeContentType.NEWS:
                        // Inserting at the front reverses the upward walk into top-down order.
                        parents.Insert(0, tempNode);
                        break;
                }
                done.Add(tempNode);
            }
        }
        return parents;
    }

    public static HtmlString Breadcrumbs(this IHtmlHelper htmlHelper, SiteNode currentNode)
    {
      return htmlHelper.Breadcrumbs(currentNode, null);
    }
    public static HtmlString Breadcrumbs(this IHtmlHelper htmlHelper, SiteNode currentNode, SiteNode rootNode)
    {
      if (currentNode == null) return null;
      var html = new StringBuilder();
      var actionHelper = htmlHelper.RequestContext().UrlHelper();
      var parents = currentNode.GetParentList(rootNode);
      if (parents.IsEmpty() == false) {
        html.Append("<ul class=\"breadcrumbs\">");
        foreach (var item in parents) {
          string text;
          // Blog entries show their menu title; other nodes prefer Title and fall back to
          // TitleMenu when Title is null.
          if (item.ContentType.GetValueOrDefault() == Entities.eNodeContentType.BLOG) {
            text = item.TitleMenu;
          } else {
            text = item.Title ?? item.TitleMenu;
          }
          html.AppendFormat("<li><a href=\"{1}\" title=\"{0}\">{0}</a></li>", WebUtility.HtmlEncode(text), WebUtility.HtmlEncode(actionHelper.Action(item)));
        }
        html.Append("</ul>");
      }
      return new HtmlString(html.ToString());
    }
  }
}
