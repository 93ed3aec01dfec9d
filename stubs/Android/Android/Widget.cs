// Stand-in for Mono.Android (Android.Widget): the widgets the app and its layouts use; only the members the app calls.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    public partial class TextView : View
    {
        string text = string.Empty;
        Drawable[] compoundDrawables = new Drawable[4];

        public TextView(Context context) : base(context)
        {
        }

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? string.Empty;
            }
        }

        public ImeAction ImeOptions { get; set; }

        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }

        /// <summary>
        /// The buffer type is ignored here; the text is kept only as a plain string.
        /// </summary>
        public void SetText(Java.Lang.ICharSequence text, BufferType type)
        {
            this.text = text?.ToString() ?? string.Empty;
        }

        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom)
        {
            compoundDrawables = new Drawable[4];
            int[] ids = { left, top, right, bottom };
            for (int i = 0; i < ids.Length; i++)
            {
                compoundDrawables[i] = ids[i] == 0 ? null : new ResourceDrawable(ids[i]);
            }
        }

        public Drawable[] GetCompoundDrawables()
        {
            return (Drawable[])compoundDrawables.Clone();
        }

        public void OnEditorAction(ImeAction actionCode)
        {
            EditorAction?.Invoke(this, new EditorActionEventArgs(true, actionCode));
        }

        public enum BufferType
        {
            Normal,
            Spannable,
            Editable
        }

        public partial class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId)
            {
                Handled = handled;
                ActionId = actionId;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; private set; }
        }
    }

    public partial class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public partial class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public partial class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context)
        {
        }

        public bool Checked { get; set; }
    }

    public partial class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
            ImageMatrix = new Matrix();
        }

        public Drawable Drawable { get; private set; }

        public Matrix ImageMatrix { get; set; }

        /// <summary>Stand-in only: what the view shows: the loaded URI or "@drawable/name".</summary>
        public string ShownSource
        {
            get { return Drawable?.Source; }
        }

        /// <summary>Stand-in only: the width of the shown image (from its header), -1 when unknown.</summary>
        public int ShownWidth
        {
            get { return Drawable?.IntrinsicWidth ?? -1; }
        }

        /// <summary>Stand-in only: the height of the shown image (from its header), -1 when unknown.</summary>
        public int ShownHeight
        {
            get { return Drawable?.IntrinsicHeight ?? -1; }
        }

        public virtual void SetImageDrawable(Drawable drawable)
        {
            // As Android's view root does when a view is changed off the main thread.
            if (!Android.OS.Looper.IsMainThread)
            {
                throw new Java.Lang.RuntimeException("Only the original thread that created a view hierarchy can touch its views.");
            }
            Drawable = drawable;
        }

        public void SetImageResource(int resId)
        {
            SetImageDrawable(resId == 0 ? null : new ResourceDrawable(resId));
        }

        public void SetImageBitmap(Bitmap bm)
        {
            SetImageDrawable(bm == null ? null : new BitmapDrawable(Context.Resources, bm));
        }

        public void SetScaleType(ScaleType scaleType)
        {
            ScaleTypeValue = scaleType;
        }

        internal ScaleType ScaleTypeValue { get; private set; }

        public void SetAdjustViewBounds(bool adjustViewBounds)
        {
            AdjustViewBounds = adjustViewBounds;
        }

        internal bool AdjustViewBounds { get; private set; }

        public enum ScaleType
        {
            Matrix,
            FitXy,
            FitStart,
            FitCenter,
            FitEnd,
            Center,
            CenterCrop,
            CenterInside
        }
    }

    public partial class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }

    public partial class LinearLayout : ViewGroup
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public partial class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }
    }

    public partial class ProgressBar : View
    {
        int progress;
        int max = 100;

        public ProgressBar(Context context) : base(context)
        {
        }

        public virtual int Max
        {
            get { return max; }
            set
            {
                max = Math.Max(0, value);
                progress = Math.Min(progress, max);
            }
        }

        public virtual int Progress
        {
            get { return progress; }
            set { progress = Math.Max(0, Math.Min(max, value)); }
        }
    }

    public partial class SeekBar : ProgressBar
    {
        public SeekBar(Context context) : base(context)
        {
        }

        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;

        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;

        /// <summary>Stand-in only: the user drags the thumb to progress and lets go.</summary>
        public void Drag(int progress)
        {
            StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this));
            Progress = progress;
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this));
        }

        public partial class StartTrackingTouchEventArgs : EventArgs
        {
            public StartTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; private set; }
        }

        public partial class StopTrackingTouchEventArgs : EventArgs
        {
            public StopTrackingTouchEventArgs(SeekBar seekBar)
            {
                SeekBar = seekBar;
            }

            public SeekBar SeekBar { get; private set; }
        }
    }

    public abstract partial class BaseAdapter<T> : Java.Lang.Object
    {
        public abstract T this[int position] { get; }

        public abstract int Count { get; }

        public abstract long GetItemId(int position);

        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public partial class ListView : ViewGroup
    {
        public ListView(Context context) : base(context)
        {
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }

    public partial class Toast : Java.Lang.Object
    {
        readonly string text;

        Toast(string text)
        {
            this.text = text;
        }

        /// <summary>
        /// The duration is ignored in this stub; Android uses it to choose how long the toast is
        /// shown.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public static Toast MakeText(Context context, int resId, ToastLength duration)
        {
            return new Toast(context.Resources.GetString(resId));
        }

        /// <summary>
        /// Nothing is displayed: the text is only recorded in DeviceHost.Toasts, where Android
        /// would draw the toast on screen.
        /// </summary>
        public void Show()
        {
            lock (Android.App.DeviceHost.Toasts)
            {
                Android.App.DeviceHost.Toasts.Add(text);
            }
        }
    }

    public partial class VideoView : View
    {
        public VideoView(Context context) : base(context)
        {
        }

        /// <summary>Stand-in only: the URI given to SetVideoURI.</summary>
        public Android.Net.Uri VideoUri { get; private set; }

        public bool IsPlaying { get; private set; }

        public void SetVideoURI(Android.Net.Uri uri)
        {
            VideoUri = uri;
            IsPlaying = false;
        }

        /// <summary>Plays when the URI gives bytes (the content provider, an asset or a file).</summary>
        public void Start()
        {
            using (var stream = Android.Content.ContentResolver.OpenStream(VideoUri))
            {
                IsPlaying = stream != null;
            }
        }
    }
}
