/*
 * Launch step that MvvmCross runs once at startup; it ignores the hint and always opens the
 * dashboard view model.
 */
using IT.Evvorix.GarbeVik.Presentation.ViewModels;
using MvvmCross.Core.ViewModels;

namespace IT.Evvorix.GarbeVik.Presentation
{
    public class AppStart : MvxNavigatingObject, IMvxAppStart
    {
        /// <summary>
        /// Start in dashboard
        /// </summary>
        public void Start(object hint = null)
        {
            ShowViewModel<DashboardViewModel>();
        }
    }
}
