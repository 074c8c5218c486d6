/*
 * Gives the app's screen fragments a common base. Each subclass supplies a layout id, which is
 * inflated with MvvmCross bindings, and may override its title, theme and menu item. The generic
 * form adds a typed ViewModel. Both the toolbar's Home item and a click received as listener go
 * back through the activity.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Droid.BindingContext;
using IT.Evvorix.GarbeVik.Presentation.ViewModels;
using Android.Support.V7.Widget;
using Android.Widget;
using Android.Graphics.Drawables;

namespace IT.Evvorix.GarbeVik.GUI.Fragments
{
    public abstract class BaseFragment : MvxFragment ,View.IOnClickListener
    {

        protected abstract int FragmentId { get; }

        public virtual string Title => string.Empty;
        public virtual int ThemeId => 0;
        public virtual int MenuItemId => 0;

        protected BaseFragment()
        {
            // RetainInstance keeps the fragment instance when the activity is recreated, for
            // example on a configuration change, so its fields survive.
            RetainInstance = true;
        }

        private int GetAttribute(Context ctx, int attribute)
        {
            var typedValue = new Android.Util.TypedValue();
            ctx.Theme.ResolveAttribute(attribute, typedValue, true);
            return typedValue.Data;
        }

        private void SetStatuBarColor(int aColorARGB)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // Inflates FragmentId with a null parent and returns that view in place of the base
            // one. HasOptionsMenu lets OnOptionsItemSelected receive the toolbar's items.
            var v = this.BindingInflate(FragmentId, null);
            HasOptionsMenu = true;
            return v;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            {
                Activity.OnBackPressed();
            }
            return base.OnOptionsItemSelected(item);
        }

        void View.IOnClickListener.OnClick(View v)
        {
            Activity.OnBackPressed();
        }
    }

    public abstract class BaseFragment<TViewModel> : BaseFragment
        where TViewModel : class, MvvmCross.Core.ViewModels.IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            // This is a plain cast: a null view model gives null, and a view model of another type
            // throws InvalidCastException.
            get => (TViewModel)base.ViewModel;
            set => base.ViewModel = value;
        }
    }
}
