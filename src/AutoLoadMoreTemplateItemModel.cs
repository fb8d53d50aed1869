/*
 * Describes one column of an auto-load-more listing as a model serialized with Newtonsoft.Json.
 * The lower-case property names match the script keys shown in the sample, and nullable members
 * let an unset option be told apart from a default.
 */
using QuaraNo.Cms;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace QuaraNo.Cms.Html
{
    public enum AutoLoadMoreTemplateValueType
    {
        check,
        currencywithzero,
        currency,
        valuta,
        percentage,
        datetime,
        date,
        week,
        time,
        email
    }

    public enum AutoloadMoreLayout
    {
        Default = 1,
        Flexrows = 2
    }

    public enum CssAlign
    {
        Left,
        Center,
        Right
    }

    public enum CmsAutoloadMoreLoadAndUpdate
    {
        Pager = 1,
        Replace = 2,
        Sync = 3
    }

    /* @
     {
     *  label: 'Lid', width: '25%', data: 'fullname', 
     *  render: function (value, record) {
     *    if (value != null) {
     *      return [record.ID, value].joinPreNotEmptyAndTrimmed('. ');
     *    }
     *    return '';
     *  }
     * } @
      */
    public class AutoLoadMoreTemplateItemModel
    {
      public string label { get; set; }
      public string width { get; set; }
      public string data { get; set; }

      /// <summary>
      /// Only this member carries StringEnumConverter, so valuetype is written as its member name,
      /// such as "currency", which is why those enum members are lower case.
      /// </summary>
      [JsonConverter(typeof(StringEnumConverter))]
      public AutoLoadMoreTemplateValueType? valuetype { get; set; }

      public CssAlign? align { get; set; }

      /// <summary>
      /// Holds a script function that is called with the cell value and the whole record, as in the
      /// sample above.
      /// </summary>
      public JavascriptExpressionModel render { get; set; }
      public JavascriptExpressionModel renderControl { get; set; }

      public string cssClass { get; set; }
      public string sortable { get; set; }

      public bool? wrap { get; set; }
      public string minWidth { get; set; }
      public bool? fill { get; set; }

      /* @
        function(table, th){}
       @ */
      public JavascriptExpressionModel onRenderDone { get; set; }
    }
}
