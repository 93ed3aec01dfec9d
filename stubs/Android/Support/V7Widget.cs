// Stand-in for Xamarin.Android.Support.v7.RecyclerView / CardView (Android.Support.V7.Widget): only the members the app calls.
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Support.V7.Widget
{
    /// <summary>Binds every item of its adapter at once: one view holder per item, its ItemView a child.</summary>
    public partial class RecyclerView : ViewGroup
    {
        Adapter adapter;
        LayoutManager layout;
        readonly List<ItemDecoration> decorations = new List<ItemDecoration>();

        public RecyclerView(Context context) : base(context)
        {
        }

        public void SetAdapter(Adapter adapter)
        {
            this.adapter?.recyclerViews.Remove(this);
            this.adapter = adapter;
            adapter?.recyclerViews.Add(this);
            Bind();
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            this.layout = layout;
            Bind();
        }

        public void AddItemDecoration(ItemDecoration decor)
        {
            // Decorations are only stored, never drawn or offset, unlike RecyclerView.
            decorations.Add(decor);
        }

        void Bind()
        {
            RemoveAllViews();
            if (adapter == null || layout == null)
            {
                return;
            }
            // The layout manager only has to be non-null; its kind and orientation never affect
            // placement.
            for (int position = 0; position < adapter.ItemCount; position++)
            {
                int viewType = adapter.GetItemViewType(position);
                ViewHolder holder = adapter.OnCreateViewHolder(this, viewType);
                holder.ItemViewType = viewType;
                holder.AdapterPosition = position;
                adapter.OnBindViewHolder(holder, position);
                AddView(holder.ItemView);
            }
        }

        public abstract partial class Adapter : Java.Lang.Object
        {
            internal readonly List<RecyclerView> recyclerViews = new List<RecyclerView>();

            public abstract int ItemCount { get; }

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public virtual int GetItemViewType(int position)
            {
                return 0;
            }

        }

        public abstract partial class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                // A null itemView is accepted here; the library's ViewHolder throws
                // IllegalArgumentException.
                ItemView = itemView;
                AdapterPosition = -1;
            }

            public View ItemView { get; private set; }

            public int AdapterPosition { get; internal set; }

            public int ItemViewType { get; internal set; }
        }

        public abstract partial class LayoutManager : Java.Lang.Object
        {
        }

        public abstract partial class ItemDecoration : Java.Lang.Object
        {
        }
    }

    public partial class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context)
        {
        }
    }

    public partial class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public const int Horizontal = LinearLayout.Horizontal;
        public const int Vertical = LinearLayout.Vertical;

        public DividerItemDecoration(Context context, int orientation)
        {
        }
    }

    public partial class CardView : FrameLayout
    {
        public CardView(Context context) : base(context)
        {
        }
    }
}
