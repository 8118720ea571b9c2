// Stand-in for Android.Views.View, ViewGroup and Window (Mono.Android): views keep state and fire the events of touches.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;

namespace Android.Views
{
    /// <summary>
    /// Views here are never measured, laid out or drawn: Width and Height echo the layout
    /// parameters, and padding, minimum height and window styling are dropped. Clicks and focus
    /// changes fire only when code or the host calls for them.
    /// </summary>
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        Start = 8388611,
        End = 8388613,
    }

    public interface IViewParent
    {
    }

    public class CalledFromWrongThreadException : Android.Util.AndroidRuntimeException
    {
        public CalledFromWrongThreadException(string message) : base(message)
        {
        }
    }

    public class WindowManagerBadTokenException : Android.Util.AndroidRuntimeException
    {
        public WindowManagerBadTokenException(string message) : base(message)
        {
        }
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;

        ViewStates _visibility;
        bool _enabled = true;
        ViewGroup.LayoutParams _layoutParameters;

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Id { get; set; } = NoId;

        /// <summary>Stand-in only: the id's name as the layout wrote it (for the host).</summary>
        internal string IdName { get; set; }

        public IViewParent Parent => ParentGroup;

        internal ViewGroup ParentGroup { get; set; }

        /// <summary>Set on the root view of a window (activity, dialog, popup) while that window is shown.</summary>
        internal bool WindowShown { get; set; }

        internal bool IsWindowRoot { get; set; }

        public bool IsAttachedToWindow
        {
            get
            {
                var view = this;
                while (view.ParentGroup != null) view = view.ParentGroup;
                return view.IsWindowRoot && view.WindowShown;
            }
        }

        /// <summary>As Android's ViewRootImpl.checkThread: a shown view belongs to the main thread.</summary>
        internal void CheckThread()
        {
            if (!Looper.MainLooper.IsCurrentThread && IsAttachedToWindow)
                throw new CalledFromWrongThreadException("Only the original thread that created a view hierarchy can touch its views.");
        }

        public ViewStates Visibility
        {
            get => _visibility;
            set
            {
                if (_visibility == value) return;
                CheckThread();
                _visibility = value;
            }
        }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                CheckThread();
                _enabled = value;
            }
        }

        public ViewGroup.LayoutParams LayoutParameters
        {
            get => _layoutParameters;
            set
            {
                CheckThread();
                // Android throws NullPointerException for null here, not ArgumentNullException.
                _layoutParameters = value ?? throw new ArgumentNullException(nameof(value), "Layout parameters cannot be null");
            }
        }

        internal void SetLayoutParametersQuietly(ViewGroup.LayoutParams value) => _layoutParameters = value;

        public Java.Lang.Object Tag { get; set; }

        // Nothing is laid out: sizes are those the layout parameters ask for, 0 when they match or wrap.
        public int Width => Math.Max(0, _layoutParameters?.Width ?? 0);

        public int Height => Math.Max(0, _layoutParameters?.Height ?? 0);

        public int MeasuredWidth => Width;

        public int MeasuredHeight => Height;

        public bool HasFocus { get; internal set; }

        internal int BackgroundResource { get; private set; }

        internal Color? BackgroundColor { get; private set; }

        public Android.Graphics.Drawables.Drawable Background { get; set; }

        /// <summary>
        /// On Android this replaces Background with the resource's drawable; here only the id is
        /// kept and Background stays as it was, and SetBackgroundColor likewise leaves Background
        /// alone.
        /// </summary>
        public void SetBackgroundResource(int resid) => BackgroundResource = resid;

        public void SetBackgroundColor(Color color) => BackgroundColor = color;

        public void SetPadding(int left, int top, int right, int bottom)
        {
        }

        public void SetMinimumHeight(int minHeight)
        {
        }

        public void RequestLayout()
        {
        }

        public event EventHandler Click;

        public event EventHandler<FocusChangeEventArgs> FocusChange;

        /// <summary>Stand-in only: whether anything listens for clicks (the host's touch lands on such a view).</summary>
        internal bool HasClickListeners => Click != null;

        public virtual bool PerformClick()
        {
            var handler = Click;
            if (handler == null) return false;
            handler(this, EventArgs.Empty);
            return true;
        }

        /// <summary>Stand-in only: the host moves the focus.</summary>
        internal void SetFocus(bool hasFocus)
        {
            if (HasFocus == hasFocus) return;
            HasFocus = hasFocus;
            FocusChange?.Invoke(this, new FocusChangeEventArgs(hasFocus));
        }

        public T FindViewById<T>(int id) where T : View => Cast<T>(FindViewById(id), id);

        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        internal static T Cast<T>(View view, int id) where T : View
        {
            if (view == null || view is T typed) return (T)view;
            throw new InvalidCastException($"View '{view.IdName ?? id.ToString()}' is a {view.GetType().FullName}, not a {typeof(T).FullName}");
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        internal IReadOnlyList<View> Children => _children;

        public void AddView(View child) => AddView(child, -1);

        public void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        public void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public void AddView(View child, int index, LayoutParams @params)
        {
            // Android throws IllegalArgumentException for a null child and IllegalStateException
            // for a child that already has a parent; here these are System exceptions, so catches
            // written for the Java.Lang types miss them.
            if (child == null) throw new ArgumentNullException(nameof(child), "Cannot add a null child view to a ViewGroup");
            if (child.ParentGroup != null) throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            CheckThread();
            child.SetLayoutParametersQuietly(@params);
            child.ParentGroup = this;
            if (index < 0 || index > _children.Count) _children.Add(child);
            else _children.Insert(index, child);
        }

        public void RemoveView(View view)
        {
            CheckThread();
            if (_children.Remove(view)) view.ParentGroup = null;
        }

        public void RemoveAllViews()
        {
            CheckThread();
            foreach (var child in _children) child.ParentGroup = null;
            _children.Clear();
        }

        internal virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        /// <summary>The layout parameters a child written in a layout gets (Android's generateLayoutParams(AttributeSet)).</summary>
        internal virtual LayoutParams GenerateLayoutParams(int width, int height, float weight) => new LayoutParams(width, height);

        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var child in _children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null) return found;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int LeftMargin { get; set; }

            public int TopMargin { get; set; }

            public int RightMargin { get; set; }

            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }
    }

    /// <summary>A window: an activity's, a dialog's. Its decor view is the root of what it shows.</summary>
    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            DecorView = new Android.Widget.FrameLayout(context) { IsWindowRoot = true };
        }

        public View DecorView { get; }

        /// <summary>
        /// Android puts the content in a FrameLayout with id android.R.id.content nested inside the
        /// decor view; here the decor view itself holds the content and has no such id.
        /// </summary>
        internal Android.Widget.FrameLayout Content => (Android.Widget.FrameLayout)DecorView;

        public void SetBackgroundDrawableResource(int resId)
        {
        }

        public void SetTitleColor(Color textColor)
        {
        }

        public void SetLayout(int width, int height)
        {
        }
    }
}
