using IT.Evvorix.GarbeVik.Business.Mappers;
using IT.Evvorix.GarbeVik.PlatOne.Entities;
using IT.Evvorix.GarbeVik.PlatOne.Services;
using PellaVia.Plugin.IO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using IT.Evvorix.GarbeVik.PlatOne.Helpers;
using IT.Evvorix.GarbeVik.Business.Constants;

namespace IT.Evvorix.GarbeVik.Business.Services
{
    /// <summary>
    /// Writes one downloaded history at a time into a temp folder, moves it to the history folder
    /// when complete, and later uploads and deletes it.
    /// </summary>
    public class HistoryStorageService : IHistoryStorageService
    {
        private const string _TEMP_HISTORY_DIR = "HISTORY_TEMP";
        /// <summary>
        /// Each file in this folder is named by the device serial, and its presence blocks a new
        /// download for that serial.
        /// </summary>
        private const string _HISTORY_DIR = "HISTORY5";

        private StreamWriter _sw;
        private IMqttService _mqttSvc;
        private IMqttConfiguration _config;
        private string _serial = "";

        public HistoryStorageService(IMqttService mqttSvc, IMqttConfiguration configuration)
        {
            _mqttSvc = mqttSvc;
            _config = configuration;
        }

        public bool IsHistoryFileOpen
        {
            get { return _sw != null; }
        }

        /// <summary>
        /// The file name is used as the device serial in the publish topic.
        /// </summary>
        public async Task<bool> SendHistoryFileAsync(string aFile, IProgress<Tuple<long, long>> aNotifier = null,CancellationToken aCancelToken = new CancellationToken())
        {
            var deviceSerial = Path.GetFileName(aFile);
            _mqttSvc.Connect(_config.Address, _config.Port, _config.UseSsl);
            try
            {
                using (var stream = await CrossIO.File.OpenAsync(aFile, CrossFileMode.Open, CrossFileAccess.Read))
                using (var sr = new StreamReader(stream))
                {

                    if (sr.BaseStream.Length > 0)
                    {
                        // A measure with id 61 and value 0 is published ahead of the lines, only when
                        // the file is not empty.
                        var zeroMeasure = new Measure(SensorsId.InfoNotification, DateTime.UtcNow, 0);

                        await _mqttSvc.PublishHistoryAsync(_config.BaseTopic, deviceSerial, zeroMeasure).ConfigureAwait(false);
                        // Progress is the byte position of the reader's stream against its length, so
                        // it tracks buffered reads, not lines sent.
                        aNotifier.Report(sr.BaseStream.Position, sr.BaseStream.Length);
                    }

                    string line;
                    while ((line = await sr.ReadLineAsync()) != null)
                    {
                        Measure m = null;
                        try
                        {
                            // Lines that fail to parse are skipped without stopping the upload.
                            m = MeasuresMapper.CreateEntity(line);
                        }
                        catch (Exception e)
                        {
                            //Ignoramos el error y avanzamos a la siguiente linea
                            continue;
                        }

                        await _mqttSvc.PublishHistoryAsync(_config.BaseTopic, deviceSerial, m).ConfigureAwait(false);
                        // Cancellation is checked after each publish, so a cancelled upload leaves the
                        // file in place; the connection is closed below.
                        aCancelToken.ThrowIfCancellationRequested();
                        aNotifier.Report(sr.BaseStream.Position, sr.BaseStream.Length);
                    }
                }
            }
            finally
            {
                _mqttSvc.Disconnect();
            }

            // The file is deleted only after every line was read, so an exception earlier keeps it
            // for a later retry.
            await CrossIO.File.DeleteAsync(aFile).ConfigureAwait(false);
            return true;
        }
        /// <summary>
        /// Devuelve los archivos de historial disponibles en formato json. (el nombre del archivo es el serial del dispositivo)
        /// </summary>
        /// <returns></returns>
        public async Task<string[]> GetHistoryFilesAsync()
        {
            var path = CrossIO.FileSystem.ToAbsolutePath(_HISTORY_DIR);
            await CrossIO.Directory.CreateDirectoryAsync(path).ConfigureAwait(false);

            return await CrossIO.Directory.GetFilesAsync(path, false).ConfigureAwait(false);
        }

        /// <summary>
        /// Indica si existe historial grabado para este dispositivo.
        /// </summary>
        /// <param name="aDeviceSerial">El serial del dispositivo.</param>
        /// <returns></returns>
        public async Task<bool> HistoryAlreadyExistsAsync(string aDeviceSerial)
        {
            var filename = Path.Combine(_HISTORY_DIR, aDeviceSerial);
            filename = CrossIO.FileSystem.ToAbsolutePath(filename);
            return await CrossIO.File.ExistsAsync(filename);
        }

        /// <summary>
        /// Crea un archivo de texto en format json de historia de mediciones a partir de los valores pasados como parametro.
        /// Si ya existe alguno previo con ese nombre lo reescribe. 
        /// </summary>
        /// <param name="aDeviceSerial">El serial del dispositivo.</param>
        public async Task<bool> CreateNewHistoryFileAsync(string aDeviceSerial)
        {
            // A file still open from an earlier download is discarded, not moved, before starting
            // another.
            if (IsHistoryFileOpen)
            {
                //Computamos el anterior como descartado.
                await CompleteHistoryFileAsync(false);
            }

            // Returns false without opening a file when history for this serial is already stored
            // and not yet uploaded.
            if (await HistoryAlreadyExistsAsync(aDeviceSerial))
            {
                return false;
            }

            // The serial is remembered so the completion step knows which temp file to move.
            _serial = aDeviceSerial;

            await CrossIO.Directory.CreateDirectoryAsync(_TEMP_HISTORY_DIR).ConfigureAwait(false);
            var filename = Path.Combine(_TEMP_HISTORY_DIR, aDeviceSerial);
            
            
            filename = CrossIO.FileSystem.ToAbsolutePath(filename);
            
            // Create mode truncates any leftover temp file for the same serial.
            _sw = new StreamWriter(await CrossIO.File.OpenAsync(filename, CrossFileMode.Create, CrossFileAccess.ReadWrite).ConfigureAwait(false));

            return true;
        }

        /// <summary>
        /// Agrega informacion al historial contextual hasta el finaliza dicho archivo.
        /// </summary>
        public async Task AppendHistoryDataAsync(IList<Measure> measures)
        {
            // Each measure becomes one JSON line, matching the line-by-line reader in the upload.
            var dtoList = MeasuresMapper.CreateDto(measures);
            foreach (var dto in dtoList)
            {
                var measureJson = JsonConvert.SerializeObject(dto);
                // Throws a null reference if no file was opened first.
                await _sw.WriteLineAsync(measureJson).ConfigureAwait(false);
            }
        }

        // success indica si el historial se ha completado correctamente V
        // o si el archivo no debe ser almacenado. F
        public async Task CompleteHistoryFileAsync(bool success)
        {
            if (!IsHistoryFileOpen)
            {
                return;
            }
            // Disposing flushes buffered lines to disk before the file is moved.
            _sw?.Dispose();
            _sw = null;

            if (success)
            {
                var filename = Path.Combine(_TEMP_HISTORY_DIR, _serial);
                filename = CrossIO.FileSystem.ToAbsolutePath(filename);
                var destFilename = Path.Combine(_HISTORY_DIR, _serial);
                destFilename = CrossIO.FileSystem.ToAbsolutePath(destFilename);
                await CrossIO.Directory.MoveAsync(filename, destFilename);
            }
        }
    }

    /// <summary>
    /// Drops a report that repeats the last sent position and total, so unchanged progress is not
    /// sent twice.
    /// </summary>
    static class ProgressExtension
    {
        /// <summary>
        /// These last values are static, so they are shared by every notifier and every upload at
        /// once.
        /// </summary>
        static long _lastProgress = -1;
        static long _lastTotal = -1;
        public static void Report(this IProgress<Tuple<long,long>> aNotifier,long currProgress, long total)
        {
            // A null notifier is allowed and silently ignored, which is why callers may pass the
            // default null.
            if (aNotifier == null)
            {
                return;
            }

            if (currProgress == _lastProgress && _lastTotal == total)
            {
                return;
            }

            var tuple = new Tuple<long, long>(currProgress, total);
            aNotifier.Report(tuple);
            _lastProgress = currProgress;
            _lastTotal = total;
        }
    }
}
