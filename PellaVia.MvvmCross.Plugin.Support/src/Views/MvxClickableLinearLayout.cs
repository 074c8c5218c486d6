/*
 * A linear layout whose generated item views report taps through the ItemClick command. The
 * constructor chain supplies a MvxClickableLinearLayoutAdapter and subscribes OnItemClick to its
 * click delegate. The adapter passes each tapped row's data context back, and OnItemClick executes
 * ItemClick when the command allows it. Dispose removes the subscription again.
 */
using System.Windows.Input;
using Android.Content;
using Android.Util;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Platform.Core;

namespace PellaVia.MvvmCross.Plugin.Support.Views
{
    public class MvxClickableLinearLayout : MvxLinearLayout
    {
        public MvxClickableLinearLayout(Context context, IAttributeSet attrs) :
            this(context, attrs, new MvxClickableLinearLayoutAdapter(context))
        {
        }

        public MvxClickableLinearLayout(Context context, IAttributeSet attrs, MvxClickableLinearLayoutAdapter adapter) :
            base(context, attrs, adapter)
        {
            (Adapter as MvxClickableLinearLayoutAdapter).OnItemClick += OnItemClick;
        }

        public ICommand ItemClick { get; set; }

        public void OnItemClick(object item)
        {
            // With no command set, enabled stays true, but the null-conditional Execute below then
            // does nothing. With a command, CanExecute(item) decides whether Execute runs.
            var enabled = true;
            if (ItemClick != null)
            {
                enabled = ItemClick.CanExecute(item);
            }

            if (enabled)
            {
                ItemClick?.Execute(item);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                var adapter = Adapter as MvxClickableLinearLayoutAdapter;
                if (adapter != null)
                    adapter.OnItemClick -= OnItemClick;
            }

            base.Dispose(disposing);
        }
    }
}
