/*
 * A swipe-to-refresh layout that hides its spinner as soon as the user pulls. Each constructor
 * attaches one handler to Refresh that sets Refreshing back to false.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using MvvmCross.Droid.Support.V4;

namespace IT.Evvorix.GarbeVik.GUI.Widgets
{
    [Register("it.evvorix.garbevik.gui.widgets.MvxCustomSwipeRefreshLayout")]
    public class MvxCustomSwipeRefreshLayout : MvxSwipeRefreshLayout
    {
        #region Constructors

        public MvxCustomSwipeRefreshLayout(Context context) : base(context)
        {
            // Removing the handler before adding it keeps at most one subscription, whichever
            // constructors run.
            this.Refresh -= this.MvxCustomSwipeRefreshLayout_Refresh;
            this.Refresh += this.MvxCustomSwipeRefreshLayout_Refresh;
        }

        public MvxCustomSwipeRefreshLayout(Context context, IAttributeSet attributes) : base(context, attributes)
        {
            this.Refresh -= this.MvxCustomSwipeRefreshLayout_Refresh;
            this.Refresh += this.MvxCustomSwipeRefreshLayout_Refresh;
        }

        /// <summary>
        /// Xamarin uses this constructor when it wraps a Java object that was already created on
        /// the Android side.
        /// </summary>
        protected MvxCustomSwipeRefreshLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            this.Refresh -= this.MvxCustomSwipeRefreshLayout_Refresh;
            this.Refresh += this.MvxCustomSwipeRefreshLayout_Refresh;
        }

        #endregion

        #region Events triggers

        void MvxCustomSwipeRefreshLayout_Refresh(object sender, EventArgs e)
        {
            this.Refreshing = false;
        }

        #endregion
    }
}
