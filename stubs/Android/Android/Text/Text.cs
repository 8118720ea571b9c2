// Stand-in for Android.Text (Mono.Android): HTML to styled text (kept as its plain text) and TextView's change event.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Java.Lang;

namespace Android.Text
{
    /// <summary>
    /// Html.FromHtml here keeps only the plain text: the result carries no styling or link spans,
    /// unlike the Spanned that Android returns.
    /// </summary>
    public interface ISpanned : ICharSequence
    {
    }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        ModeCompact = 63,
    }

    public static class Html
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        /// <summary>The text as Android shows it: tags dropped, entities decoded, white space collapsed, breaks kept.</summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            // The flags argument is ignored, so every mode gives the legacy result; on Android,
            // compact mode separates block elements with one line break rather than two.
            var text = source ?? string.Empty;
            text = Regex.Replace(text, @"<(script|style)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"\s+", " ");
            text = Regex.Replace(text, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</?(p|div|h[1-6])\b[^>]*>", "\n\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<li\b[^>]*>", "\n• ", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            text = WebUtility.HtmlDecode(text);
            text = Regex.Replace(text, @" *\n *", "\n");
            text = Regex.Replace(text, @"\n{3,}", "\n\n").Trim('\n');
            return new SpannedString(text);
        }
    }

    public class SpannedString : Java.Lang.Object, ISpanned
    {
        readonly string _text;

        public SpannedString(string text)
        {
            _text = text ?? string.Empty;
        }

        public int Length() => _text.Length;

        public char CharAt(int index) => _text[index];

        public IEnumerator<char> GetEnumerator() => _text.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public override string ToString() => _text;
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }
}
