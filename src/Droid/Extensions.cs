/*
 * Small Android helpers for turning text with HTML and CRLF breaks into styled text, wrapping web
 * addresses in anchor tags and wiring click actions. They also keep a view's height tied to its
 * width and give a view a rounded, bordered background.
 */
using System;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Ralrarex.Droid.Views;
using Java.Lang;
using Android.OS;

namespace Droid
{
    public static class StringExtensions
    {
        public static ISpanned Formatted(this string str)
        {
            // Null becomes an empty string so Replace and FromHtml get valid input.
            if (string.IsNullOrEmpty(str))
                str = string.Empty;
            
            // HTML ignores raw line breaks, so each CRLF becomes a <br/>; a lone \n is left as it
            // is.
            str = str.Replace("\r\n", "<br/>");
            // Android N and later use the overload that takes a mode; older versions only have the
            // single-argument form.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                return Html.FromHtml(str, FromHtmlOptions.ModeLegacy);
            }
            
            return Html.FromHtml(str);
        }

        
    }

    public static class StringExtension
    {
        /// <summary>
        /// Makes each http(s) address in the text a link, for Formatted.
        /// </summary>
        public static string FormatUrl(string str)
        {
            return string.IsNullOrEmpty(str) ? str : System.Text.RegularExpressions.Regex.Replace(str, @"https?://[^\s<]+", "<a href=\"$0\">$0</a>");
        }
    }

    public static class ViewExtensions
    {
        /// <summary>
        /// Runs the action when the view is touched (clicked).
        /// </summary>
        public static void OnTouch(this View view, Action onTouch)
        {
            // Each call adds another handler; earlier handlers stay attached.
            view.Click += (sender, e) => onTouch();
        }

        public static void SetRatioToWidth(this View view, float ration)
        {
            GlobalLayoutListener listener = new GlobalLayoutListener(view, true);
            listener.GlobalLayout += (object sender, EventArgs args) =>
            {
                int imgWidth = view.MeasuredWidth;
                // After layout, the height becomes the width divided by ration; for example, a
                // measured width of 300 and a ration of 1.5 give 200. Views without layout
                // parameters are left unchanged.
                int newH = (int)((float)imgWidth / ration);
                if (view.LayoutParameters != null)
                {
                    view.LayoutParameters.Height = newH;
                    view.RequestLayout();
                }
            };
        }
    }
}

namespace Droid.Extensions
{
    public static class LayoutExtensions
    {
        /// <summary>
        /// Gives the view a background with rounded corners and a coloured border, sizes in pixels.
        /// </summary>
        public static void AddRoundBackground(this View view, int cornerRadius, int strokeWidth, Color strokeColor)
        {
            var shape = new Android.Graphics.Drawables.GradientDrawable();
            shape.SetCornerRadius(cornerRadius);
            shape.SetStroke(strokeWidth, strokeColor);
            view.Background = shape;
        }
    }
}
