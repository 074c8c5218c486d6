/*
 * Menu screen view model that adds nothing to BaseViewModel beyond passing the dialogs service on.
 */
using Acr.UserDialogs;
using IT.Evvorix.GarbeVik.Business.Services;
using MvvmCross.Core.ViewModels;
using IT.Evvorix.GarbeVik.Business.Extensions;
using IT.Evvorix.GarbeVik.Presentation.Resources;
using Plugin.Permissions;

namespace IT.Evvorix.GarbeVik.Presentation.ViewModels
{
    public class MenuViewModel : BaseViewModel
    {
        public MenuViewModel(IUserDialogs dialogs) : base(dialogs)
        {
        }
    }
}
