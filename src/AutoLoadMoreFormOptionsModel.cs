/*
 * Holds form settings for the auto-load-more component: two nullable switches and two JavaScript
 * expressions for before-send and event handling.
 */
using Microsoft.AspNetCore.Html;

namespace QuaraNo.Cms.Html
{
    using Newtonsoft.Json;
    using QuaraNo.Cms;

    public class AutoLoadMoreFormOptionsModel
    {
        public bool? validation { get; set; }
        public bool? trackChanges { get; set; }
        public JavascriptExpressionModel onBeforeSend { get; set; }
        public JavascriptExpressionModel events { get; set; }
    }
}
