/*
 * Option models for the auto-load-more client component: AutoLoadMoreOptionsModel gathers URLs,
 * layout and sorting settings, template and hover-menu lists, nullable flags, and JavaScript
 * expressions for load, render and form callbacks, while AutoloadMoreHoverIcon describes a single
 * hover-menu entry.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Html;

namespace QuaraNo.Cms.Html
{
    using Newtonsoft.Json;

    public class AutoLoadMoreOptionsModel
    {
        /// <summary>
        /// url, urlDetails, urlBeforeNew, form, formNew, formOptions and basedata are typed object,
        /// so each can carry a plain string, a JavascriptExpressionModel or any other value the
        /// caller supplies.
        /// </summary>
        public object url { get; set; }
        public object urlDetails { get; set; }
        public object urlBeforeNew { get; set; }
        public string uniqueField { get; set; }
        public string defaultParentClass { get; set; }
        public string defaultClass { get; set; }
        /// <summary>
        /// Header is the one capitalized property here; with no JsonProperty name, Newtonsoft under
        /// default settings writes it with that casing.
        /// </summary>
        public bool? Header { get; set; }
        public string columnElement { get; set; }
        public string layout { get; set; }
        public string sorting { get; set; }
        public bool? direction { get; set; }
        public List<AutoLoadMoreTemplateItemModel> template { get; set; }
        public List<AutoloadMoreHoverIcon> hoverMenu { get; set; }
        public object form { get; set; }
        public object formNew { get; set; }
        public object formOptions { get; set; }
        public bool? allowNew { get; set; }
        /// <summary>
        /// Nullable, so an unset value stays distinguishable from every enum value.
        /// </summary>
        public CmsAutoloadMoreLoadAndUpdate? loadAndUpdate { get; set; }
        public bool? initialLoad { get; set; }
        public bool? addHeader { get; set; }
        public object basedata { get; set; }
        public JavascriptExpressionModel scrollElement { get; set; }
        public JavascriptExpressionModel onLoadStart { get; set; }
        public JavascriptExpressionModel onLoadSucces { get; set; }
        public JavascriptExpressionModel onLoadDone { get; set; }
        public JavascriptExpressionModel onLoadError { get; set; }
        public JavascriptExpressionModel onBeforeCreate { get; set; }
        public JavascriptExpressionModel onBeforeNew { get; set; }
        public JavascriptExpressionModel onBeforeDetails { get; set; }
        public JavascriptExpressionModel renderHeader { get; set; }
        public JavascriptExpressionModel renderView { get; set; }
        public JavascriptExpressionModel renderDone { get; set; }
        public JavascriptExpressionModel renderViewDone { get; set; }
        public JavascriptExpressionModel beforeAddView { get; set; }
        public JavascriptExpressionModel initialLoadEmpty { get; set; }
        public JavascriptExpressionModel click { get; set; }
        /// <summary>
        /// Unlike the other callbacks, onBeforeSend is typed object rather than
        /// JavascriptExpressionModel, so it is not limited to an expression.
        /// </summary>
        public object onBeforeSend { get; set; }
        public JavascriptExpressionModel onViewForm { get; set; }
        public JavascriptExpressionModel onCloseForm { get; set; }
        public JavascriptExpressionModel onFlexRowsSelector { get; set; }
        public JavascriptExpressionModel onFlexRowsSelectorListItemClass { get; set; }
        public JavascriptExpressionModel onSetOptions { get; set; }   
        public bool? disableScrollLoading { get; set; }
        public bool? disableObserver { get; set; }
    }

    /// <summary>
    /// One hover-menu entry; the JsonProperty attributes serialize its PascalCase properties under
    /// the lowercase keys icon, title and click.
    /// </summary>
    public class AutoloadMoreHoverIcon
    {
        [JsonProperty("icon")]
        public string Icon { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("click")]
        public JavascriptExpressionModel Click { get; set; }
    }
}
