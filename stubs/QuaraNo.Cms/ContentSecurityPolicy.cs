// Stand-in for the CMS platform's Content-Security-Policy (QuaraNo.Cms.CSP): the request's policy
// with the font and style sources the library fills.
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaraNo.Cms.CSP
{
    public enum ContentSecurityPolicySource
    {
        UnsafeInline
    }

    public class ContentSecurityPolicy
    {
        readonly List<string> domains = new List<string>();

        public ContentSecurityPolicySource? Source { get; set; }

        public void AddDomain(string domain)
        {
            if (!domains.Contains(domain))
                domains.Add(domain);
        }

        public override string ToString()
        {
            var sources = new[] { "'self'" }.Concat(domains);
            return string.Join(" ", Source == ContentSecurityPolicySource.UnsafeInline ? sources.Append("'unsafe-inline'") : sources);
        }
    }

    /// <summary>The request's policy; its text is the header's value.</summary>
    public class ContentSecurityPolicyDirective
    {
        public ContentSecurityPolicy FontSrc { get; set; }
        public ContentSecurityPolicy StyleSrc { get; set; }

        public override string ToString()
        {
            var directives = new List<string>();
            if (FontSrc != null)
                directives.Add("font-src " + FontSrc);
            if (StyleSrc != null)
                directives.Add("style-src " + StyleSrc);
            return string.Join("; ", directives);
        }

        /// <summary>"host[:port]" of an absolute URL, null for a relative one.</summary>
        public static string GetDomainNameAndPort(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                ? uri.Authority
                : null;
        }
    }
}
