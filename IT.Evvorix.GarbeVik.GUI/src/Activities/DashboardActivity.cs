/*
 * Hosts the dashboard screen for DashboardViewModel. On creation it logs to Firebase Crash,
 * inflates its layout and installs that layout's toolbar as the action bar.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using MvvmCross.Droid.Support.V7.AppCompat;
using IT.Evvorix.GarbeVik.Presentation.ViewModels;
using Android.Support.V7.App;
using Android.Support.V4.Widget;
using Android.Widget;
using Android.Support.V7.Widget;
using IT.Evvorix.GarbeVik.Business.Services;
using IT.Evvorix.GarbeVik.Presentation.Resources;
using MvvmCross.Platform;
using Firebase.Crash;
using Android.Support.Design.Widget;
using Android.Runtime;
using Android.Content;

namespace IT.Evvorix.GarbeVik.GUI.Activities
{
    /// <summary>
    /// SingleTask keeps at most one instance of this activity in its task, and Name fixes its Java
    /// class name rather than leaving a generated one.
    /// </summary>
    [Activity(
        Label = "@string/app_name",
        Theme = "@style/AppTheme",
        LaunchMode = LaunchMode.SingleTask,
        ScreenOrientation = ScreenOrientation.Portrait,
        Name = "it.evvorix.garbevik.gui.activities.DashboardActivity"
    )]
    public class DashboardActivity : MvxAppCompatActivity<DashboardViewModel>
    {
        const string _TAG = "DashboardActivity";
        #region Attributes
        Android.Support.V7.Widget.Toolbar _toolbar;
        #endregion

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            //Set FireBase Log
            FirebaseCrash.Logcat(Android.Util.LogPriority.Info, _TAG, "OnCreate");
            SetContentView(Resource.Layout.activity_dashboard);
            // This has to run after SetContentView, because FindViewById finds the toolbar only
            // once the layout is inflated.
            _toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(_toolbar);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }


    }
}
