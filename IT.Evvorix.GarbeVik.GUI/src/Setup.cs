/*
 * Configures MvvmCross for the Android app. It sets the assemblies searched for layout views and
 * value converters, the custom binding targets, the fragment presenter and the debug trace. It
 * also starts early services: Firebase Remote Config, the MQTT settings and dialogs. The
 * SplashScreen launcher starts this setup. LinkerPleaseInclude keeps members that bindings reach
 * only through reflection.
 */
using Android.Content;
using PellaVia.MvvmCross.Plugin.Support.Target;
using IT.Evvorix.GarbeVik.Business.Services;
using IT.Evvorix.GarbeVik.GUI.Config;
using IT.Evvorix.GarbeVik.GUI.Helpers;
using IT.Evvorix.GarbeVik.Presentation;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Shared.Presenter;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Platform;
using System;
using System.Collections.Generic;
using System.Reflection;
using Acr.UserDialogs;
using Android.App;
using PellaVia.MvvmCross.Plugin.Support.Converters;
using PellaVia.MvvmCross.Plugin.Support.Views;
using Android.Support.Design.Widget;
using Firebase.RemoteConfig;
using System.Threading.Tasks;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Android.Support.Percent;
using Android.Support.V7.Widget;

namespace IT.Evvorix.GarbeVik.GUI
{
    public class Setup : MvxAndroidSetup
    {
        public Setup(Context applicationContext) : base(applicationContext)
        {
        }

        protected override IMvxApplication CreateApp()
        {
            return new Presentation.App();
        }

        protected override IEnumerable<Assembly> AndroidViewAssemblies
        {
            get
            {
                // A new list is built on every read, starting from the base assemblies, so views
                // from the support, design, percent and recycler libraries can be named in
                // layouts. CreateViewPresenter passes this same getter to the presenter.
                var assemblies = new List<Assembly>(base.AndroidViewAssemblies);
                assemblies.Add(typeof(MvxSquareImageView).Assembly);
                //Percent
                assemblies.Add(typeof(PercentRelativeLayout).Assembly);
                //Design
                assemblies.Add(typeof(NavigationView).Assembly);
                assemblies.Add(typeof(FloatingActionButton).Assembly);
                //V7 compatibility
                assemblies.Add(typeof(Android.Support.V7.Widget.GridLayout).Assembly);
                assemblies.Add(typeof(Android.Support.V7.Widget.Toolbar).Assembly);
                //V4 Compatibility
                assemblies.Add(typeof(DrawerLayout).Assembly);
                assemblies.Add(typeof(ViewPager).Assembly);
                //Recycler
                assemblies.Add(typeof(MvxSwipeRefreshLayout).Assembly);
                assemblies.Add(typeof(MvxRecyclerView).Assembly);
                return assemblies;
            }
        }

        protected override IEnumerable<Assembly> ValueConverterAssemblies
        {
            get
            {
                // Adds the assembly holding StringCompare, so MvvmCross finds its value converters
                // along with the base ones.
                var assemblies = new List<Assembly>(base.ValueConverterAssemblies);
                assemblies.Add(typeof(StringCompare).Assembly);
                return assemblies;
            }
        }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            // The base factories are registered first. The four names added here, such as Image or
            // BackgroundName, can then be used as binding targets on an ImageView or any View. The
            // AppCompat helper adds its own factories last.
            base.FillTargetFactories(registry);
            registry.RegisterCustomBindingFactory<ImageView>("Image", (imageView) => new MvxImageViewDrawableSrcTargetBinding(imageView));
            registry.RegisterCustomBindingFactory<ImageView>("ImageName", (imageView) => new MvxImageViewDrawableSrcNameTargetBinding(imageView));
            registry.RegisterCustomBindingFactory<View>("Background", (view) => new MvxViewDrawableBackgroundTargetBinding(view));
            registry.RegisterCustomBindingFactory<View>("BackgroundName", view => new MvxViewDrawableBackgroundNameTargetBinding(view));
            MvxAppCompatSetupHelper.FillTargetFactories(registry);
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = new MvxCustomFragmentsPresenter(AndroidViewAssemblies);
            // Registering the same instance lets code that resolves IMvxAndroidViewPresenter reach
            // this presenter instead of building another.
            Mvx.RegisterSingleton<IMvxAndroidViewPresenter>(presenter);
            return presenter;
        }

        protected override IMvxTrace CreateDebugTrace()
        {
            return new DebugTrace();
        }

        protected override void InitializeFirstChance()
        {
            base.InitializeFirstChance();
            // Defaults from the XML resource let MqttConfiguration return usable values before any
            // fetch has finished, and also when a fetch fails.
            FirebaseRemoteConfig.Instance.SetDefaults(Resource.Xml.defaults_remote_config);
            // The continuation runs only when the fetch ran to completion, so a failed or
            // cancelled fetch leaves the current values active. Activated values appear on the
            // next read, because MqttConfiguration reads Remote Config on every property access.
            FirebaseRemoteConfig.Instance.FetchAsync().ContinueWith(prevTask =>
            {
                FirebaseRemoteConfig.Instance.ActivateFetched();
            }, TaskContinuationOptions.OnlyOnRanToCompletion);
            // The MqttConfiguration singleton is created the first time IMqttConfiguration is
            // resolved, not here.
            Mvx.LazyConstructAndRegisterSingleton<IMqttConfiguration, MqttConfiguration>();
            // The lambda is called whenever a dialog needs a host, so each dialog attaches to the
            // activity that is on top at that moment.
            UserDialogs.Init(() => Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity);
            MvxBindingTrace.TraceBindingLevel = MvxTraceLevel.Diagnostic;
        }
    }

    /// <summary>
    /// This is the launcher activity. MvxSplashScreenActivity shows vwSplashScreen while setup
    /// runs, and NoHistory removes it from the back stack once another activity starts.
    /// </summary>
    [Activity(
    Label = "@string/app_name",
    MainLauncher = true,
    Icon = "@drawable/ic_launcher",
    Theme = "@style/AppTheme.Splash",
    ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait,
    NoHistory = true)]
    public class SplashScreen : MvxSplashScreenActivity
    {
        public SplashScreen()
            : base(Resource.Layout.vwSplashScreen)
        {
        }
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
        }
    }

    /// <summary>
    /// Nothing shown calls these methods. Each one references event handlers and properties that
    /// bindings reach only by reflection, so the linker keeps those members when it strips unused
    /// code.
    /// </summary>
    public class LinkerPleaseInclude
    {
        public void Include(Button button)
        {
            button.Click += (s, e) => button.Text = button.Text ?? "";
        }

        public void Include(CheckBox checkBox)
        {
            checkBox.CheckedChange += (sender, args) => checkBox.Checked = !checkBox.Checked;
        }
        public void Include(Android.Widget.ImageView imageView)
        {
        }

        public void Include(Switch @switch)
        {
            @switch.CheckedChange += (sender, args) => @switch.Checked = !@switch.Checked;
        }

        public void Include(View view)
        {
            view.Click += (s, e) => view.ContentDescription = view.ContentDescription ?? "";
        }

        public void Include(TextView text)
        {
            text.TextChanged += (sender, args) => text.Text = text.Text ?? "";
            text.Hint = text.Hint ?? "";
        }

        public void Include(CheckedTextView text)
        {
            text.TextChanged += (sender, args) => text.Text = text.Text ?? "";
            text.Hint = text.Hint ?? "";
        }

        public void Include(CompoundButton cb)
        {
            cb.CheckedChange += (sender, args) => cb.Checked = !cb.Checked;
        }

        public void Include(SeekBar sb)
        {
            sb.ProgressChanged += (sender, args) => sb.Progress = sb.Progress + 1;
        }

        public void Include(Activity act)
        {
            act.Title = act.Title ?? "";
        }

        public void Include(System.Collections.Specialized.INotifyCollectionChanged changed)
        {
            changed.CollectionChanged += (s, e) => string.Format("{0}{1}{2}{3}{4}", e.Action, e.NewItems, e.NewStartingIndex, e.OldItems, e.OldStartingIndex);
        }

        public void Include(System.Windows.Input.ICommand command)
        {
            command.CanExecuteChanged += (s, e) => { if (command.CanExecute(null)) command.Execute(null); };
        }

        /// <summary>
        /// Constructing an MvxPropertyInjector references its constructor, so the linker keeps it.
        /// </summary>
        public void Include(MvxPropertyInjector injector)
        {
            injector = new MvxPropertyInjector();
        }

        public void Include(System.ComponentModel.INotifyPropertyChanged changed)
        {
            changed.PropertyChanged += (sender, e) => { var test = e.PropertyName; };
        }
    }
}
