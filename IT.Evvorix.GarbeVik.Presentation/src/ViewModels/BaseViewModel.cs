/*
 * Common base for the view models. It holds the dialog service and exposes IsLoading and IsChanged
 * for binding. Dialog helpers marshal progress, loading and alert dialogs onto the main thread.
 * ShowLoadingForLongOperationAsync serializes long operations across every view model with one
 * static lock. It shows a dialog and sets IsLoading while the work runs, and always clears both
 * afterwards.
 */
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using Nito.AsyncEx;
using System;
using System.Threading.Tasks;

namespace IT.Evvorix.GarbeVik.Presentation.ViewModels
{
    /// <summary>
    /// Base view model for all views
    /// </summary>
    public class BaseViewModel : MvxViewModel
    {
        private IUserDialogs _dialogs;
        /// <summary>
        /// Set only while a percent-style operation is running, and null otherwise; UpdateProgress
        /// relies on that to do nothing outside one.
        /// </summary>
        private IProgressDialog _progress;

        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            private set
            {
                if (Equals(_isLoading, value)) return;
                _isLoading = value;
                RaisePropertyChanged();
            }
        }

        private bool _isChanged;
        public bool IsChanged
        {
            get { return _isChanged; }
            private set
            {
                if (Equals(_isChanged, value)) return;
                _isChanged = value;
                RaisePropertyChanged();
            }
        }

         public BaseViewModel(IUserDialogs dialogs)
        {
            _dialogs = dialogs;
            // Property change events are raised on whatever thread sets the property, which after
            // ConfigureAwait(false) can be a background thread.
            ShouldAlwaysRaiseInpcOnUserInterfaceThread(false);
        }

        private void ShowProgressDialog()
        {
            InvokeOnMainThread(() =>
            {
                // The dialog is created and shown inside the main-thread callback, so _progress
                // becomes non-null only once that callback runs.
                _progress = _dialogs.Progress(null, null, null, true, null);
                _progress.Show();
            });
           
        }
        private void HideProgressDialog()
        {
            InvokeOnMainThread(() =>
            {
                _progress?.Hide();
                _progress?.Dispose();
                _progress = null;
            });
        }
        protected void UpdateProgress(int percentVal)
        {
            // The null check runs on the caller's thread before marshalling. A call made before
            // ShowProgressDialog's callback has run is dropped.
            if (_progress == null) return;
            InvokeOnMainThread(() =>
            {
                _progress.PercentComplete = percentVal;
            });
        }
        private void ShowLoadingDialog()
        {
            InvokeOnMainThread(() =>
            {
                _dialogs.ShowLoading(null, null);
            });
        }
        private void HideLoadingDialog()
        {
            InvokeOnMainThread(() => {
                _dialogs.HideLoading();
            });
        }
        protected void HandleException(Exception ex)
        {
            // Only the exception message reaches the user; the exception itself is not rethrown.
            ShowError(ex.Message);
        }
        protected void ShowError(string aMessage)
        {
            InvokeOnMainThread(() =>{
                _dialogs.Alert(aMessage, null, null);
            });


        }

        /// <summary>
        /// Static, so one lock is shared by every view model instance. A second long operation
        /// anywhere waits until the first finishes. The lock is not reentrant, so func must not
        /// call this method again.
        /// </summary>
        private static readonly AsyncLock _asyncLock = new AsyncLock();
        /// <summary>
        /// hasPercentValue picks a progress dialog that UpdateProgress can advance; otherwise an
        /// indeterminate loading spinner is shown. The func result is returned to the caller, and
        /// its exceptions propagate after the dialog is hidden.
        /// </summary>
        protected async Task<T> ShowLoadingForLongOperationAsync<T>(Func<Task<T>> func, bool hasPercentValue = false)
        {
            using(await _asyncLock.LockAsync().ConfigureAwait(false))
            {
                try
                {
                    if (hasPercentValue)
                    {
                        ShowProgressDialog();
                    }
                    else
                    {
                        ShowLoadingDialog();
                    }
                    IsLoading = true;
                    // After ConfigureAwait(false) the code may continue off the UI thread,
                    // including the finally block. That is why every dialog call goes through
                    // InvokeOnMainThread.
                    return await func().ConfigureAwait(false);
                }
                catch(Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // The finally block runs on success and on failure, so the dialog and
                    // IsLoading never stay set after the operation ends.
                    IsLoading = false;
                    if (hasPercentValue)
                    {
                        HideProgressDialog();
                    }
                    else
                    {
                        HideLoadingDialog();
                    }
                    
                }
            }
            
        }




    }
}
