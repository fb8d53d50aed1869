/*
 * Pins down the behaviour of the site's html helpers, pixel service and content security policy by
 * asserting on rendered output. Helper-level checks build a request-bound html helper through
 * Site.Helper and render it directly. Page-level checks run the whole example site in-process
 * through Site.Page, optionally with a changed setting, a consent cookie or an injected editor
 * role, and then search the returned HTML or only its head. Expected fragments are matched
 * literally, so any change in key order, spacing or quoting of the emitted script breaks them.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Html.Example.Controllers;
using QuaraNo.Cms.Html.Facebook;
using QuaraNo.Cms.Nodes;
using static QuaraNo.Cms.Html.Tests.Site;

namespace QuaraNo.Cms.Html.Tests
{
    /// <summary>The rules, branches and error paths the jobs rest on.</summary>
    public class RuleTests
    {
        /// <summary>
        /// Wraps raw text as a template delegate that ignores its argument and writes the text
        /// straight to the writer, so the form emits it as a script expression rather than a quoted
        /// JSON string; compare getUrl() appearing unquoted below.
        /// </summary>
        static Func<object, HelperResult> Script(string text) => _ => new HelperResult(writer => writer.WriteAsync(text));

        /// <summary>
        /// Each call starts a fresh form for the selector ul.list, lets the test configure it and
        /// returns the full markup, so assertions can search the embedded options object.
        /// </summary>
        static string Render(Func<AutoLoadMoreForm<ListItemModel>, AutoLoadMoreForm<ListItemModel>> setup) =>
            setup(Helper().AutoLoadMoreForm<ListItemModel>("ul.list")).Render().ToString();

        [Fact]
        public void AutoLoadMoreForm_expression_options_win_and_labels_fall_back()
        {
            Assert.Contains("{\"url\":\"/a\"", Render(form => form.Action("/a")));
            // The expression given first is kept although a plain URL is set after it, so
            // expression options take precedence regardless of call order.
            Assert.Contains("{\"url\":getUrl()", Render(form => form.Action(Script("getUrl()")).Action("/a")));
            Assert.Contains("\"formOptions\":{ validation: false },", Render(form => form.FormOptions(Script("{ validation: false }"))));
            // With no label given, the label falls back to the member name, and a width of 25 is
            // written as 25.0%.
            Assert.Contains("\"label\":\"Id\",\"width\":\"25.0%\",\"data\":\"Id\"", Render(form => form.AddTemplate(m => m.Id, WidthPercentage: 25)));
            Assert.Contains("\"uniqueField\":\"Id\"", Render(form => form.SetUniqueField(m => m.Id)));
        }

        [Fact]
        public void AutoLoadMoreForm_sets_direction_only_with_a_sorting()
        {
            // With no sorting field the direction is written as null even though false was passed.
            Assert.Contains("\"sorting\":null,\"direction\":null", Render(form => form.SetSorting(null, false)));
            Assert.Contains("\"sorting\":\"Name\",\"direction\":false", Render(form => form.SetSorting("Name", false)));
        }

        [Fact]
        public void AutoLoadMoreForm_sends_the_request_token_only_without_OnBeforeSend()
        {
            // Without the token option or an own handler, onBeforeSend stays null.
            Assert.Contains("\"onBeforeSend\":null,\"onViewForm\"", Render(form => form));
            // The token option alone yields a generated function taking the autoloader and the
            // data.
            Assert.Contains("\"onBeforeSend\":function(autoloadMore, data)", Render(form => form.SetBeforeSendRequestToken(true)));
            // With an own handler as well, that handler fills onBeforeSend, while a second
            // onBeforeSend entry with the $form, data signature is still expected in the output.
            var own = Render(form => form.SetBeforeSendRequestToken(true).OnBeforeSend(Script("mine")));
            Assert.Contains("\"onBeforeSend\":mine,", own);
            Assert.Contains("\"onBeforeSend\":function($form, data)", own);
        }

        [Fact]
        public void An_unknown_article_format_throws()
        {
            var helper = Helper();
            // The cast forces a format value the test treats as unknown; both parsing and
            // first-paragraph extraction are expected to throw rather than fall back.
            var article = new ArticleModel { Id = 1, ArticleFormat = (eNodeArticleFormat)99, Article = "x" };

            Assert.Throws<NotImplementedException>(() => helper.ParseArticleModel(article));
            Assert.Throws<NotImplementedException>(() => article.FirstParagraph(helper));
        }

        [Fact]
        public void Breadcrumbs_leave_out_parents_that_are_not_written_and_stop_at_the_root()
        {
            // The chain is root, hidden, blog, node; hidden has no WRITE state, so it is expected
            // to be skipped, and blog carries only a menu title.
            var root = new SiteNode { Title = "Root", State = eNodeState.WRITE, ContentType = eNodeContentType.PAGE };
            var hidden = new SiteNode { Parent = root, Title = "Hidden", ContentType = eNodeContentType.PAGE };
            var blog = new SiteNode { Parent = hidden, TitleMenu = "Blog", State = eNodeState.WRITE, ContentType = eNodeContentType.BLOG };
            var node = new SiteNode { Parent = blog, Title = "Post" };

            // With no stop node the list runs from the root down to the direct parent and excludes
            // the node itself.
            Assert.Equal(new[] { root, blog }, node.GetParentList(null));
            // Passing blog as the stop node keeps blog and drops every ancestor above it.
            Assert.Equal(new[] { blog }, node.GetParentList(blog));
            Assert.Empty(blog.GetParentList(blog));
        }

        [Fact]
        public async Task No_pixel_and_no_consent_item_without_a_pixel_id()
        {
            // An empty pixel id must suppress both the tracking script and the consent item for
            // the pixel.
            var page = await Page(WithSetting("SiteOwner:FacebookPixelId", ""));

            Assert.DoesNotContain("fbq(", page);
            Assert.DoesNotContain("fb_pixel_accept", page);
        }

        [Fact]
        public void No_pixel_when_tracking_is_disabled()
        {
            var helper = Helper();
            var requestContext = helper.RequestContext();
            // Tracking is switched off on the request's view helper, so RenderEndOfHead is
            // expected to return null instead of markup.
            requestContext.ViewHelper().DisableTracking = true;

            Assert.Null(Factory.Services.GetRequiredService<FacebookPixelService>().RenderEndOfHead(helper, requestContext, null));
        }

        /// <summary>
        /// Only the first cookie, which has A false and lists fb_pixel_accept in AS, is expected to
        /// show the noscript image; A true with an empty list, or no list at all, hides it.
        /// </summary>
        [Theory]
        [InlineData("{\"v\":1,\"A\":false,\"AS\":[\"fb_pixel_accept\"]}", true)]
        [InlineData("{\"v\":1,\"A\":true,\"AS\":[]}", false)]
        [InlineData("{\"A\":false}", false)]
        public async Task The_noscript_pixel_needs_consent_with_analytics_allowed(string consent, bool shown)
        {
            // Only the head is searched, so a matching image elsewhere on the page does not count.
            var head = Head(await Page(cookie: consent));

            Assert.Equal(shown, head.Contains("<noscript><img height=\"1\" width=\"1\" style=\"display:none\" src=\"https://www.facebook.com/tr?id=1234567890&ev=PageView&noscript=1\"/></noscript>"));
        }

        [Fact]
        public async Task The_pixel_loads_nothing_outside_production()
        {
            // The default profile renders the working pixel, while a changed ApplicationProfile
            // makes the head carry this early-return stub instead.
            const string mock = "return false; <!-- Facebook Pixel not loading due to none production -->";

            Assert.DoesNotContain(mock, await Page());
            Assert.Contains(mock, Head(await Page(WithSetting("ApplicationProfile", "ONTWIKKELING"))));
        }

        [Fact]
        public void Only_a_relative_font_opens_the_policy_to_inline_styles()
        {
            var requestContext = Helper().RequestContext();

            // An absolute font URL adds its host with its port to both font-src and style-src.
            requestContext.PreloadFonts("https://fonts.example.com:8443/a.css");
            Assert.Equal("font-src 'self' fonts.example.com:8443; style-src 'self' fonts.example.com:8443", requestContext.ContentSecurityPolicy().ToString());
            // A relative URL adds no host but opens both directives to unsafe-inline; the earlier
            // host stays because the policy accumulates on the same request context.
            requestContext.PreloadFonts("/b.css");
            Assert.Equal("font-src 'self' fonts.example.com:8443 'unsafe-inline'; style-src 'self' fonts.example.com:8443 'unsafe-inline'", requestContext.ContentSecurityPolicy().ToString());
        }

        [Fact]
        public void EmailLink_returns_an_address_without_one_at_sign_as_it_was()
        {
            // An address with no at sign, or with more than one, comes back unchanged rather than
            // as a link.
            Assert.Equal("nobody", Helper().EmailLink("nobody").ToString());
            Assert.Equal("a@b@c", Helper().EmailLink("a@b@c").ToString());
        }

        [Fact]
        public async Task A_user_in_the_role_may_call_the_action()
        {
            // With the Editor role injected, the authorizations element is expected to list both
            // List and Delete as allowed.
            Assert.Contains("[{\"List\":true}, {\"Delete\":true}]", Element(await Page(WithEditor()), "authorizations"));
        }
    }
}
