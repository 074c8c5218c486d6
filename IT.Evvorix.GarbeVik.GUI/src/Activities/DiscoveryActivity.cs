using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Firebase.Crash;
using IT.Evvorix.GarbeVik.Presentation.ViewModels;
using MvvmCross.Droid.Support.V7.AppCompat;

namespace IT.Evvorix.GarbeVik.GUI.Activities
{
    /// <summary>
    /// The parent activity gives the toolbar Up navigation back to the dashboard.
    /// </summary>
    [Activity(
        Label = "@string/app_name",
        Theme = "@style/AppTheme",
        LaunchMode = LaunchMode.SingleTask,
        ParentActivity = typeof(DashboardActivity),
        ScreenOrientation = ScreenOrientation.Portrait,
        Name = "it.evvorix.garbevik.gui.activities.DiscoveryActivity"
        )]
    public class DiscoveryActivity : MvxAppCompatActivity<DiscoveryViewModel >
    {
        const string _TAG = "DiscoveryActivity";
        #region Attributes

        Android.Support.V7.Widget.Toolbar _toolbar;
        /// <summary>
        /// Set by the answer to the enable request, so the resume that follows it does not ask again.
        /// </summary>
        bool _enableBLEAnswered;

        #endregion

        #region Methods

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            //Set FireBase Log
            FirebaseCrash.Logcat(Android.Util.LogPriority.Info, _TAG, "OnCreate");
            SetContentView(Resource.Layout.activity_discovery);
            _toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(_toolbar);
        }

        private void CheckEnableBLE()
        {
            // Devices without Bluetooth have no adapter; discovery skips the prompt and does not
            // ask.
            var adapter = Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
            if (adapter == null || adapter.IsEnabled)
            {
                return;
            }
            Intent enableBtIntent = new Intent(Android.Bluetooth.BluetoothAdapter.ActionRequestEnable);
            // Request code 0b10 is 2; the result handler below compares against that value.
            StartActivityForResult(enableBtIntent, 0b10);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            _enableBLEAnswered = requestCode == 0b10;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Checked on every resume but the one that follows the user's answer, so turning
            // Bluetooth off while away prompts again on return and a refusal is not asked again
            // at once.
            if (!_enableBLEAnswered)
            {
                CheckEnableBLE();
            }
            _enableBLEAnswered = false;
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            // Forwards the results to Plugin.Permissions so that its pending permission requests
            // complete.
            Plugin.Permissions.PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The view model is disposed after base teardown and then released, so it is not
            // reused after the activity ends.
            ViewModel?.Dispose();
            ViewModel = null;
        }
        #endregion
    }
}
