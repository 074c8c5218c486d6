/*
 * An image view that always reports a square size, with its height forced to match its measured
 * width.
 */
using System;
using Android.Content;
using Android.Util;
using MvvmCross.Binding.Droid.Views;

namespace PellaVia.MvvmCross.Plugin.Support.Views
{

    public class MvxSquareImageView : MvxImageView
    {

        /// <summary>
        /// A JNI handle constructor, used by the Android runtime when it wraps an existing Java
        /// instance.
        /// </summary>
        protected MvxSquareImageView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        public MvxSquareImageView(Context ctx) : base(ctx)
        {
        }

        public MvxSquareImageView(Context ctx, IAttributeSet attrs) : base(ctx, attrs)
        {

        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // The base measure runs first so MeasuredWidth reflects the width spec. The height is
            // then replaced regardless of the height spec, e.g. 320 by 180 becomes 320 by 320.
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            var w = MeasuredWidth;
            SetMeasuredDimension(w, w);
        }
    }
}
