using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Ralrarex.Droid.Utils.Font
{
	/// <summary>
	/// Keeps one typeface per font asset, created when its collection is added.
	/// </summary>
	public class FontManager
	{
		public static FontManager Instance { get; } = new FontManager();

		readonly Dictionary<string, Typeface> _typefaces = new Dictionary<string, Typeface>();

		/// <summary>
		/// Fonts already added are kept, so calling this again costs nothing.
		/// </summary>
		public void AddFontCollection(Context context, List<string> assetNames)
		{
			foreach (var name in assetNames)
			{
				if (!_typefaces.ContainsKey(name))
					_typefaces[name] = Typeface.CreateFromAsset(context.Assets, name);
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException for a font not added yet.
		/// </summary>
		public Typeface GetTypeface(string assetName)
		{
			return _typefaces[assetName];
		}
	}
}
