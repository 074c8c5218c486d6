/*
 * Binds an integer drawable resource id onto an ImageView's image, one-way by default. Values that
 * are not ints, and the id 0, are traced as warnings and ignored, so the current image stays. Any
 * other id goes straight to SetImageResource, and exceptions from it are logged and rethrown.
 */
using System;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform.Platform;

namespace PellaVia.MvvmCross.Plugin.Support.Target
{
    public class MvxImageViewDrawableSrcTargetBinding : MvxConvertingTargetBinding
    {
        public MvxImageViewDrawableSrcTargetBinding(ImageView imageView) : base(imageView)
        {

        }

        public override Type TargetType => typeof(int);

        protected ImageView ImageView => (ImageView)base.Target;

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
                // Round-trips the boxed int through its string form, so an int input yields the
                // same number, e.g. 5 becomes "5" and then 5 again.
                var drawableId = int.Parse("" + value);
                // Zero is treated as no drawable, so the image already shown is kept.
                if (drawableId == 0)
                {
                    MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Value 0 is not a valid Drawable");
                    return;
                }

                ImageView.SetImageResource(drawableId);
            }
            catch (Exception ex)
            {
                MvxTrace.Error(ex.ToLongString());
                throw;
            }
        }
    }
}
