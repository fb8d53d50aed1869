/*
 * Checks the home page one piece at a time. Each test fetches the page with Page() and compares
 * one part against exact HTML or script text: a part cut out with Element, or the head with Head,
 * both from the statically imported Site. The expected strings follow from the data
 * HomeController.Index builds and from Program's service setup.
 */
using System.Diagnostics;
using static QuaraNo.Cms.Html.Tests.Site;

namespace QuaraNo.Cms.Html.Tests
{
    /// <summary>One test a job, read off the example's home page.</summary>
    public class PageTests
    {
        [Fact]
        public async Task AutoLoadMoreForm_writes_the_start_script_with_its_options()
        {
            // The options are JSON except the render and click functions.
            // JavascriptExpressionModel writes these raw, so they reach the script unquoted. The
            // url is the List action, and the label comes from ListItemModel's Display name.
            var script = Element(await Page(), "list").Trim();

            Assert.StartsWith("$(\"ul.overview\").autoLoadMoreForm({\"url\":\"/Home/List\"", script);
            Assert.Contains("{\"label\":\"Naam\",\"width\":null,\"data\":\"Name\"", script);
            Assert.Contains("\"valuetype\":\"date\",\"align\":2", script);
            Assert.Contains("\"render\":function(value, record) { return record.Name + \" (\" + record.Id + \")\"; }", script);
            Assert.Contains("\"form\":{\"html\":\"<form class=\\\"list-form\\\"><label for=\\\"Name\\\">Naam</label>", script);
            Assert.Contains("\"click\":function(e, record) { console.log(record); }", script);
            Assert.Contains("\"sorting\":\"Name\",\"direction\":true", script);
            // node --check parses the file without running it and exits with 0 only when the
            // syntax is valid, which catches a raw expression that breaks the script. Node must be
            // on the path, or Process.Start throws.
            var file = Path.GetTempFileName() + ".js";
            File.WriteAllText(file, script);
            using var node = Process.Start("node", new[] { "--check", file });
            node.WaitForExit();
            Assert.Equal(0, node.ExitCode);
        }

        [Fact]
        public async Task Breadcrumbs_list_the_written_parents_up_to_the_root()
        {
            var page = await Page();

            Assert.Equal("<ul class=\"breadcrumbs\"><li><a href=\"/\" title=\"Home\">Home</a></li><li><a href=\"/news\" title=\"News\">News</a></li></ul>", Element(page, "breadcrumbs"));
            Assert.Equal("<ul class=\"breadcrumbs\"><li><a href=\"/news\" title=\"News\">News</a></li></ul>", Element(page, "breadcrumbs-root"));
        }

        [Fact]
        public async Task Articles_render_in_each_format()
        {
            var page = await Page();

            // In the page's own Markdown article, "## Opening" becomes an h2 and *today* becomes
            // an em.
            Assert.Contains("<h2>Opening</h2>\n<p>The shop opens <em>today</em>.</p>", Element(page, "view"));
            // The HTML article keeps its markup, but its "~/" link and image paths become "/"
            // paths, in the short version too.
            Assert.Contains("<div class=\"full\"><p>Read the <a href=\"/news\">news</a> <img src=\"/logo.png\" alt=\"logo\"></p><p>More</p></div>", Element(page, "article-10"));
            Assert.Contains("<div class=\"short\"><p>Short <a href=\"/news\">news</a></p></div>", Element(page, "article-10"));
            // Plain text is HTML-encoded, so < and & become entities, and its line break stays as
            // it is rather than becoming a <br>.
            Assert.Contains("<div class=\"full\">Fish &lt; chips &amp; peas\nSecond line</div>", Element(page, "article-11"));
            Assert.Contains("<div class=\"full\"><h1>Heading</h1>\n<ul>\n<li>one</li>", Element(page, "article-12"));
            Assert.Contains("<div class=\"full\"><p class=\"partial\">Partial view of article 13</p>", Element(page, "article-13"));
            Assert.Contains("<div class=\"full\"><p><strong>Bold</strong> and <a href=\"/news\">news</a></p><p>Second paragraph</p></div>", Element(page, "article-14"));
            // BBC_CMS adds [img]. The link to another host gets target="_blank", while the
            // "~/news" link does not.
            Assert.Contains("<div class=\"full\"><p><strong>Bold</strong>, <a href=\"/news\">news</a>, <a href=\"https://example.org/\" target=\"_blank\">elsewhere</a> <img src=\"/logo.png\" alt=\"\" /></p>", Element(page, "article-15"));
            Assert.Contains("<div class=\"first\"><p><strong>Bold</strong> and <a href=\"/news\">news</a></p></div>", Element(page, "article-14"));
        }

        [Fact]
        public async Task BBCode_helpers_use_their_tag_set_and_links()
        {
            var bbcode = Element(await Page(), "bbcode");

            // With the default tag set, [img] stays as literal text; the cms set turns it into an
            // img element.
            Assert.Contains("<div class=\"default\"><p><strong>Bold</strong>, <a href=\"/news\">news</a>, <a href=\"https://example.org/\" target=\"_blank\">elsewhere</a> [img]~/logo.png[/img]</p><p>Second paragraph</p></div>", bbcode);
            Assert.Contains("<div class=\"cms\"><p><strong>Bold</strong>, <a href=\"/news\">news</a>, <a href=\"https://example.org/\" target=\"_blank\">elsewhere</a> <img src=\"/logo.png\" alt=\"\" /></p>", bbcode);
            // The absolute variant puts the request's scheme and host in front of the "~/" paths.
            // The link to the other site stays as written.
            Assert.Contains("<div class=\"cms-absolute\"><p><strong>Bold</strong>, <a href=\"http://localhost/news\">news</a>, <a href=\"https://example.org/\" target=\"_blank\">elsewhere</a> <img src=\"http://localhost/logo.png\" alt=\"\" /></p>", bbcode);
            Assert.Contains("<div class=\"cms-relative\"><p><strong>Bold</strong>, <a href=\"/news\">news</a>", bbcode);
        }

        [Fact]
        public async Task FirstParagraph_cuts_each_format_to_its_first_block()
        {
            var page = await Page();

            // Each format is cut in its own way. Plain text stops at its first line break.
            // Markdown stops after its first block element, keeping Markdig's trailing newline.
            // BBCode keeps its first blank-line block, still wrapped in <p>.
            Assert.Contains("<div class=\"first-paragraph\">Fish &lt; chips &amp; peas</div>", Element(page, "article-11"));
            Assert.Contains("<div class=\"first-paragraph\"><h1>Heading</h1>\n</div>", Element(page, "article-12"));
            Assert.Contains("<div class=\"first-paragraph\"><p><strong>Bold</strong> and <a href=\"/news\">news</a></p></div>", Element(page, "article-14"));
            Assert.Contains("<div class=\"first-paragraph\"><p><strong>Bold</strong>, <a href=\"/news\">news</a>, <a href=\"https://example.org/\" target=\"_blank\">elsewhere</a> <img src=\"/logo.png\" alt=\"\" /></p></div>", Element(page, "article-15"));
        }

        [Fact]
        public async Task CssInlineHelper_moves_the_style_onto_the_elements()
        {
            Assert.Contains("<p style=\"color: red\">Mail body</p>", Element(await Page(), "mail"));
        }

        [Fact]
        public async Task EmailLink_writes_the_address_in_parts()
        {
            // The address is split into quoted pieces joined inside an onclick handler, so neither
            // "mailto:" nor the whole address appears as one string in the markup.
            Assert.Contains("onclick=\"document.location.href='mail' + 'to:' + 'info' + '@' + 'example.org';\">info<span", Element(await Page(), "email"));
            Assert.Contains("'to:' + 'o\\u0027brien' + '@' + 'example.org';\">o&#39;brien<span", Helper().EmailLink("o'brien@example.org").ToString());
        }

        [Fact]
        public async Task FacebookLikeButton_writes_an_iframe_for_the_encoded_url()
        {
            // The page URL is percent-encoded as the href parameter. The & signs between the
            // plugin's own parameters become &amp; inside the attribute.
            Assert.Equal("<iframe src=\"//www.facebook.com/plugins/like.php?href=https%3A%2F%2Fexample.org%2Fnews%3Fid%3D1%26page%3D2&amp;send=false&amp;layout=button_count&amp;show_faces=false&amp;width=100&amp;action=like&amp;colorscheme=light&amp;height=24\" scrolling=\"no\" frameborder=\"0\" class=\"FBLikeButton\"></iframe>",
                Element(await Page(), "like"));
        }

        [Fact]
        public async Task FacebookPixelService_is_registered_and_renders_at_the_end_of_head()
        {
            var head = Head(await Page());

            // The init script comes through the end-of-head hook that Program registers, and the
            // head has no <noscript> fallback.
            Assert.Contains("fbq('init', '1234567890');", head);
            Assert.DoesNotContain("<noscript>", head);
        }

        [Fact]
        public async Task FacebookPixelAcceptCookie_is_listed_as_a_consent_item()
        {
            // This consent item comes from an ICmsConfigureAcceptCookieSettings class that
            // Program's scan registers.
            Assert.Contains("<li data-settings=\"fb_pixel_accept\">Toestemming voor het plaatsen van de Facebook pixel.", await Page());
        }

        [Fact]
        public async Task GetAuthorizations_tells_which_actions_the_user_may_call()
        {
            Assert.Equal("\nvar authorizations = [{\"List\":true}, {\"Delete\":false}];\n", Element(await Page(), "authorizations"));
        }

        [Fact]
        public async Task PreloadFonts_link_the_fonts_and_open_the_policy_for_them()
        {
            var head = Head(await Page());

            // Each font stylesheet gets a preload link. Only the absolute URL's host is added,
            // with 'unsafe-inline', to both font-src and style-src; the local path adds no source.
            // Quotes show as &#x27; inside the meta content attribute.
            Assert.Contains("<link rel='preload' property='stylesheet' href='https://fonts.example.com/open-sans.css' type='text/css' as='style' />\n<link rel='preload' property='stylesheet' href='/fonts/local.css'", head);
            Assert.Contains("<meta http-equiv=\"Content-Security-Policy\" content=\"font-src &#x27;self&#x27; fonts.example.com &#x27;unsafe-inline&#x27;; style-src &#x27;self&#x27; fonts.example.com &#x27;unsafe-inline&#x27;\" />", head);
        }
    }
}
