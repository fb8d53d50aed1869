/*
 * Supplies the cookie-consent entry for the Facebook pixel. When the request's site owner has a
 * pixel id, it returns a description and the setting id fb_pixel_accept, which the pixel script
 * checks for before loading. Otherwise, including when there is no site owner, it returns null.
 */
using QuaraNo.Cms;
using QuaraNo.Cms.Cookies;
using QuaraNo.Cms.Entities;

namespace QuaraNo.Cms.Html.Facebook
{
    public class FacebookPixelAcceptCookie : ICmsConfigureAcceptCookieSettings
    {
        public CookieAcceptItem AcceptCookieSettings(CmsRequestContext requestContext)
        {
            var siteOwner = requestContext.SiteOwner();
            if (siteOwner?.FacebookPixelId.IsEmpty() == false) {
                return new CookieAcceptItem() {
                    Info = "Toestemming voor het plaatsen van de Facebook pixel. Hiermee verzameld Meta (Facebook) gegevens over het gedrag van bezoekers op onze website.",
                    Settings = FacebookPixelService.FacebookAcceptCookieId
                };
            }
            return null;
        }
    }
}
