/*
 * Shows the data screen bound to DataViewModel in MainViewModel's content frame, with the orange
 * theme and the nav_sensor_data menu entry.
 */
using Android.OS;
using Android.Runtime;
using MvvmCross.Droid.Shared.Attributes;
using IT.Evvorix.GarbeVik.Presentation.ViewModels;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Android.Widget;

namespace IT.Evvorix.GarbeVik.GUI.Fragments
{
    /// <summary>
    /// The fragment is hosted in the content_frame view of the activity showing MainViewModel, and
    /// Register gives its Java class a fixed name.
    /// </summary>
    [MvxFragment(typeof(MainViewModel), Resource.Id.content_frame)]
    [Register("it.evvorix.garbevik.gui.fragments.DataFragment")]
    public class DataFragment : BaseFragment<DataViewModel>
    {
        protected override int FragmentId => Resource.Layout.fragment_data;
        public override string Title => Presentation.Resources.GuiResources.title_data;
        public override int ThemeId => Resource.Style.OrangeTheme;
        public override int MenuItemId => Resource.Id.nav_sensor_data;

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
        }   
    }
}
