/*
 * Stores downloaded history per device serial and uploads the files. Creation, appending of
 * Measure lists and completion take no file argument, so they act on one current file, whose state
 * IsHistoryFileOpen reports. Upload progress arrives as a pair of longs.
 */
using IT.Evvorix.GarbeVik.PlatOne.Entities;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace IT.Evvorix.GarbeVik.Business.Services
{
    public interface IHistoryStorageService
    {
        bool IsHistoryFileOpen { get; }

        Task<bool> HistoryAlreadyExistsAsync(string aDeviceSerial);

        Task<bool> SendHistoryFileAsync(string aFile, IProgress<Tuple<long, long>> aProgress = null, CancellationToken aCancelToken = default(CancellationToken));

        Task<string[]> GetHistoryFilesAsync();

        Task<bool> CreateNewHistoryFileAsync(string aDeviceSerial);

        Task AppendHistoryDataAsync(IList<Measure> measures);

        Task CompleteHistoryFileAsync(bool success);
    }
}
