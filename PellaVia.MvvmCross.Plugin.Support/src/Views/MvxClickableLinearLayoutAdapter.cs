/*
 * An adapter that makes every item view it returns clickable and forwards the clicked item's data
 * context to the OnItemClick delegate.
 */
using Android.Content;
using Android.Views;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Platform.Core;

namespace PellaVia.MvvmCross.Plugin.Support.Views
{
    public class MvxClickableLinearLayoutAdapter : MvxAdapterWithChangedEvent, View.IOnClickListener
    {
        public delegate void ItemClickDelegate(object item);

        public ItemClickDelegate OnItemClick;

        public MvxClickableLinearLayoutAdapter(Context context) : base(context)
        {
        }

        protected override View GetView(int position, View convertView, ViewGroup parent, int templateId)
        {
            var view = base.GetView(position, convertView, parent, templateId);
            // The adapter itself is the listener for every row, so one OnClick serves all
            // positions. The row is identified by its data context, not its position.
            view.SetOnClickListener(this);

            return view;
        }

        public void OnClick(View v)
        {
            // Clicks on views that are not IMvxDataConsumer, or that arrive when there is no
            // subscriber, are dropped.
            var viewHolder = v as IMvxDataConsumer;
            if (viewHolder != null && OnItemClick != null)
                OnItemClick(viewHolder.DataContext);
        }
    }
}
