using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Text;
using Microsoft.AspNetCore.Html;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.Razor;
using QuaraNo.Common;
using QuaraNo.Common.Localization;

namespace QuaraNo.Cms.Html
{
	/// <summary>
	/// Fluent builder for a list that loads more rows while scrolling. Each setter returns this,
	/// and Render serializes all settings into one autoLoadMoreForm call.
	/// </summary>
	public class AutoLoadMoreForm<M> : AutoLoadMoreRendererBase where M : new()
    {
        JavascriptExpressionModel renderHeader;
        JavascriptExpressionModel renderView;
        JavascriptExpressionModel renderViewDone;
        JavascriptExpressionModel renderDone;
        JavascriptExpressionModel onLoadStart;
        JavascriptExpressionModel onLoadDone;
        JavascriptExpressionModel onLoadError;
        JavascriptExpressionModel onInitialLoadEmpty;
        JavascriptExpressionModel onClick;
        JavascriptExpressionModel beforeSend;
        JavascriptExpressionModel beforeAddView;
        JavascriptExpressionModel _onViewForm;
        JavascriptExpressionModel _onCloseForm;
        JavascriptExpressionModel _onFlexRowsSelector;
        JavascriptExpressionModel _onFlexRowsSelectorListItemClass;
        JavascriptExpressionModel _onSetOptions;
        JavascriptExpressionModel onBeforeCreate;
        JavascriptExpressionModel beforeNew;
        JavascriptExpressionModel beforeDetails;
        JavascriptExpressionModel formOptions;
        JavascriptExpressionModel formEvents;
        JavascriptExpressionModel formScript;
        JavascriptExpressionModel newFormScript;
        JavascriptExpressionModel onLoadSucces;

        public virtual AutoloadMoreLayout Layout { get; set; } = AutoloadMoreLayout.Flexrows;

        public AutoLoadMoreForm(IHtmlHelper html) : base()
        {
            htmlHelper = html;
        }
        public JavascriptExpressionModel jQuerySelector { get; set; }

        protected virtual string FormPath { get; set; }
        protected virtual string FormNewPath { get; set; }

        protected virtual DynamicFormContainer FormContainer { get; set; }
        protected virtual DynamicFormContainer FormNewContainer { get; set; }

        protected virtual string Url { get; set; }
        protected virtual JavascriptExpressionModel UrlExpression { get; set; }
        protected virtual string urlDetails { get; set; }
        protected virtual JavascriptExpressionModel UrlDetailsExpression { get; set; }
        protected virtual string urlBeforeNew { get; set; }
        JavascriptExpressionModel UrlBeforeNewExpression { get; set;  }
        protected virtual CmsAutoloadMoreLoadAndUpdate? LoadAndUpdate { get; set;  }

        protected virtual string uniqueField { get; set;  }
        protected virtual string defaultParentClass { get; set;  }
        protected virtual string defaultClass { get; set;  }
        protected virtual string columnElement { get; set;  }
        protected string Sorting { get; set; }
        protected bool? Direction { get; set; }
        protected bool? disableScrollLoading { get; set; }
        protected bool? disableObserver { get; set;  }
        bool? allowNew { get; set; }
        bool? header { get; set; }
        bool? initialLoad { get; set;  }
        JavascriptExpressionModel scrollElementSelector { get; set; }
        object basedata { get; set; }
        [IgnoreDataMember]
        JavascriptExpressionModel basedataExpression { get; set; }

		IHtmlHelper htmlHelper { get; set;  }
        List<AutoloadMoreHoverIcon> hoverMenu { get; set; }
        protected virtual IUrlHelper _urlHelper { get; set; }
        /// <summary>
        /// The URL helper is resolved from the html helper on first use and cached. The
        /// Action&lt;C&gt; overloads without a helper argument depend on it.
        /// </summary>
        public virtual IUrlHelper UrlHelper => _urlHelper ?? (_urlHelper = htmlHelper.UrlHelper());

        protected virtual CmsRequestContext _RequestContext { get; set;  }
        /// <summary>
        /// The request context is resolved from the html helper on first use and cached.
        /// AddTemplate uses it to read display names.
        /// </summary>
        public virtual CmsRequestContext RequestContext => _RequestContext ?? (_RequestContext = htmlHelper.RequestContext());



        public virtual AutoLoadMoreForm<M> SetColumnElement(string element)
        {
            columnElement = element;
            return this;
        }

        /// <summary>
        ///     Set url to retrieve data for the grid
        /// </summary>
        /// <param name="url">The url to retrieve the data</param>
        public virtual AutoLoadMoreForm<M> Action(string url)
        {
            Url = url;
            return this;
        }

        /// <summary>
        ///     Set url to retrieve data for the grid
        /// </summary>
        /// <param name="url">The url to retrieve the data</param>
        public virtual AutoLoadMoreForm<M> Action(Func<object, HelperResult> script)
        {
            UrlExpression = JavascriptExpressionModel.Create(script);
            return this;
        }

        /// <summary>
        ///     Set url to retrieve data for the grid using routing configuration
        /// </summary>
        /// <typeparam name="C">Controller type</typeparam>
        /// <param name="action">Expression to the controller action</param>
        public virtual AutoLoadMoreForm<M> Action<C>(Expression<Action<C>> action)
            where C : Controller
        {

            Url = UrlHelper.Action<C>(action);
            return this;
        }

        /// <summary>
        ///     Set url to retrieve data for the grid using routing configuration
        /// </summary>
        /// <typeparam name="C">Controller type</typeparam>
        /// <param name="action">Expression to the controller action</param>
        public virtual AutoLoadMoreForm<M> Action<C>(IUrlHelper url, Expression<Action<C>> action)
            where C : Controller
        {
            Url = url.Action<C>(action);
            return this;
        }

        /// <summary>
        ///     Set url to retrieve data for the grid using routing configuration
        /// </summary>
        /// <typeparam name="C">Controller type</typeparam>
        /// <param name="action">Expression to the controller action</param>
        public virtual AutoLoadMoreForm<M> Action<C>(Expression<Action<C>> action, object routeValue)
            where C : Controller
        {
            Url = UrlHelper.Action<C>(action, routeValue);
            return this;
        }


        /// <summary>
        ///     Set url to retrieve data for the grid using routing configuration
        /// </summary>
        /// <typeparam name="C">Controller type</typeparam>
        /// <param name="action">Expression to the controller action</param>
        public virtual AutoLoadMoreForm<M> Action<C>(IUrlHelper urlHelper, Expression<Action<C>> action, object routeValue)
            where C : Controller
        {
            Url = urlHelper.Action<C>(action, routeValue);
            return this;
        }


        /// <summary>
        ///     Set url to retrieve data for the grid
        /// </summary>
        /// <param name="url">The url to retrieve the data</param>
        public virtual AutoLoadMoreForm<M> ActionDetails(string url)
        {
            urlDetails = url;
            return this;
        }

        /// <summary>
        ///     Set url to retrieve data for the grid
        /// </summary>
        /// <param name="url">The url to retrieve the data</param>
        public virtual AutoLoadMoreForm<M> ActionDetails(Func<object, HelperResult> script)
        {
            UrlDetailsExpression = JavascriptExpressionModel.Create(script);
            return this;
        }

        /// <summary>
        ///     Set url to retrieve data for the grid using routing configuration
        /// </summary>
        /// <typeparam name="C">Controller type</typeparam>
        /// <param name="action">Expression to the controller action</param>
        public virtual AutoLoadMoreForm<M> ActionDetails<C>(Expression<Action<C>> action)
            where C : Controller
        {

            urlDetails = UrlHelper.Action<C>(action);
            return this;
        }

        /// <summary>
        ///     Set url to retrieve data for the grid using routing configuration
        /// </summary>
        /// <typeparam name="C">Controller type</typeparam>
        /// <param name="action">Expression to the controller action</param>
        public virtual AutoLoadMoreForm<M> ActionDetails<C>(IUrlHelper urlHelper, Expression<Action<C>> action)
            where C : Controller
        {
            urlDetails = urlHelper.Action<C>(action);
            return this;
        }

        /// <summary>
        ///     Set url to retrieve data for the grid
        /// </summary>
        /// <param name="url">The url to retrieve the data</param>
        public virtual AutoLoadMoreForm<M> ActionNew(string url)
        {
            urlBeforeNew = url;
            return this;
        }

        /// <summary>
        ///     Set url to retrieve data for the grid
        /// </summary>
        /// <param name="url">The url to retrieve the data</param>
        public virtual AutoLoadMoreForm<M> ActionNew(Func<object, HelperResult> script)
        {
            UrlBeforeNewExpression = JavascriptExpressionModel.Create(script);
            return this;
        }

        /// <summary>
        ///     Set url to retrieve data for the grid using routing configuration
        /// </summary>
        /// <typeparam name="C">Controller type</typeparam>
        /// <param name="action">Expression to the controller action</param>
        public virtual AutoLoadMoreForm<M> ActionNew<C>(Expression<Action<C>> action)
            where C : Controller
        {

            urlBeforeNew = UrlHelper.Action<C>(action);
            return this;
        }

        /// <summary>
        ///     Set url to retrieve data for the grid using routing configuration
        /// </summary>
        /// <typeparam name="C">Controller type</typeparam>
        /// <param name="action">Expression to the controller action</param>
        public virtual AutoLoadMoreForm<M> ActionNew<C>(IUrlHelper urlHelper, Expression<Action<C>> action)
            where C : Controller
        {
            urlBeforeNew = urlHelper.Action<C>(action);
            return this;
        }

        public virtual AutoLoadMoreForm<M> ActionNew<TC>(IUrlHelper url, Expression<Action<TC>> action, object routeValues)
            where TC : Controller
        {
            urlBeforeNew = url.Action<TC>(action, routeValues);
            return this;
        }

        bool addBeforeSendRequestToken = false;
        public virtual AutoLoadMoreForm<M> SetBeforeSendRequestToken(bool useToken)
        {
            this.addBeforeSendRequestToken = useToken;
            return this;
        }

        public virtual AutoLoadMoreForm<M> Form(string path)
        {
            FormPath = path;
            return this;
        }
        public virtual AutoLoadMoreForm<M> Form<T>(string path) where T : new()
        {
            FormPath = path;
            // Builds the form container now, for type T, so Render uses it instead of building one
            // for M.
            FormContainer = htmlHelper.CreateDynamicFormFromView<T>(path);
            return this;
        }

        /// <summary>
        ///     Set form to popup on new/edit
        /// </summary>
        /// <param name="template">The template delegate.</param>
        public virtual AutoLoadMoreForm<M> Form(Func<object, HelperResult> script)
        {
            formScript = JavascriptExpressionModel.Create(script);
            return this;
        }

        public virtual AutoLoadMoreForm<M> ResolveForm(string formID)
        {
            // The form ID is placed inside single quotes in the generated script without escaping,
            // so it must not contain a quote.
            formScript = JavascriptExpressionModel.Create("function() { return $(this).resolveForm('" + formID + "'); }");
            return this;
        }

        public virtual AutoLoadMoreForm<M> FormNew(string path)
        {
            FormNewPath = path;
            return this;
        }
        public virtual AutoLoadMoreForm<M> FormNew<T>(string path) where T : new()
        {
            FormNewPath = path;
            // Builds the new-item form container now, for type T, so Render uses it instead of
            // building one for M.
            FormNewContainer = htmlHelper.CreateDynamicFormFromView<T>(path);
            return this;
        }
        /// <summary>
        ///     Set form to popup on new/edit
        /// </summary>
        /// <param name="template">The template delegate.</param>
        public virtual AutoLoadMoreForm<M> FormNew(Func<object, HelperResult> script)
        {
            newFormScript = JavascriptExpressionModel.Create(script);
            return this;
        }

        public virtual AutoLoadMoreForm<M> FormEvents(Func<object, HelperResult> template)
        {
            formEvents = JavascriptExpressionModel.Create(template);
            return this;
        }

        public virtual AutoLoadMoreForm<M> FormOptions(Func<object, HelperResult> template)
        {
            formOptions = JavascriptExpressionModel.Create(template);
            return this;
        }

        public virtual AutoLoadMoreForm<M> AllowNew(bool allow)
        {
            allowNew = allow;
            return this;
        }

        public virtual AutoLoadMoreForm<M> AddHeader(bool header)
        {
            this.header = header;
            return this;
        }
        public virtual AutoLoadMoreForm<M> BaseData(object data)
        {
            basedata = data;
            return this;
        }
        public virtual AutoLoadMoreForm<M> BaseData(Func<object, HelperResult> template)
        {
            basedataExpression = JavascriptExpressionModel.Create(template);
            return this;
        }

        /// <summary>
        ///     Add column to be rendered
        /// </summary>
        /// <typeparam name="TProperty">Property type of the content</typeparam>
        /// <param name="expression">Expression name of the content</param>
        /// <param name="label">Label to render</param>
        /// <param name="WidthPercentage">Width of the column (total 100%)</param>
        /// <param name="datatype">Argument to convert value to a specific type (date, boolean, etc.)</param>
        /// <param name="css">Css class name to use for the table column</param>
        /// <param name="wrap">Wrap content of the generated table column</param>
        /// <param name="minWidth">Minimum width of the column (used for wrapping on small devices)</param>
        /// <param name="fill">Should the computed width be used as minimum width.</param>
        public AutoLoadMoreForm<M> AddTemplate<TProperty>(Expression<Func<M, TProperty>> expression, string label = null, float? WidthPercentage = null, string datatype = null, string cssClass = null, CssAlign? align = null, string sortable = null, bool? sort = null, AutoLoadMoreTemplateValueType? ValueType = null, bool wrap = false, string minWidth = null, bool? fill = null, Func<object, HelperResult> onRenderDone = null)
        {
            var helper = htmlHelper.GetService<ModelExpressionProvider>();
            var data = helper.GetExpressionText<M, TProperty>(expression);
            // When no label is given, the display name is read from the member expression. A body
            // that is not a member access gives null, and the label then falls back to the
            // expression text.
            if (label == null)
                label = (expression.Body as MemberExpression)?.GetDisplayName(RequestContext.Services);
            Template.Add(new AutoLoadMoreTemplateItemModel()
            {
                data = data,
                label = label ?? data,
                width = WidthPercentage != null ? String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0}%", WidthPercentage) : null,
                valuetype = ValueType ?? datatype.To<AutoLoadMoreTemplateValueType?>(),
                align = align,
                cssClass = cssClass,
                sortable = sort == true ? sortable ?? data : sortable,
                wrap = wrap,
                minWidth = minWidth,
                fill = fill,
                onRenderDone = onRenderDone != null ? JavascriptExpressionModel.Create(onRenderDone) : null
            });
            return this;
        }

        /// <summary>
        ///     Add column to be rendered
        /// </summary>
        /// <param name="template">Render template</param>
        /// <param name="Label">Label to render</param>
        /// <param name="WidthPercentage">Width of the column (total 100%)</param>
        /// <param name="datatype">Argument to convert value to a specific type (date, boolean, etc.)</param>
        /// <param name="css">Css class name to use for the table column</param>
        /// <param name="wrap">Wrap content of the generated table column</param>
        /// <param name="minWidth">Minimum width of the column (used for wrapping on small devices)</param>
        /// <param name="fill">Should the computed width be used as minimum width.</param>
        public AutoLoadMoreForm<M> AddTemplateRender(Func<object, HelperResult> template, string Label = null, float? WidthPercentage = null, string datatype = null, string cssClass = null, CssAlign? align = null, string sortable = null, bool wrap = false, string minWidth = null, bool? fill = null, Func<object, HelperResult> onRenderDone = null)
        {
            Template.Add(new AutoLoadMoreTemplateItemModel()
            {
                label = Label,
                width = WidthPercentage != null ? String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0}%", WidthPercentage) : null,
                render = JavascriptExpressionModel.Create(template),
                valuetype = datatype.To<AutoLoadMoreTemplateValueType?>(),
                align = align,
                cssClass = cssClass,
                sortable = sortable,
                wrap = wrap,
                minWidth = minWidth,
                fill = fill,
                onRenderDone = onRenderDone != null ? JavascriptExpressionModel.Create(onRenderDone) : null
            });
            return this;
        }

        /// <summary>
        ///     Add control column to be rendered
        /// </summary>
        /// <param name="template">Render template</param>
        /// <param name="Label">Label to render</param>
        /// <param name="WidthPercentage">Width of the column (total 100%)</param>
        /// <param name="datatype">Argument to convert value to a specific type (date, boolean, etc.)</param>
        /// <param name="css">Css class name to use for the table column</param>
        /// <param name="wrap">Wrap content of the generated table column</param>
        /// <param name="minWidth">Minimum width of the column (used for wrapping on small devices)</param>
        /// <param name="fill">Should the computed width be used as minimum width.</param>
        public AutoLoadMoreForm<M> AddTemplateControl(Func<object, HelperResult> template, string Label = null, float? WidthPercentage = null, string datatype = null, string cssClass = null, CssAlign? align = null, string sortable = null, bool wrap = false, string minWidth = null, bool? fill = null)
        {
            Template.Add(new AutoLoadMoreTemplateItemModel()
            {
                label = Label,
                width = WidthPercentage != null ? String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.0}%", WidthPercentage) : null,
                renderControl = JavascriptExpressionModel.Create(template),
                valuetype = datatype.To<AutoLoadMoreTemplateValueType?>(),
                align = align,
                cssClass = cssClass,
                sortable = sortable,
                wrap = wrap,
                minWidth = minWidth,
                fill = fill
            });
            return this;
        }

        /// <summary>
        ///     Set script which render when the script start before a ajax request to retrieve the data.
        /// </summary>
        /// <param name="template">The template delegate.</param>
        public AutoLoadMoreForm<M> OnBeforeSend(Func<object, HelperResult> template)
        {
            beforeSend = JavascriptExpressionModel.Create(template);
            return this;
        }
        /// <summary>
        ///     Set script which render before new item is renderd on the screen
        /// </summary>
        /// <param name="template">The template delegate.</param>
        public AutoLoadMoreForm<M> OnBeforeNew(Func<object, HelperResult> template)
        {
            beforeNew = JavascriptExpressionModel.Create(template);
            return this;
        }
        /// <summary>
        ///     Set script which render before details/edit item is renderd on the screen
        /// </summary>
        /// <param name="template">The template delegate.</param>
        public AutoLoadMoreForm<M> OnBeforeDetails(Func<object, HelperResult> template)
        {
            beforeDetails = JavascriptExpressionModel.Create(template);
            return this;
        }

        public AutoLoadMoreForm<M> BeforeAddView(Func<object, HelperResult> template)
        {
            beforeAddView = JavascriptExpressionModel.Create(template);
            return this;
        }

        public AutoLoadMoreForm<M> OnRenderHeader(Func<object, HelperResult> template)
        {
            renderHeader = JavascriptExpressionModel.Create(template);
            return this;
        }
        public AutoLoadMoreForm<M> OnRenderView(Func<object, HelperResult> template)
        {
            renderView = JavascriptExpressionModel.Create(template);
            return this;
        }
        public AutoLoadMoreForm<M> OnRenderViewDone(Func<object, HelperResult> template)
        {
            renderViewDone = JavascriptExpressionModel.Create(template);
            return this;
        }

        public AutoLoadMoreForm<M> OnRenderDone(Func<object, HelperResult> template)
        {
            renderDone = JavascriptExpressionModel.Create(template);
            return this;
        }

        public AutoLoadMoreForm<M> OnInitialLoadEmpty(Func<object, HelperResult> template)
        {
            onInitialLoadEmpty = JavascriptExpressionModel.Create(template);
            return this;
        }

        public AutoLoadMoreForm<M> OnViewForm(Func<object, HelperResult> template)
        {
            _onViewForm = JavascriptExpressionModel.Create(template);
            return this;
        }
        public AutoLoadMoreForm<M> OnCloseForm(Func<object, HelperResult> template)
        {
            _onCloseForm = JavascriptExpressionModel.Create(template);
            return this;
        }

        public AutoLoadMoreForm<M> OnFlexRowsSelector(Func<object, HelperResult> template)
        {
            _onFlexRowsSelector = JavascriptExpressionModel.Create(template);
            return this;
        }
        public AutoLoadMoreForm<M> OnFlexRowsSelectorListItemClass(Func<object, HelperResult> template)
        {
            _onFlexRowsSelectorListItemClass = JavascriptExpressionModel.Create(template);
            return this;
        }
        public AutoLoadMoreForm<M> OnSetOptions(Func<object, HelperResult> template)
        {
            _onSetOptions = JavascriptExpressionModel.Create(template);
            return this;
        }

        /// <summary>
        ///     Set new item script whic is called before a new item is created
        /// </summary>
        /// <param name="a">The script.</param>
        public virtual AutoLoadMoreForm<M> OnBeforeCreate(Func<object, HelperResult> script)
        {
            onBeforeCreate = JavascriptExpressionModel.Create(script);
            return this;
        }

        /// <summary>
        ///     Called when a request starts.
        /// </summary>
        /// <param name="a">The script.</param>
        public virtual AutoLoadMoreForm<M> OnLoadStart(Func<object, HelperResult> script)
        {
            onLoadStart = JavascriptExpressionModel.Create(script);
            return this;
        }
        /// <summary>
        ///     Called when a request succesfully done.
        /// </summary>
        /// <param name="a">The script.</param>
        public virtual AutoLoadMoreForm<M> OnLoadSucces(Func<object, HelperResult> script)
        {
            onLoadSucces = JavascriptExpressionModel.Create(script);
            return this;
        }

        /// <summary>
        ///     Called when an request is done.
        /// </summary>
        /// <param name="a">The script.</param>
        [Obsolete("Use OnRenderDone instead", true)]
        public virtual AutoLoadMoreForm<M> OnLoadDone(Func<object, HelperResult> script)
        {
            onLoadDone = JavascriptExpressionModel.Create(script);
            return this;
        }
        /// <summary>
        ///     Called when a request generated an error.
        /// </summary>
        /// <param name="a">The script.</param>
        public virtual AutoLoadMoreForm<M> OnLoadError(Func<object, HelperResult> script)
        {
            onLoadError = JavascriptExpressionModel.Create(script);
            return this;
        }
        /// <summary>
        ///     Set script to execute when one of the column is clicked
        /// </summary>
        /// <param name="a">The script.</param>
        public virtual AutoLoadMoreForm<M> OnClick(Func<object, HelperResult> template)
        {
            onClick = JavascriptExpressionModel.Create(template);
            return this;
        }

        /// <summary>
        ///     Управението на зареждането на данни 
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual AutoLoadMoreForm<M> InitialLoad(bool value)
        {
            initialLoad = value;
            return this;
        }

        public virtual AutoLoadMoreForm<M> AddHoverMenu(string Title, string Icon, Func<object, HelperResult> onClick)
        {
            // The menu list is created on first use, so hoverMenu stays null and is serialized as
            // null when no item was added.
            if (hoverMenu == null)
                hoverMenu = new List<AutoloadMoreHoverIcon>();
            hoverMenu.Add(new AutoloadMoreHoverIcon() { Title = Title, Icon = Icon, Click = JavascriptExpressionModel.Create(onClick) });
            return this;
        }

        /// <summary>
        ///     Set sorting expression by default.
        /// </summary>
        public virtual AutoLoadMoreForm<M> SetSorting(string sorting)
        {
            Sorting = sorting;
            // Without an explicit direction the default sort direction is true.
            Direction = true;
            return this;
        }

        /// <summary>
        ///     Set sorting expression by default.
        /// </summary>
        public virtual AutoLoadMoreForm<M> SetSorting(string sorting, bool direction)
        {
            Sorting = sorting;
            Direction = direction;
            return this;
        }

        /// <summary>
        ///     Set grid to disable scroll loading
        /// </summary>
        public virtual AutoLoadMoreForm<M> SetDisableScrollLoading(bool value)
        {
            disableScrollLoading = value;
            return this;
        }

        public virtual AutoLoadMoreForm<M> SetDisableObserver(bool value)
        {
            disableObserver = value;
            return this;
        }

        public virtual AutoLoadMoreForm<M> SetLayout(AutoloadMoreLayout layout)
        {
            Layout = layout;
            return this;
        }

        public virtual AutoLoadMoreForm<M> ParentClass(string cssClass)
        {
            defaultParentClass = cssClass;
            return this;
        }
        public virtual AutoLoadMoreForm<M> DefaultClass(string cssClass)
        {
            defaultClass = cssClass;
            return this;
        }
        public virtual AutoLoadMoreForm<M> SetLoadAndUpdate(CmsAutoloadMoreLoadAndUpdate loadAndUpdate)
        {
            LoadAndUpdate = loadAndUpdate;
            return this;
        }
        public virtual AutoLoadMoreForm<M> SetUniqueField(string field)
        {
            uniqueField = field;
            return this;
        }
        public virtual AutoLoadMoreForm<M> SetUniqueField<TProperty>(Expression<Func<M, TProperty>> expression)
        {
            // When the expression does not resolve to a property, the unique field is cleared to
            // null.
            uniqueField = expression.GetProperty()?.Name;
            return this;
        }
        public virtual AutoLoadMoreForm<M> ScrollElementSelector(string selector)
        {
            // The selector is wrapped in double quotes without escaping, so it must not contain a
            // double quote.
            scrollElementSelector = JavascriptExpressionModel.Create("\"" + selector + "\"");
            return this;
        }
        public virtual AutoLoadMoreForm<M> ScrollElementSelector(Func<object, HelperResult> script)
        {
            scrollElementSelector = JavascriptExpressionModel.Create(script);
            return this;
        }

        /// <summary>
        /// The callback merges a SesReq value into the request data just before the list request is
        /// sent. Render uses it only when no OnBeforeSend script is set.
        /// </summary>
        protected virtual JavascriptExpressionModel beforeSendRequestTokenAutoload => new JavascriptExpressionModel()
        {
            Expression = "function(autoloadMore, data) { $.extend(data, { SesReq: $('body').requestToken() }); }"
        };

        /// <summary>
        /// Same token merge as the list callback, but with the parameter order used by the popup
        /// form's own send hook.
        /// </summary>
        JavascriptExpressionModel beforeSendRequestTokenForm => new JavascriptExpressionModel()
        {
            Expression = "function($form, data) { $.extend(data, { SesReq: $('body').requestToken() }); }"
        };

        /// <summary>
        /// Registers the client scripts the list needs, then writes one script statement that
        /// starts the list on jQuerySelector.
        /// </summary>
        public virtual HtmlString Render()
        {
            htmlHelper.RequiresScript(eClientScript.GridAutoListform);
            htmlHelper.RequiresScript(eClientScript.GridAutoListHover);
            // Each url option takes the script expression when one was set, otherwise the plain
            // string, so an expression always wins over a string set by the same family of Action
            // calls.
            var options = new AutoLoadMoreOptionsModel
            {
                url = UrlExpression == null ? Url : UrlExpression,
                urlDetails = UrlDetailsExpression == null ? urlDetails : UrlDetailsExpression,
                urlBeforeNew = UrlBeforeNewExpression == null ? urlBeforeNew : UrlBeforeNewExpression,
                uniqueField = uniqueField,
                template = this.Template,
                columnElement = columnElement,
                defaultParentClass = defaultParentClass,
                defaultClass = defaultClass,
                sorting = Sorting,
                direction = string.IsNullOrEmpty(Sorting) ? null : Direction,
                layout = this.Layout.ToString().ToLowerInvariant(),
                form = string.IsNullOrEmpty(FormPath) ? formScript : FormContainer ?? htmlHelper.CreateDynamicFormFromView<M>(FormPath),
                formNew = string.IsNullOrEmpty(FormNewPath) ? newFormScript : FormNewContainer ?? htmlHelper.CreateDynamicFormFromView<M>(FormNewPath),
                formOptions = this.formOptions != null ? this.formOptions : new AutoLoadMoreFormOptionsModel() {
                    validation = true, trackChanges = true, onBeforeSend = addBeforeSendRequestToken ? beforeSendRequestTokenForm : null, events = formEvents
                },
                loadAndUpdate = LoadAndUpdate,
                allowNew = allowNew,
                addHeader = header,
                basedata = basedataExpression != null ? basedataExpression : basedata,
                onLoadStart = onLoadStart,
                onLoadSucces = onLoadSucces,
                onLoadDone = onLoadDone,
                onLoadError = onLoadError,
                onBeforeCreate = onBeforeCreate,
                onBeforeNew = beforeNew,
                onBeforeDetails = beforeDetails,
                renderView = renderView,
                renderHeader = renderHeader,
                renderViewDone = renderViewDone,
                hoverMenu = hoverMenu,
                beforeAddView = beforeAddView,
                renderDone = renderDone,
                initialLoadEmpty = onInitialLoadEmpty,
                initialLoad = initialLoad,
                scrollElement = scrollElementSelector,
                click = onClick,
                onBeforeSend = beforeSend != null ? beforeSend : (addBeforeSendRequestToken ? beforeSendRequestTokenAutoload : null),
                onViewForm = _onViewForm,
                onCloseForm = _onCloseForm,
                onFlexRowsSelector = _onFlexRowsSelector,
                onFlexRowsSelectorListItemClass = _onFlexRowsSelectorListItemClass,
                onSetOptions = _onSetOptions,
                disableScrollLoading = disableScrollLoading,
                disableObserver = disableObserver
            };
            var sb = new StringBuilder();
            // jQuerySelector has no default and is read without a null check, so it must be set
            // before Render is called.
            sb.Append(jQuerySelector.Expression).Append(".autoLoadMoreForm(").Append(Newtonsoft.Json.JsonConvert.SerializeObject(options)).Append(");\n");
            return new HtmlString(sb.ToString());
        }
    }
}
