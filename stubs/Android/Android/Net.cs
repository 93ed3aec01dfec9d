// Stand-in for Mono.Android (Android.Net): Uri with Parse, its parts and Uri.Builder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Net
{
    public abstract partial class Uri : Java.Lang.Object
    {
        string text;

        public static Uri Parse(string uriString)
        {
            return new StringUri(uriString);
        }

        public static string Decode(string s)
        {
            return s == null ? null : System.Uri.UnescapeDataString(s);
        }

        public static string Encode(string s)
        {
            // EscapeDataString also escapes ! ' ( ) *, while Android's Uri.encode leaves those
            // characters intact, so encoded strings can differ from the device's.
            return s == null ? null : System.Uri.EscapeDataString(s);
        }

        public string Scheme { get; private set; }

        public string Authority { get; private set; }

        public string EncodedPath { get; private set; }

        public string Path
        {
            get { return Decode(EncodedPath); }
        }

        public IList<string> PathSegments
        {
            get { return (EncodedPath ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Decode).ToList(); }
        }

        public override string ToString()
        {
            return text;
        }

        /// <summary>scheme:[//authority]path[?query][#fragment]; an opaque URI (geo:...) has no path.</summary>
        sealed class StringUri : Uri
        {
            public StringUri(string uriString)
            {
                text = uriString;
                string rest = uriString.Split('#')[0];
                int colon = rest.IndexOf(':');
                int firstSeparator = rest.IndexOfAny(new[] { '/', '?' });
                if (colon > 0 && (firstSeparator < 0 || colon < firstSeparator))
                {
                    Scheme = rest.Substring(0, colon);
                    rest = rest.Substring(colon + 1);
                }
                if (Scheme != null && !rest.StartsWith("/"))
                {
                    return;
                }
                rest = rest.Split('?')[0];
                if (rest.StartsWith("//"))
                {
                    int slash = rest.IndexOf('/', 2);
                    Authority = slash < 0 ? rest.Substring(2) : rest.Substring(2, slash - 2);
                    rest = slash < 0 ? string.Empty : rest.Substring(slash);
                }
                EncodedPath = rest;
            }
        }

        public sealed partial class Builder : Java.Lang.Object
        {
            string scheme;
            string authority;
            string path = string.Empty;

            public Builder Scheme(string scheme)
            {
                this.scheme = scheme;
                return this;
            }

            public Builder Authority(string authority)
            {
                this.authority = authority;
                return this;
            }

            public Builder Path(string path)
            {
                this.path = path == null ? string.Empty : string.Join("/", path.Split('/').Select(Encode));
                return this;
            }

            public Builder AppendPath(string newSegment)
            {
                path = (path.EndsWith("/") ? path : path + "/") + Encode(newSegment);
                return this;
            }

            public Uri Build()
            {
                string text = (scheme == null ? string.Empty : scheme + ":") + (authority == null ? string.Empty : "//" + authority);
                if (path != string.Empty && authority != null && !path.StartsWith("/"))
                {
                    text += "/";
                }
                return Parse(text + path);
            }
        }
    }
}
