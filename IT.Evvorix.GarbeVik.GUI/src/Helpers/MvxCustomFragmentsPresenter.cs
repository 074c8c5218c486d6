/*
 * Extends MvvmCross's fragment presenter. Errors while showing a fragment are caught so they do
 * not reach the caller. Intents for activities that a user action requests carry ClearTop. Setup
 * builds this presenter and registers it.
 */
using MvvmCross.Droid.Shared.Presenter;
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.Views;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Debug = System.Diagnostics.Debug;

namespace IT.Evvorix.GarbeVik.GUI.Helpers
{
    public class MvxCustomFragmentsPresenter : MvxFragmentsPresenter
    {
        public MvxCustomFragmentsPresenter(IEnumerable<Assembly> AndroidViewAssemblies) : base(AndroidViewAssemblies)
        {

        }

        protected override void ShowActivity(MvxViewModelRequest request, MvxViewModelRequest fragmentRequest = null)
        {
            base.ShowActivity(request, fragmentRequest);
        }

        protected override void ShowFragment(MvxViewModelRequest request)
        {
            try
            {
                // Any exception from here is caught and dropped, so the request ends without the
                // fragment and without an error.
                base.ShowFragment(request);
            }
            catch(Exception ex)
            {
                // TRY catch nesesario cuando la app esta en segundo plano y llegan triggers , shit happends!
            }
  
        }

        protected override Intent CreateIntentForRequest(MvxViewModelRequest request)
        {
            var intent = base.CreateIntentForRequest(request);
            // With ClearTop, if the target activity is already in the task, the activities above
            // it are closed instead of a new copy being stacked on top.
            if(request.RequestedBy == MvxRequestedBy.UserAction)
                intent.AddFlags(ActivityFlags.ClearTop);
            return intent;
        }
    }
}
