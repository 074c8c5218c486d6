/*
 * Backs the start screen. On Start it checks whether stored history files exist. It offers
 * navigation to discovery and uploads every history file on demand. The view model passes itself
 * as the progress receiver for each upload and turns reported pairs into a percentage for
 * UpdateProgress.
 */
using System;
using MvvmCross.Core.ViewModels;
using System.Windows.Input;
using System.Threading.Tasks;
using IT.Evvorix.GarbeVik.Business.Services;
using IT.Evvorix.GarbeVik.Presentation.Resources;
using IT.Evvorix.GarbeVik.PlatOne.Entities;
using Acr.UserDialogs;

namespace IT.Evvorix.GarbeVik.Presentation.ViewModels
{
    public class DashboardViewModel : BaseViewModel, IProgress<Tuple<long, long>>
    {
        IHistoryStorageService _historyStorage;

        private bool
             _hasHistoryFiles;

        public bool HasHistoryFiles
        {
            get { return _hasHistoryFiles; }
            private set
            {
                if (Equals(_hasHistoryFiles, value))
                {
                    return;
                }

                _hasHistoryFiles = value;
                RaisePropertyChanged();
            }
        }

        public DashboardViewModel(IHistoryStorageService storage,  IUserDialogs dialogs) : base(dialogs)
        {
            _historyStorage = storage;
        }

        /// <summary>
        /// Runs as async void, so errors from the file lookup are handled here. A null or empty
        /// file array makes HasHistoryFiles false.
        /// </summary>
        public override async void Start()
        {
            base.Start();
            try
            {              
                var files = await _historyStorage.GetHistoryFilesAsync().ConfigureAwait(false);
                HasHistoryFiles = files?.Length > 0;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        public ICommand ShowDiscoveryCommand
        {
            get
            {
                return new MvxCommand(OnShowDiscovery);
            }
        }
        private void OnShowDiscovery()
        {
            ShowViewModel<DiscoveryViewModel>();
        }

        public ICommand SendHistoryCommand
        {
            get
            {
                return new MvxAsyncCommand(OnSendHistoryAsync);
            }
        }

        /// <summary>
        /// Reloads the file list on each run so HasHistoryFiles stays current. With no files it
        /// shows CoreResources.history_no_files and sends nothing. Files are sent one after another
        /// in the returned order, and an exception stops the remaining ones.
        /// </summary>
        private async Task OnSendHistoryAsync()
        {
            try
            {
                await ShowLoadingForLongOperationAsync(async () =>
                {
                    var files = await _historyStorage.GetHistoryFilesAsync().ConfigureAwait(false);
                    HasHistoryFiles = files?.Length > 0;
                    if (files == null || files.Length == 0)
                    {
                        ShowError(CoreResources.history_no_files);
                        return false;
                    }
                    foreach (var file in files)
                    {
                        await _historyStorage.SendHistoryFileAsync(file, this).ConfigureAwait(false);
                    }
                    return true;
                }).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
               HandleException(ex);
            }
        }

        public void Report(Tuple<long, long> value)
        {
            // Integer arithmetic truncates: (250, 1000) gives 25, and (999, 1000) gives 99.
            var result = value.Item1 * 100 / value.Item2;
            UpdateProgress((int)result);
        }
    }
}
