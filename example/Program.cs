/*
 * Sets up MVC and the CMS services. It registers one CmsRequestContext per request, built from the
 * current HttpContext, and a shared Markdown helper. It binds three settings from configuration:
 * the SiteOwner and Domain sections, and the root itself. It then scans the library's concrete
 * classes for hooks, builds the app and maps the default controller route.
 */
using QuaraNo.Cms;
using QuaraNo.Cms.Common;
using QuaraNo.Cms.Cookies;
using QuaraNo.Cms.Entities;
using QuaraNo.Cms.Html;
using QuaraNo.Cms.MarkdownParser;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllersWithViews();
builder.Services.AddHttpContextAccessor();
builder.Services.AddScoped(services => new CmsRequestContext(services.GetRequiredService<IHttpContextAccessor>().HttpContext));
builder.Services.AddSingleton<CmsMarkdownHelper>();
builder.Services.AddSingleton(services => services.GetRequiredService<IConfiguration>().GetSection("SiteOwner").Get<SiteOwnerModel>());
builder.Services.AddSingleton(services => services.GetRequiredService<IConfiguration>().GetSection("Domain").Get<CmsDomain>());
builder.Services.AddSingleton(services => services.GetRequiredService<IConfiguration>().Get<CmsApplicationInfo>());

// The library's hooks: its services first, then the classes the layout calls.
var library = typeof(ContentParser).Assembly.GetTypes().Where(type => type.IsClass && !type.IsAbstract).ToList();
foreach (var type in library.Where(typeof(ICmsConfigureServices).IsAssignableFrom))
    ((ICmsConfigureServices)Activator.CreateInstance(type)).ConfigureServices(builder.Services);
// Each registration resolves the concrete type, so that type must also be registered as a service,
// or resolving the interface throws.
foreach (var type in library.Where(typeof(ICmsConfigureViewHelperRenderEndOfHead).IsAssignableFrom))
    builder.Services.AddSingleton(services => (ICmsConfigureViewHelperRenderEndOfHead)services.GetRequiredService(type));
foreach (var type in library.Where(typeof(ICmsConfigureAcceptCookieSettings).IsAssignableFrom))
    builder.Services.AddSingleton(typeof(ICmsConfigureAcceptCookieSettings), type);

var app = builder.Build();
app.MapDefaultControllerRoute();
app.Run();

public partial class Program { }
