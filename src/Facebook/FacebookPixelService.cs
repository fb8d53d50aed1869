/*
 * Emits the Facebook pixel snippet at the end of the page head. RenderEndOfHead decides whether
 * anything is written, based on the tracking switch, the site owner's pixel id, the application
 * profile and the visitor's cookie choices, and RenderFacebookPixel writes the markup. The script
 * waits for the app to be ready and for the on-demand loader to report accepted settings that
 * include FacebookAcceptCookieId before it defines fbq.
 */
using System.Text;

using Microsoft.AspNetCore.Html;
using Microsoft.Extensions.DependencyInjection;
using QuaraNo.Cms;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Nodes;
using QuaraNo.Cms.Requests;
using QuaraNo.Cms.Cookies;
using QuaraNo.Cms.Cookies.AcceptCookie;
using Microsoft.AspNetCore.Mvc.Rendering;
using QuaraNo.Cms.Common;

namespace QuaraNo.Cms.Html.Facebook
{
    public class FacebookPixelService : ICmsConfigureServices, ICmsConfigureViewHelperRenderEndOfHead
    {
        /// <summary>
        /// Must match the Settings id offered by FacebookPixelAcceptCookie, because the script
        /// looks for this value in the accepted settings.
        /// </summary>
        public const string FacebookAcceptCookieId = "fb_pixel_accept";

        public void ConfigureServices(IServiceCollection services)
        {
            services.AddSingleton<FacebookPixelService>();
        }

        public virtual IHtmlContent RenderEndOfHead(IHtmlHelper htmlHelper, CmsRequestContext requestContext, ViewNodeModel model)
        {
            var siteOwner = requestContext.SiteOwner();
            if (requestContext.ViewHelper().DisableTracking == true) {
                return null;
            }
            // The != false test is true both when there is no site owner and when the pixel id is
            // empty.
            if (siteOwner?.FacebookPixelId.IsEmpty() != false) {
                return null;
            }
            CmsAcceptCookieModel cookieSettings = requestContext.CookieSettings();
            var builder = new StringBuilder();
            // Outside the production profile the script is still written, but it never inserts the
            // remote loader.
            bool forReal = requestContext.ApplicationInfo().ApplicationProfile == CmsApplicationProfile.PRODUCTIE;
            // Tracking counts as refused until the visitor has saved cookie settings, and also
            // when analytics are switched off.
            bool disabled = !cookieSettings.Set || cookieSettings.DisableAnalytics;
            this.RenderFacebookPixel(builder, siteOwner, forReal, disabled);
            return new HtmlString(builder.ToString());
        }


        /* Facebook Pixel
         * https://www.facebook.com/business/help/952192354843755?id=1205376682832142
         * https://developers.facebook.com/docs/facebook-pixel/advanced/
         */
        public virtual void RenderFacebookPixel(StringBuilder builder, SiteOwnerModel siteOwner, bool forReal, bool disabledByUser)
        {
            // https://www.facebook.com/business/help/952192354843755?id=1205376682832142
            string skipLoading = !forReal ? "return false; <!-- Facebook Pixel not loading due to none production -->\n" : null;
            // The $$ prefix makes double braces the interpolation holes, so the script's single
            // braces stay literal; skipLoading is null in production and then adds nothing.
            builder.Append($$"""
                <!-- Facebook Pixel Code -->
                <script>
                window.appReady = window.appReady || [];
                window.appReady.push(function() {
                  app.loadOnDemand.onLoad((s) => {
                    if (!!!s || !s.v || !!s.A) return false;
                    if (!!!s.AS || s.AS.indexOf("{{FacebookAcceptCookieId}}") < 0) return false;

                    !function(f,b,e,v,n,t,s) {
                      if(f.fbq)return;
                      n=f.fbq=function(){n.callMethod ? n.callMethod.apply(n,arguments) : n.queue.push(arguments) };
                      if(!f._fbq)f._fbq=n;
                      n.push=n;
                      n.loaded=!0;
                      n.version='2.0';
                      n.queue=[];
                      t=b.createElement(e);
                      t.async=!0;
                      t.src=v;
                      s=b.getElementsByTagName(e)[0];
                      {{skipLoading}}
                      s.parentNode.insertBefore(t,s)
                    }(window, document,'script', 'https://connect.facebook.net/en_US/fbevents.js');
                    fbq('init', '{{siteOwner.FacebookPixelId}}');
                    fbq('track', 'PageView');
                  });
                });
                </script>

                """);
            // The noscript image fires without any consent check in the browser, so it is written
            // only when the visitor has not refused tracking.
            if (!disabledByUser)
            {
                builder.Append($"<noscript><img height=\"1\" width=\"1\" style=\"display:none\" src=\"https://www.facebook.com/tr?id={siteOwner.FacebookPixelId}&ev=PageView&noscript=1\"/></noscript>\n");
            }
            builder.Append("<!-- End Facebook Pixel Code -->\n");
        }
    }
}
