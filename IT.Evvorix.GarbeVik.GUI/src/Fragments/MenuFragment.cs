/*
 * Hosts the navigation drawer menu bound to MenuViewModel. It inflates the menu layout, listens
 * for taps on items and keeps one item checked at a time by remembering the last item it checked.
 * A tap highlights the item, then starts a short delay that is not awaited.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Views;
using IT.Evvorix.GarbeVik.Presentation.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Binding.Droid.BindingContext;
using Android.Widget;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Android.Support.V7.Widget;

namespace IT.Evvorix.GarbeVik.GUI.Fragments
{
    [Register("it.evvorix.garbevik.gui.fragments.MenuFragment")]
    public class MenuFragment : MvxFragment<MenuViewModel>, NavigationView.IOnNavigationItemSelectedListener
    {
        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            var v = this.BindingInflate(Resource.Layout.fragment_menu, null);
            _navigationView = v.FindViewById<NavigationView>(Resource.Id.nav_view);
            _navigationView.SetNavigationItemSelectedListener(this);
            // A null tint list leaves the menu icons in their own colours instead of the tint that
            // NavigationView applies.
            _navigationView.ItemIconTintList = null;
            return v;
        }

        private void Banner_Click(object sender, EventArgs e)
        {
        }
        #region Attributes
        NavigationView _navigationView;
        IMenuItem _previousMenuItem;
        #endregion

        public void SetMenuItemHighlight(IMenuItem menuItem)
        {
            _previousMenuItem?.SetChecked(false);
            menuItem.SetChecked(true);
            _previousMenuItem = menuItem;
        }

        /// <summary>
        /// Does nothing until OnCreateView has set _navigationView. After that it looks up the item
        /// by id and highlights it.
        /// </summary>
        public void SetMenuItemHighlight(int itemId)
        {
            if (_navigationView == null) return;
            var item = _navigationView.Menu.FindItem(itemId);
            this.SetMenuItemHighlight(item);
        }

        public bool OnNavigationItemSelected(IMenuItem item)
        {
            SetMenuItemHighlight(item);
            Navigate(item.ItemId);
            // Returning true tells NavigationView to show the item as selected.
            return true;
        }

        /// <summary>
        /// Waits 300 ms and then finishes, and the caller does not await it.
        /// </summary>
        async Task Navigate(int itemId)
        {
            await Task.Delay(TimeSpan.FromMilliseconds(300));
        }
    }
}
