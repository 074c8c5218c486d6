/*
 * Hosts the main screen: a toolbar, a four-page swipeable pager of cached MvvmCross fragments, and
 * a tab strip with one icon per page. OnCreate builds the pager from a fixed list pairing each
 * fragment type with its view model, then attaches the tabs and a page-selected handler that sets
 * the window title. Permission results go to the permissions plugin, and the view model is
 * disposed when the activity is destroyed.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.OS;
using Firebase.Crash;
using IT.Evvorix.GarbeVik.GUI.Fragments;
using IT.Evvorix.GarbeVik.Presentation.ViewModels;
using IT.Evvorix.GarbeVik.Presentation.Resources;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using Plugin.Permissions;
using Android.Util;

namespace IT.Evvorix.GarbeVik.GUI.Activities
{
    [Activity(Label = "@string/app_name", Theme = "@style/AppTheme", Name = "it.evvorix.garbevik.gui.activities.MainActivity", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = LaunchMode.SingleTask)]
    public class MainActivity : MvxCachingFragmentCompatActivity<MainViewModel>
    {
        private const string _TAG = "MainActivity";

        #region Methods - Override

        private Toolbar _toolbar;
        /// <summary>
        /// Order matters here: the layout must be set before views are looked up, and the adapter
        /// must be in place before the tab layout reads its pages.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            FirebaseCrash.Logcat(LogPriority.Info, _TAG, "OnCreate");

            SetContentView(Resource.Layout.MainView);

            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(_toolbar);

            var viewPager = FindViewById<ViewPager>(Resource.Id.viewpager);
            if (viewPager != null)
            {
                // The order of this list is the page order, and the tab icons and the title switch
                // below use the same indexes 0 to 3.
                var _fragmentsData = new List<MvxCachingFragmentStatePagerAdapter.FragmentInfo>
                    {
                        new MvxCachingFragmentStatePagerAdapter.FragmentInfo(null,  "SensorsFragment",
                                                                             typeof(SensorsFragment),
                                                                             typeof(SensorsViewModel)),
                        new MvxCachingFragmentStatePagerAdapter.FragmentInfo(null,  "CommandsFragment",
                                                                             typeof(CommandsFragment),
                                                                             typeof(CommandsViewModel)),
                        new MvxCachingFragmentStatePagerAdapter.FragmentInfo(null,  "DataFragment",
                                                                             typeof(DataFragment),
                                                                             typeof(DataViewModel)),
                        new MvxCachingFragmentStatePagerAdapter.FragmentInfo(null,  "AlarmsFragment",
                                                                             typeof(AlarmsFragment),
                                                                             typeof(AlarmsViewModel)),
                    };

                viewPager.Adapter = new MvxCachingFragmentStatePagerAdapter(
                                        this, SupportFragmentManager, _fragmentsData);
            }

            // With four pages, a limit of 3 keeps every other page alive from any position, so no
            // fragment is torn down while swiping.
            viewPager.OffscreenPageLimit = 3;

            // Removing the handler before adding it keeps at most one subscription, so titles are
            // not set twice.
            viewPager.PageSelected -= ViewPager_PageSelected;
            viewPager.PageSelected += ViewPager_PageSelected;

            var tabLayout = FindViewById<TabLayout>(Resource.Id.tabs);
            // SetupWithViewPager creates one tab per adapter page, so GetTabAt(0) to GetTabAt(3)
            // rely on exactly four pages being registered.
            tabLayout.SetupWithViewPager(viewPager);
            tabLayout.GetTabAt(0).SetIcon(Resource.Mipmap.ic_sensors);
            tabLayout.GetTabAt(1).SetIcon(Resource.Mipmap.ic_commands);
            tabLayout.GetTabAt(2).SetIcon(Resource.Mipmap.ic_exchange);
            tabLayout.GetTabAt(3).SetIcon(Resource.Mipmap.ic_alarm);

            // A null bundle means a fresh start rather than a restore after recreation, so the
            // first detail is shown only once.
            if (bundle == null)
            {
                ViewModel.ShowFirstDetailCommand.Execute();
            }
        }

        private void ViewPager_PageSelected(object sender, Android.Support.V4.View.ViewPager.PageSelectedEventArgs e)
        {
            if(e.Position < 0)
            {
                return;
            }

            // Each page index maps to its resource title; an index above 3 matches no case and
            // leaves the current title unchanged.
            switch (e.Position)
            {
                case 0: //Sensors Fragment
                    Title = GuiResources.title_sensors;
                    break;

                case 1: //Commands Fragment
                    Title = GuiResources.title_commands;
                    break;

                case 2: //Data Exchange Fragment
                    Title = GuiResources.title_data;
                    break;

                case 3: //Alarms Fragment
                    Title = GuiResources.title_alarms;
                    break;
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
            // Forwards the result to the permissions plugin so its pending request can complete;
            // the base method is not called.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int itemId = item.ItemId;

            // The toolbar home button is reported as handled without doing anything; all other
            // items go to the base handling.
            if (itemId == Android.Resource.Id.Home)
            {
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The body is empty, so the base back handling, such as closing the activity, does not
        /// run.
        /// </summary>
        public override void OnBackPressed()
        {
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The view model is disposed and its reference cleared, so the null check keeps a
            // second OnDestroy from disposing it again.
            if (ViewModel != null)
            {
                ViewModel.Dispose();
                ViewModel = null;
            }
        }
        #endregion
    }
}
