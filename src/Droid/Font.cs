/*
 * Registers two bundled .otf font files with FontManager and exposes their typefaces. Init must
 * run with a context before the typefaces can be found.
 */
using Android.Content;
using Android.Graphics;
using System.Collections.Generic;
using Ralrarex.Droid.Utils.Font;

namespace Droid
{
    public static class Font
    {
        private const string _HelveticaBdCn = "helveticabdcn.otf";
        private const string _HelveticaCn = "helveticacn.otf";

        public static void Init( Context context)
        {
            var fonts = new List<string> {_HelveticaBdCn, _HelveticaCn};
            FontManager.Instance.AddFontCollection(context,fonts);

        }

        public static Typeface HelveticaBdCn
	    {
		    get
		    {
                try
                {
                    // Any exception from the lookup turns into null, so callers must handle a
                    // missing typeface.
                    return FontManager.Instance.GetTypeface(Font._HelveticaBdCn);
                }
                catch
                {
                    return null;
                }
		    }
	    }

        public static Typeface HelveticaCn
	    {
		    get
		    {
                try
                {
                    return FontManager.Instance.GetTypeface(Font._HelveticaCn);
                }
                catch
                {
                    return null;
                }
		    }
	    }


    }
}
