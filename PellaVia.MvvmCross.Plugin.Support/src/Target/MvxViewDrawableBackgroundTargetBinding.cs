/*
 * Binds an integer drawable resource id onto a View's background, one-way by default. Null or
 * non-int values are traced as a warning and ignored. Any int goes to SetBackgroundResource, and
 * exceptions from it are logged and rethrown.
 */
using System;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform.Platform;

namespace PellaVia.MvvmCross.Plugin.Support.Target
{
    public class MvxViewDrawableBackgroundTargetBinding : MvxConvertingTargetBinding
    {
        protected View View => (View)base.Target;

        public override Type TargetType => typeof(int);

        public MvxViewDrawableBackgroundTargetBinding(View view) : base(view)
        {
        }
        public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        protected override void SetValueImpl(object target, object value)
        {
            if (!(value is int))
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Value was not a valid Drawable");
                return;
            }

            try
            {
                // Unlike the ImageView counterpart, there is no zero check here, so an id of 0 is
                // passed on to SetBackgroundResource as is.
                var drawableId = int.Parse("" + value);
                View.SetBackgroundResource(drawableId);
            }
            catch (Exception ex)
            {
                MvxTrace.Error(ex.ToLongString());
                throw;
            }
        }
    }
}
