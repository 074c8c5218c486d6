/*
 * Shows the alarms screen bound to AlarmsViewModel inside MainViewModel's content frame, and gives
 * BaseFragment its layout, title, theme and navigation menu item.
 */
using Android.Widget;
using Android.Runtime;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Binding.BindingContext;
using Android.OS;
using IT.Evvorix.GarbeVik.Presentation.ViewModels;
using Android.Support.Design.Widget;
using Android.Views;

namespace IT.Evvorix.GarbeVik.GUI.Fragments
{
    /// <summary>
    /// MvvmCross places this fragment in the content_frame view of the activity that hosts
    /// MainViewModel, and Register fixes its Java class name.
    /// </summary>
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame)]
    [Register("it.evvorix.garbevik.gui.fragments.AlarmsFragment")]
    public class AlarmsFragment : BaseFragment<AlarmsViewModel>
    {
        protected override int FragmentId => Resource.Layout.fragment_alarms;
        public override string Title => Presentation.Resources.GuiResources.title_alarms;
        /// <summary>
        /// BaseFragment returns 0 for ThemeId and MenuItemId, so these overrides give this screen
        /// its own style and menu entry.
        /// </summary>
        public override int ThemeId => Resource.Style.GreenTheme;
        public override int MenuItemId => Resource.Id.nav_sensor_alarms;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

    }
}
