/*
 * Binds a drawable resource name string from the view model onto an ImageView's image.
 * SetValueImpl resolves the name against the application package's drawable resources. Values that
 * are not strings, and names that resolve to no resource, produce a warning trace and return
 * early. Otherwise the image is set, and any exception from that is logged in full and rethrown.
 */
using System;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform.Platform;

namespace PellaVia.MvvmCross.Plugin.Support.Target
{
    public class MvxImageViewDrawableSrcNameTargetBinding : MvxAndroidTargetBinding
    {
        public MvxImageViewDrawableSrcNameTargetBinding(ImageView imageView) : base(imageView)
        {
        }

        public override Type TargetType => typeof(string);

        protected ImageView ImageView => (ImageView)base.Target;

        protected override void SetValueImpl(object target, object value)
        {
            // A null value also fails this type test, so clearing the bound property leaves the
            // previous image in place.
            if (!(value is string))
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Value '{0}' could not be parsed as a valid string identifier", value);
                return;
            }

            // GetIdentifier returns 0 when the package has no drawable of that name, for example a
            // misspelled name, and the check below turns that into a warning instead of a call.
            var drawableId = this.AndroidGlobals.ApplicationContext.Resources.GetIdentifier((string)value, "drawable", this.AndroidGlobals.ApplicationContext.PackageName);
            if (drawableId == 0)
            {
                MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Value '{0}' was not a known drawable name", value);
                return;
            }

            try
            {
                this.ImageView.SetImageResource(drawableId);
            }
            catch (Exception ex)
            {
                MvxTrace.Error(ex.ToLongString(), new object[0]);
                throw;
            }
        }
    }
}
