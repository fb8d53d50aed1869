// Stand-in for the CMS platform's common helpers (QuaraNo.Common, .Localization, .Extensions):
// conversion, expression and tag helpers. Called members only.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq.Expressions;
using System.Net;
using System.Reflection;
using System.Text;

namespace QuaraNo.Common
{
    public static class CommonExtensions
    {
        /// <summary>Converts text to T; null or empty gives default, enum names parse.</summary>
        public static T To<T>(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return default;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)(type.IsEnum ? Enum.Parse(type, value, true) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
        }

        public static PropertyInfo GetProperty<M, P>(this Expression<Func<M, P>> expression)
        {
            return (expression.Body as MemberExpression)?.Member as PropertyInfo;
        }
    }
}

namespace QuaraNo.Common.Localization
{
    public static class LocalizationExtensions
    {
        /// <summary>The member's [Display(Name)] or [DisplayName], else null.</summary>
        public static string GetDisplayName(this MemberExpression expression, IServiceProvider services)
        {
            return expression.Member.GetCustomAttribute<DisplayAttribute>()?.GetName()
                ?? expression.Member.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName;
        }
    }
}

namespace QuaraNo.Common.Extensions
{
    public static class SimpleXmlTagGenerator
    {
        /// <summary>&lt;tag a="v" …&gt;&lt;/tag&gt;, the values attribute-encoded.</summary>
        public static string Create(string tag, IDictionary<string, string> attributes)
        {
            var xml = new StringBuilder("<").Append(tag);
            foreach (var attribute in attributes)
                xml.Append(' ').Append(attribute.Key).Append("=\"").Append(WebUtility.HtmlEncode(attribute.Value)).Append('"');
            return xml.Append("></").Append(tag).Append('>').ToString();
        }
    }
}
