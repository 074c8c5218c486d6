// The console host: it does the part of the Android host (SplashScreen and Setup in
// IT.Evvorix.GarbeVik.GUI) that a console can hold, so that the app's own classes start and every
// screen's job can be run.
// Usage: ConsoleHost [controllers.json]; then type a command name per line (see README.md).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;
using IT.Evvorix.GarbeVik.Business.Services;
using IT.Evvorix.GarbeVik.Presentation;
using IT.Evvorix.GarbeVik.Presentation.ViewModels;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Plugin.BLE;

namespace IT.Evvorix.GarbeVik.ConsoleHost
{
    /// <summary>
    /// The MQTT settings from the defaults that the Android app ships for Firebase Remote Config.
    /// </summary>
    public class MqttConfiguration : IMqttConfiguration
    {
        private readonly Dictionary<string, string> _values;

        public MqttConfiguration(string defaultsFile)
        {
            _values = XDocument.Load(defaultsFile).Root.Elements("entry")
                .ToDictionary(e => (string)e.Element("key"), e => (string)e.Element("value"));
        }

        public string Address => _values["mqtt_address"];
        public string BaseTopic => _values["mqtt_base_topic"];
        public int Port => int.Parse(_values["mqtt_port"]);
        public bool UseSsl => bool.Parse(_values["mqtt_use_ssl"]);
    }

    public class Program : IMvxViewDispatcher
    {
        /// <summary>
        /// The pages of MainActivity's pager, in its order.
        /// </summary>
        private static readonly Type[] _mainTabs = { typeof(SensorsViewModel), typeof(CommandsViewModel), typeof(DataViewModel), typeof(AlarmsViewModel) };
        private List<IMvxViewModel> _shown = new List<IMvxViewModel>();

        public static async Task Main(string[] args)
        {
            CrossBluetoothLE.Current = new BluetoothLE(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "controllers.json"));
            var host = new Program();
            Mvx.RegisterSingleton<IMqttConfiguration>(new MqttConfiguration(Path.Combine(AppContext.BaseDirectory, "defaults_remote_config.xml")));
            Mvx.RegisterSingleton<IMvxViewDispatcher>(host);
            new App().Initialize();
            Mvx.Resolve<IMvxAppStart>().Start();
            await host.RunAsync();
        }

        /// <summary>
        /// Replaces the shown screen, disposing the view models of the one before as its activity
        /// would; Main comes with the four view models of its pager.
        /// </summary>
        public void ShowViewModel(Type viewModelType)
        {
            Console.WriteLine($"== {viewModelType.Name}");
            var old = _shown;
            _shown = new List<IMvxViewModel>();
            foreach (var disposable in old.OfType<IDisposable>())
                disposable.Dispose();
            foreach (var type in viewModelType == typeof(MainViewModel) ? _mainTabs.Prepend(viewModelType) : new[] { viewModelType })
            {
                var viewModel = (IMvxViewModel)Mvx.IocConstruct(type);
                _shown.Add(viewModel);
                viewModel.Start();
            }
        }

        private async Task RunAsync()
        {
            await SettleAsync();
            Print();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                Console.WriteLine($"> {line}");
                if (line.Length > 0)
                    await RunCommandAsync(line);
                await SettleAsync();
                Print();
            }
        }

        /// <summary>
        /// Waits until no shown view model is busy, then a little longer for the data that follows.
        /// </summary>
        private async Task SettleAsync()
        {
            do
            {
                await Task.Delay(500);
            } while (_shown.OfType<BaseViewModel>().Any(v => v.IsLoading));
        }

        /// <summary>
        /// "Name" or "Name N", where N picks item N of the view model's list whose items fit the
        /// command's parameter; "ViewModel.Name N" picks one of several shown view models.
        /// </summary>
        private async Task RunCommandAsync(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var name = words[0].Split('.');
            int? number = words.Length > 1 ? int.Parse(words[1]) : (int?)null;
            var targets = _shown.Where(vm => name.Length == 1 || vm.GetType().Name.StartsWith(name[0]))
                .Select(vm => (vm, command: vm.GetType().GetProperty(name.Last())?.GetValue(vm) as ICommand))
                .Where(t => t.command != null).ToList();
            if (targets.Count == 0)
            {
                Console.WriteLine("commands: " + string.Join(", ", _shown.SelectMany(vm => vm.GetType().GetProperties()
                    .Where(p => typeof(ICommand).IsAssignableFrom(p.PropertyType)).Select(p => p.Name)).Distinct()));
                return;
            }
            foreach (var (vm, command) in targets)
            {
                object parameter = null;
                if (number != null)
                {
                    var type = command.GetType().IsGenericType ? command.GetType().GetGenericArguments()[0] : typeof(object);
                    parameter = Items(vm).Where(type.IsInstanceOfType).ElementAtOrDefault(number.Value - 1);
                    if (parameter == null)
                        continue;
                }
                var executeAsync = command.GetType().GetMethod("ExecuteAsync");
                if (executeAsync != null)
                    await (Task)executeAsync.Invoke(command, new[] { parameter });
                else
                    command.Execute(parameter);
            }
        }

        private static IEnumerable<object> Items(object vm)
        {
            return vm.GetType().GetProperties().Select(p => p.GetValue(vm))
                .OfType<IEnumerable>().Where(e => !(e is string)).SelectMany(e => e.Cast<object>());
        }

        private void Print()
        {
            foreach (var vm in _shown)
            {
                Console.WriteLine($"[{vm.GetType().Name}]");
                foreach (var p in vm.GetType().GetProperties().Where(p => !typeof(ICommand).IsAssignableFrom(p.PropertyType)))
                {
                    var value = p.GetValue(vm);
                    if (value is IEnumerable list && !(value is string))
                    {
                        Console.WriteLine($"  {p.Name}:");
                        int i = 0;
                        foreach (var item in list)
                            Console.WriteLine($"    {++i}. {Describe(item)}");
                    }
                    else
                    {
                        Console.WriteLine($"  {p.Name} = {Describe(value)}");
                    }
                }
            }
        }

        private static string Describe(object value)
        {
            if (value == null)
                return "null";
            if (IsSimple(value.GetType()))
                return value.ToString();
            return string.Join(", ", value.GetType().GetProperties().Where(p => IsSimple(p.PropertyType))
                .Select(p => $"{p.Name}={p.GetValue(value)}"));
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(Guid) || type == typeof(DateTime);
        }
    }
}
