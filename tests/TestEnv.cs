using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IT.Evvorix.GarbeVik.Business.Services;
using IT.Evvorix.GarbeVik.Presentation;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Plugin.BLE;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarbeVik.Tests
{
    /// <summary>
    /// A fresh start of the app as its host makes it: a temporary HOME for the storage, the simulated
    /// controllers of the sample data file (changed by edit), the MQTT settings and App's registrations.
    /// Shown records each view model type that the app shows.
    /// </summary>
    public sealed class TestEnv : IDisposable, IMvxViewDispatcher, IMqttConfiguration
    {
        public readonly string Home = Path.Combine(Path.GetTempPath(), "garbevik-" + Guid.NewGuid());
        public readonly List<Type> Shown = new List<Type>();
        public readonly string Topic = "garbevik-test/" + Guid.NewGuid().ToString("N");
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _output = new StringWriter();

        public TestEnv(Action<BluetoothLEData> edit = null)
        {
            Directory.CreateDirectory(Storage);
            Environment.SetEnvironmentVariable("HOME", Home);
            var data = JsonConvert.DeserializeObject<BluetoothLEData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "controllers.json")));
            edit?.Invoke(data);
            var file = Path.Combine(Home, "controllers.json");
            File.WriteAllText(file, JsonConvert.SerializeObject(data));
            CrossBluetoothLE.Current = new BluetoothLE(file);
            Console.SetOut(TextWriter.Synchronized(_output));
            Mvx.Reset();
            Mvx.RegisterSingleton<IMvxViewDispatcher>(this);
            Mvx.RegisterSingleton<IMqttConfiguration>(this);
            new App().Initialize();
        }

        /// <summary>
        /// The storage root of CrossIO: the Personal folder, HOME/Documents.
        /// </summary>
        public string Storage => Path.Combine(Home, "Documents");
        public string Output => _output.ToString();
        public Adapter Adapter => (Adapter)CrossBluetoothLE.Current.Adapter;
        public Device Device(string serial) => Adapter.Devices.Single(d => d.Data.Serial == serial);
        public T Resolve<T>() where T : class => Mvx.Resolve<T>();
        public T Construct<T>() => Mvx.IocConstruct<T>();

        /// <summary>
        /// As the app gets there: the dashboard lists the history files (which makes HISTORY5), then
        /// discovery scans, connects the device and initializes the link.
        /// </summary>
        public async Task<IFluidService> ConnectAsync(string serial)
        {
            await Resolve<IHistoryStorageService>().GetHistoryFilesAsync();
            await Adapter.StartScanningForDevicesAsync(new[] { Controller.TIO_SERVICE_UUID });
            await Adapter.StopScanningForDevicesAsync();
            await Adapter.ConnectToDeviceAync(Device(serial));
            var fluid = Resolve<IFluidService>();
            await fluid.InitializeAsync(Device(serial));
            return fluid;
        }

        public void ShowViewModel(Type viewModelType)
        {
            lock (Shown)
                Shown.Add(viewModelType);
        }

        public string Address => Environment.GetEnvironmentVariable("MQTT_ADDRESS") ?? "localhost";
        public string BaseTopic => Topic;
        public int Port => 1883;
        public bool UseSsl => false;

        /// <summary>
        /// Runs an MvvmCross async command and waits for its end.
        /// </summary>
        public static Task Run(System.Windows.Input.ICommand command, object parameter = null) => ((dynamic)command).ExecuteAsync(parameter);

        public static async Task Eventually(Func<bool> condition, int seconds = 10)
        {
            for (int i = 0; i < seconds * 20 && !condition(); i++)
                await Task.Delay(50);
            Assert.True(condition(), "condition not met in time");
        }

        public void Dispose()
        {
            Console.SetOut(_console);
            Directory.Delete(Home, true);
        }
    }
}
