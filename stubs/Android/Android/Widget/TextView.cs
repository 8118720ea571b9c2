// Stand-in for Android.Widget's text views, buttons, compound buttons and image views (Mono.Android).
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public class TextView : View
    {
        string _text = string.Empty;
        ICharSequence _formatted;

        public TextView(Context context) : base(context)
        {
        }

        public string Text
        {
            get => _text;
            set
            {
                CheckThread();
                SetText(value ?? string.Empty, null);
            }
        }

        public ICharSequence TextFormatted
        {
            get => _formatted ?? new SpannedString(_text);
            set
            {
                CheckThread();
                SetText(value?.ToString() ?? string.Empty, value);
            }
        }

        void SetText(string text, ICharSequence formatted)
        {
            var before = _text.Length;
            _text = text;
            _formatted = formatted;
            TextChanged?.Invoke(this, new TextChangedEventArgs(text, 0, before, text.Length));
        }

        internal void SetTextQuietly(string text) => _text = text;

        public string Hint { get; set; }

        public Typeface Typeface { get; set; }

        public IMovementMethod MovementMethod { get; set; }

        public GravityFlags Gravity { get; set; }

        public float TextSize { get; set; } = 14f;

        internal Color? TextColor { get; private set; }

        public void SetTextColor(Color color) => TextColor = color;

        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public abstract class CompoundButton : Button
    {
        bool _checked;

        protected CompoundButton(Context context) : base(context)
        {
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                CheckThread();
                _checked = value;
                OnCheckedSet();
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        internal void SetCheckedQuietly(bool value) => _checked = value;

        internal virtual void OnCheckedSet()
        {
        }

        public virtual void Toggle() => Checked = !Checked;

        /// <summary>A click toggles, then tells the click listeners, as on Android.</summary>
        public override bool PerformClick()
        {
            Toggle();
            base.PerformClick();
            // Always true here; Android's CompoundButton returns what View.performClick returns,
            // which is false when no click listener is set.
            return true;
        }

        internal int ButtonDrawable { get; private set; }

        public void SetButtonDrawable(int resId) => ButtonDrawable = resId;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked)
            {
                IsChecked = isChecked;
            }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context)
        {
        }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context)
        {
        }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context)
        {
        }

        /// <summary>A checked radio button stays checked when clicked.</summary>
        public override void Toggle()
        {
            if (!Checked) Checked = true;
        }

        // Checking one button of a RadioGroup unchecks the others.
        internal override void OnCheckedSet()
        {
            if (!Checked || !(ParentGroup is RadioGroup group)) return;
            foreach (var child in group.Children)
                if (child != this && child is RadioButton other && other.Checked) other.Checked = false;
        }
    }

    public class ImageView : View
    {
        Drawable _drawable;

        public ImageView(Context context) : base(context)
        {
        }

        public Drawable Drawable => _drawable;

        /// <summary>Stand-in only: the latest Picasso request for this view (older answers are dropped).</summary>
        internal object PicassoRequest { get; set; }

        /// <summary>Stand-in only: the source of the last Picasso request when it failed.</summary>
        internal string PicassoFailed { get; set; }

        internal Color? ColorFilter { get; private set; }

        internal ScaleType Scale { get; private set; }

        public void SetImageResource(int resId)
        {
            CheckThread();
            _drawable = resId == 0 ? null : new Drawable { Source = "@" + (Content.Res.ResourceTable.Kind(resId) ?? "drawable") + "/" + (Content.Res.ResourceTable.Name(resId) ?? resId.ToString()) };
        }

        public void SetImageDrawable(Drawable drawable)
        {
            CheckThread();
            _drawable = drawable;
        }

        public void SetImageBitmap(Bitmap bm) => SetImageDrawable(bm == null ? null : new BitmapDrawable(null, bm));

        public void SetColorFilter(Color color) => ColorFilter = color;

        public void ClearColorFilter() => ColorFilter = null;

        public void SetScaleType(ScaleType scaleType) => Scale = scaleType;

        /// <summary>
        /// Only three of Android's eight scale types are defined here.
        /// </summary>
        public sealed class ScaleType : Java.Lang.Object
        {
            readonly string _name;

            ScaleType(string name)
            {
                _name = name;
            }

            public static ScaleType FitCenter { get; } = new ScaleType("FIT_CENTER");

            public static ScaleType CenterCrop { get; } = new ScaleType("CENTER_CROP");

            public static ScaleType FitXy { get; } = new ScaleType("FIT_XY");

            public override string ToString() => _name;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }
}
