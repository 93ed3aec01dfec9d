// Stand-in for Mono.Android (Android.Text, Android.Text.Method): HTML to plain text and movement methods; only the members the app calls.
using System.Net;
using System.Text.RegularExpressions;

namespace Android.Text
{
    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        OptionUseCssColors = 256
    }

    public partial interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public partial class SpannedString : Java.Lang.Object, ISpanned
    {
        readonly string text;

        public SpannedString(string text)
        {
            // A null text becomes empty here, where Android's SpannedString constructor needs a
            // text.
            this.text = text ?? string.Empty;
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static partial class Html
    {
        public static ISpanned FromHtml(string source)
        {
            return FromHtml(source, FromHtmlOptions.ModeLegacy);
        }

        /// <summary>The text without tags: white space collapsed as HTML does, line breaks for br and blocks, entities decoded.</summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            // The flags are ignored and no spans (links, styles) are kept, unlike Android's
            // conversion.
            string text = Regex.Replace(source ?? string.Empty, @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</?(p|div|h[1-6]|ul|ol|li|blockquote)\b[^>]*>", "\n\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", string.Empty);
            text = Regex.Replace(text, @" *\n *", "\n");
            text = Regex.Replace(text, @"\n{3,}", "\n\n");
            return new SpannedString(WebUtility.HtmlDecode(text).Trim());
        }
    }
}

namespace Android.Text.Method
{
    public partial interface IMovementMethod : Android.Runtime.IJavaObject
    {
    }

    public partial class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        static LinkMovementMethod instance;

        public static IMovementMethod Instance
        {
            // Android's shared instance makes links in text tappable; this one does nothing.
            get { return instance ?? (instance = new LinkMovementMethod()); }
        }
    }
}
