using Android.OS;
using Android.Runtime;
using IT.Evvorix.GarbeVik.Presentation.ViewModels;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Android.Support.V7.Widget;
using Android.Support.Design.Widget;
using MvvmCross.Droid.Support.V4;
using Android.Views;
using IT.Evvorix.GarbeVik.GUI.Helpers;

namespace IT.Evvorix.GarbeVik.GUI.Fragments
{
    /// <summary>
    /// Sensor values screen, shown in the MainViewModel content frame with the gray theme and its
    /// own drawer entry.
    /// </summary>
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame)]
    [Register("it.evvorix.garbevik.gui.fragments.SensorsFragment")]
    public class SensorsFragment : BaseFragment<SensorsViewModel>
    {
        protected override int FragmentId => Resource.Layout.fragment_sensors;
        public override string Title => Presentation.Resources.GuiResources.title_sensors;
        public override int ThemeId => Resource.Style.GrayTheme;
        public override int MenuItemId => Resource.Id.nav_sensor_values;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }

        /// <summary>
        /// Teardown is left entirely to the base class; no view state is released here.
        /// </summary>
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
