/*
 * Shows the commands screen bound to CommandsViewModel in MainViewModel's content frame, using the
 * dark theme. Its lifecycle overrides only call the base.
 */
using Android.OS;
using Android.Runtime;
using IT.Evvorix.GarbeVik.Presentation.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Shared.Attributes;
using Android.Support.Design.Widget;
using MvvmCross.Droid.Support.V4;
using Android.Views;
using MvvmCross.Binding;
using Android.Widget;
using PellaVia.MvvmCross.Plugin.Support.Views;

namespace IT.Evvorix.GarbeVik.GUI.Fragments
{
    /// <summary>
    /// These attributes place the fragment in the content_frame of the activity hosting
    /// MainViewModel and fix its Java class name.
    /// </summary>
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame)]
    [Register("it.evvorix.garbevik.gui.fragments.CommandsFragment")]
    public class CommandsFragment : BaseFragment<CommandsViewModel>
    {
        protected override int FragmentId => Resource.Layout.fragment_commands;
        public override string Title => Presentation.Resources.GuiResources.title_commands;
        public override int ThemeId => Resource.Style.DarkTheme;
        /// <summary>
        /// MenuItemId ties this screen to the nav_sensor_commands entry of the navigation menu.
        /// </summary>
        public override int MenuItemId => Resource.Id.nav_sensor_commands;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        public override void OnResume()
        {

            base.OnResume();
        }

    }
}
