using System;
using System.IO;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Mvc.Razor;
using Newtonsoft.Json;

namespace QuaraNo.Cms.Html
{
    /// <summary>
    /// A piece of script that is written into the options as it is, so a function or a jQuery
    /// expression reaches the client unquoted.
    /// </summary>
    [JsonConverter(typeof(JavascriptExpressionConverter))]
    public class JavascriptExpressionModel
    {
        public string Expression { get; set; }

        public static JavascriptExpressionModel Create(string expression)
        {
            return new JavascriptExpressionModel { Expression = expression };
        }

        /// <summary>
        /// Renders the Razor template (@&lt;text&gt;function(){…}&lt;/text&gt;) with a null item to its text.
        /// </summary>
        public static JavascriptExpressionModel Create(Func<object, HelperResult> template)
        {
            using var writer = new StringWriter();
            template(null).WriteTo(writer, HtmlEncoder.Default);
            return Create(writer.ToString());
        }

        class JavascriptExpressionConverter : JsonConverter
        {
            public override bool CanRead => false;

            public override bool CanConvert(Type objectType) => objectType == typeof(JavascriptExpressionModel);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteRawValue(((JavascriptExpressionModel)value).Expression);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
