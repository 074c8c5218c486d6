/*
 * Binds a drawable resource name string onto any View's background, one-way by default. The name
 * is looked up among the drawable resources of the application context's package. Null or
 * non-string values, and names that resolve to 0, produce a warning trace and leave the background
 * as it was. A resolved id is applied with SetBackgroundResource, and any exception there is
 * logged in full before being rethrown.
 */
using System;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform.Platform;

namespace PellaVia.MvvmCross.Plugin.Support.Target
{
    public class MvxViewDrawableBackgroundNameTargetBinding : MvxAndroidTargetBinding
    {
        protected View View => (View)base.Target;

        public MvxViewDrawableBackgroundNameTargetBinding(View view) : base(view)
        {
        }

        public override Type TargetType => typeof(string);

        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            if (!(value is string))
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Value '{0}' could not be parsed as a valid string identifier", value);
                return;
            }

            // The lookup uses the application context rather than the view's own context, so names
            // are matched in the package given by ApplicationContext.PackageName.
            var drawableId = this.AndroidGlobals.ApplicationContext.Resources.GetIdentifier((string)value, "drawable", this.AndroidGlobals.ApplicationContext.PackageName);
            if (drawableId == 0)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Value '{0}' was not a known drawable name", value);
                return;
            }

            try
            {
                View.SetBackgroundResource(drawableId);
            }
            catch (Exception ex)
            {
                MvxTrace.Error(ex.ToLongString(), new object[0]);
                throw;
            }
        }
    }
}
