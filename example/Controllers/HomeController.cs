/*
 * Serves the page the tests read. Index builds a chain of site nodes and a page model whose own
 * article is Markdown and whose list holds one article in each format. List answers the list
 * script with JSON rows. Delete is limited to the Editor role and returns 204 No Content. The page
 * asks whether the user may call List and Delete, and the tests expect List to be allowed and
 * Delete refused.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;

namespace QuaraNo.Cms.Html.Example.Controllers
{
    /// <summary>
    /// These are the rows of the JSON list. The Display names become the labels, so the tests
    /// expect "Naam" for Name.
    /// </summary>
    public class ListItemModel
    {
        public int Id { get; set; }
        [Display(Name = "Naam")]
        public string Name { get; set; }
        [Display(Name = "Aangemaakt")]
        public DateTime Created { get; set; }
    }

    public class HomePageModel : ViewNodeModel
    {
        public SiteNode Root { get; set; }
        public List<ArticleModel> Articles { get; set; }
    }

    public class HomeController : Controller
    {
        public IActionResult Index()
        {
            // The nodes form the chain Home → News → Archive → Opening through Parent. Archive
            // alone has no State, and the tests expect the breadcrumbs to hold only Home and News:
            // Archive and the current node, Opening, are both left out.
            var home = new SiteNode { Id = 1, Title = "Home", State = eNodeState.WRITE, ContentType = eNodeContentType.PAGE, Url = "~/" };
            var news = new SiteNode { Id = 2, Parent = home, Title = "News", State = eNodeState.WRITE, ContentType = eNodeContentType.NEWS, Url = "~/news" };
            var archive = new SiteNode { Id = 3, Parent = news, Title = "Archive", ContentType = eNodeContentType.PAGE, Url = "~/news/archive" };
            var opening = new SiteNode { Id = 4, Parent = archive, Title = "Opening", State = eNodeState.WRITE, ContentType = eNodeContentType.NEWS, Url = "~/news/archive/opening" };
            // With Root = news, the tests expect the rooted breadcrumbs to start at News and leave
            // out Home above it. The "~/" URLs come out as "/" paths.
            return View(new HomePageModel
            {
                Node = opening,
                Root = news,
                ArticleFormat = eNodeArticleFormat.MARKDOWN,
                Article = "## Opening\n\nThe shop opens *today*.",
                Articles = new List<ArticleModel>
                {
                    new ArticleModel { Id = 10, ArticleFormat = eNodeArticleFormat.HTML, Article = "<p>Read the <a href=\"~/news\">news</a> <img src=\"~/logo.png\" alt=\"logo\"></p><p>More</p>", ArticleShort = "<p>Short <a href=\"~/news\">news</a></p>" },
                    new ArticleModel { Id = 11, ArticleFormat = eNodeArticleFormat.PLAIN, Article = "Fish < chips & peas\nSecond line" },
                    new ArticleModel { Id = 12, ArticleFormat = eNodeArticleFormat.MARKDOWN, Article = "# Heading\n\n- one\n- two" },
                    new ArticleModel { Id = 13, ArticleFormat = eNodeArticleFormat.CSHTML, Article = "_Article" },
                    new ArticleModel { Id = 14, ArticleFormat = eNodeArticleFormat.BBC_DEFAULT, Article = "[b]Bold[/b] and [url=~/news]news[/url]\n\nSecond paragraph" },
                    new ArticleModel { Id = 15, ArticleFormat = eNodeArticleFormat.BBC_CMS, Article = "[b]Bold[/b], [url=~/news]news[/url], [url=https://example.org/]elsewhere[/url] [img]~/logo.png[/img]\n\nSecond paragraph" }
                }
            });
        }

        public IActionResult List()
        {
            return Json(new[] { new ListItemModel { Id = 1, Name = "First", Created = new DateTime(2026, 1, 1) } });
        }

        /// <summary>
        /// Only users in the Editor role pass this check. List has no attribute, so the tests
        /// expect {"List":true} and {"Delete":false} for the page's user.
        /// </summary>
        [Authorize(Roles = "Editor")]
        public IActionResult Delete(int id)
        {
            return NoContent();
        }
    }
}
