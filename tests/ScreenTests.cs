using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using IT.Evvorix.GarbeVik.Business.Enums;
using IT.Evvorix.GarbeVik.Business.Models;
using IT.Evvorix.GarbeVik.Business.Services;
using IT.Evvorix.GarbeVik.Business.Services.States;
using IT.Evvorix.GarbeVik.PlatOne.Entities;
using IT.Evvorix.GarbeVik.Presentation.Enums;
using IT.Evvorix.GarbeVik.Presentation.Models;
using IT.Evvorix.GarbeVik.Presentation.ViewModels;
using MvvmCross.Core.ViewModels;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Xunit;
using static GarbeVik.Tests.TestEnv;

namespace GarbeVik.Tests
{
    /// <summary>
    /// The screens' jobs through the view models as App registers them.
    /// </summary>
    public class ScreenTests
    {
        [Fact]
        public async Task ConsoleHost_StartsTheAppAndRunsTypedCommands()
        {
            using var env = new TestEnv();
            var input = Console.In;
            // The first line opens discovery, the second starts a scan, and the unknown third
            // makes the host list the commands available on the current screen. Main must return
            // once this input runs out, or the await never ends.
            Console.SetIn(new StringReader("ShowDiscoveryCommand\nStartScanCommand\nNoSuchCommand\n"));
            await IT.Evvorix.GarbeVik.ConsoleHost.Program.Main(new string[0]);
            // Console.In is process-wide, so it is put back before any assertion can fail and
            // leave the next test reading this script.
            Console.SetIn(input);
            Assert.Contains("== DashboardViewModel\n[DashboardViewModel]\n  HasHistoryFiles = False", env.Output);
            Assert.Contains("> StartScanCommand\n[DiscoveryViewModel]\n  ScanInProgress = True", env.Output);
            Assert.Contains("    3. Id=6a1f0003-0000-4000-8000-0000000a3003, Name=TIO-3003, State=Disconnected", env.Output);
            Assert.Contains("commands: StartScanCommand, StopScanCommand, SelectItemCommand", env.Output);
        }

        [Fact]
        public async Task Dashboard_SaysWhetherHistoryWaitsAndShowsDiscovery()
        {
            using var env = new TestEnv();
            env.Resolve<IMvxAppStart>().Start();
            Assert.Equal(new[] { typeof(DashboardViewModel) }, env.Shown);
            // One instance serves both interfaces, so state set through IFluidService is what
            // IContext readers see.
            Assert.Same(env.Resolve<IFluidService>(), env.Resolve<IContext>());
            // The app-start navigation is cleared so the later check sees only the navigation
            // caused by the command.
            env.Shown.Clear();
            var dashboard = env.Construct<DashboardViewModel>();
            dashboard.Start();
            Assert.False(dashboard.HasHistoryFiles);
            // An empty file named by serial under HISTORY5 is enough to count as stored history.
            File.WriteAllText(Path.Combine(env.Storage, "HISTORY5", "GV1001"), "");
            dashboard = env.Construct<DashboardViewModel>();
            dashboard.Start();
            await TestEnv.Eventually(() => dashboard.HasHistoryFiles);
            dashboard.ShowDiscoveryCommand.Execute(null);
            Assert.Equal(new[] { typeof(DiscoveryViewModel) }, env.Shown);
        }

        [Fact]
        public async Task Discovery_ScansForTioControllersAndStops()
        {
            using var env = new TestEnv();
            var discovery = env.Construct<DiscoveryViewModel>();
            discovery.Start();
            await Run(discovery.StartScanCommand);
            Assert.Equal(new[] { "GV1001", "GV2002", "GV3003" }, discovery.DiscoveredDevices.Select(d => ((Device)d).Data.Serial));
            Assert.True(discovery.ScanInProgress);

            // A second start while scanning only alerts. The scan keeps running and no devices are
            // added twice.
            await Run(discovery.StartScanCommand);
            Assert.Contains("[alert] Scan is already in progress", env.Output);
            Assert.True(discovery.ScanInProgress);
            Assert.True(env.Adapter.IsScanning);
            Assert.Equal(3, discovery.DiscoveredDevices.Count);

            // A short timeout lets the restarted scan end by itself, which must clear
            // ScanInProgress without a stop command.
            env.Adapter.ScanTimeout = 100;
            await Run(discovery.StopScanCommand);
            await Run(discovery.StartScanCommand);
            await TestEnv.Eventually(() => !discovery.ScanInProgress);
            Assert.False(env.Adapter.IsScanning);
        }

        [Fact]
        public async Task Discovery_EmptyResultBecomesNullAndBluetoothMustBeOn()
        {
            // With every controller removed, the list is empty while scanning and null once the
            // scan stops.
            using (var env = new TestEnv(d => d.Controllers.RemoveRange(0, 3)))
            {
                var discovery = env.Construct<DiscoveryViewModel>();
                await Run(discovery.StartScanCommand);
                Assert.Empty(discovery.DiscoveredDevices);
                await Run(discovery.StopScanCommand);
                Assert.Null(discovery.DiscoveredDevices);
            }
            using (var env = new TestEnv(d => d.State = BluetoothState.Off))
            {
                var discovery = env.Construct<DiscoveryViewModel>();
                await Run(discovery.StartScanCommand);
                Assert.Contains("[alert] Bluetooth is not ready", env.Output);
                // With Bluetooth off, start alerts and returns without running the stop path.
                Assert.DoesNotContain("Scan is not in progress", env.Output);
                Assert.False(env.Adapter.IsScanning);
            }
        }

        [Fact]
        public async Task Discovery_SelectConnectsAndShowsMainOrClearsTheList()
        {
            using var env = new TestEnv();
            var discovery = env.Construct<DiscoveryViewModel>();
            await Run(discovery.StartScanCommand);
            // Without its services the device cannot be used, so selecting it alerts, clears the
            // list and navigates nowhere.
            env.Device("GV1001").Data.Services.Clear();
            await Run(discovery.SelectItemCommand, env.Device("GV1001"));
            Assert.Contains("[alert] TIO Service not found", env.Output);
            Assert.Null(discovery.DiscoveredDevices);
            Assert.Empty(env.Shown);

            await Run(discovery.StartScanCommand);
            await Run(discovery.SelectItemCommand, env.Device("GV2002"));
            Assert.Equal(new[] { typeof(MainViewModel) }, env.Shown);
            Assert.False(env.Adapter.IsScanning);
            Assert.Equal(DeviceState.Connected, env.Device("GV2002").State);
            Assert.Equal(env.Device("GV2002").Id, env.Resolve<IFluidService>().DeviceId);
            Assert.IsType<IdleState>(env.Resolve<IFluidService>().CurrentState);
        }

        [Fact]
        public async Task Main_FollowsItsDeviceAndDisconnectsToDiscovery()
        {
            using var env = new TestEnv();
            var fluid = await env.ConnectAsync("GV1001");
            var main = env.Construct<MainViewModel>();
            main.Start();
            Assert.Equal(DeviceState.Connected, main.DeviceStatus);
            // Serial stays null until realtime data arrives.
            Assert.Null(main.Serial);
            await fluid.StartRealtimeUpdatesAsync();
            await TestEnv.Eventually(() => main.Serial == "GV1001");
            Assert.Equal(FridgeTypeEnum.Gold, main.FridgeType);
            // A fresh view model takes the serial already known to the shared service.
            Assert.Equal("GV1001", env.Construct<MainViewModel>().Serial);

            // Connecting and disconnecting another device must not change the status shown for
            // this one.
            await env.Adapter.ConnectToDeviceAync(env.Device("GV2002"));
            await env.Adapter.DisconnectDeviceAsync(env.Device("GV2002"));
            Assert.Equal(DeviceState.Connected, main.DeviceStatus);
            await env.Adapter.DisconnectDeviceAsync(env.Device("GV1001"));
            Assert.Equal(DeviceState.Disconnected, main.DeviceStatus);
            // With the device no longer discovered, ConnectCommand finds nothing and the status
            // stays Disconnected.
            env.Adapter.DiscoveredDevices.Clear();
            await Run(main.ConnectCommand);
            Assert.Equal(DeviceState.Disconnected, main.DeviceStatus);
            env.Adapter.DiscoveredDevices.Add(env.Device("GV1001"));
            await Run(main.ConnectCommand);
            Assert.Equal(DeviceState.Connected, main.DeviceStatus);

            await Run(main.DisconnectCommand);
            Assert.Equal(new[] { typeof(DiscoveryViewModel) }, env.Shown);
            Assert.Equal(DeviceState.Disconnected, main.DeviceStatus);
            Assert.Equal(DeviceState.Disconnected, env.Device("GV1001").State);
            // Disconnecting also ends the state machine, leaving no current state.
            Assert.Null(fluid.CurrentState);
        }

        [Fact]
        public async Task Main_ProtocolErrorDisconnectsToDashboard()
        {
            using var env = new TestEnv();
            var fluid = await env.ConnectAsync("GV3003");
            var main = env.Construct<MainViewModel>();
            main.Start();
            // Realtime updates from GV3003 end with navigation to the dashboard and a disconnect.
            await fluid.StartRealtimeUpdatesAsync();
            await TestEnv.Eventually(() => env.Shown.Count > 0);
            Assert.Equal(new[] { typeof(DashboardViewModel) }, env.Shown);
            Assert.Equal(DeviceState.Disconnected, env.Device("GV3003").State);
        }

        [Fact]
        public async Task Main_DownloadsHistoryOncePerSerial()
        {
            using var env = new TestEnv();
            var fluid = await env.ConnectAsync("GV1001");
            var main = env.Construct<MainViewModel>();
            // Before Start there is no serial, so no history file is written.
            await Run(main.GetHistoryCommand);
            Assert.False(Directory.EnumerateFiles(Path.Combine(env.Storage, "HISTORY5")).Any());

            main.Start();
            int records = 0;
            fluid.RealtimeReceived += (s, e) => records += e.Snapshot.Count();
            await fluid.StartRealtimeUpdatesAsync();
            // History is requested only after the serial is known and every realtime record has
            // arrived.
            await TestEnv.Eventually(() => main.Serial == "GV1001" && records == env.Device("GV1001").Data.Realtime.Count);
            await Run(main.GetHistoryCommand);
            Assert.Equal(5, File.ReadAllLines(Path.Combine(env.Storage, "HISTORY5", "GV1001")).Length);
            // After the download the service is back in the realtime state.
            Assert.IsType<ReceiveRealTimeState>(fluid.CurrentState);

            await Run(main.GetHistoryCommand);
            // While the file for this serial exists, another download is refused.
            Assert.Contains("[alert] History of this device is already stored; upload it first", env.Output);
        }

        [Fact]
        public async Task Tabs_ShowTheRealtimeValuesAndSendCommands()
        {
            using var env = new TestEnv();
            await env.ConnectAsync("GV1001");
            var sensors = env.Construct<SensorsViewModel>();
            var commands = env.Construct<CommandsViewModel>();
            var data = env.Construct<DataViewModel>();
            var alarms = env.Construct<AlarmsViewModel>();
            sensors.Start();
            // Only sensors is started. The other tabs fill from the same connection, so the test
            // waits until both alarms are present.
            await TestEnv.Eventually(() => alarms.AlarmsList.Count == 2);
            Assert.Equal(new[] { 4.5f, 4f, -18f, 231f }, sensors.SensorValues.Select(v => v.FloatValue));
            Assert.True(sensors.CompressorChecked);
            Assert.Equal(196613f, data.SensorValues[0].FloatValue);
            Assert.Equal(new[] { AlarmsTypeEnum.Max, AlarmsTypeEnum.Door }, alarms.AlarmsList.Select(a => a.Id));
            Assert.Equal(28675, commands.SelectedItem.Id);

            var controller = env.Device("GV1001").Controller;
            await Run(alarms.SelectItemCommand, alarms.AlarmsList[1]);
            await Run(commands.DefrostCommand);
            Assert.False(commands.DefrostEnabled);
            var input = Console.In;
            // "abc" is rejected, so no write to register 24585 is sent. "-2,5" is then accepted
            // with a comma as the decimal mark and stored in tenths: -2,5 becomes -25.
            Console.SetIn(new StringReader("abc\n-2,5\n"));
            await Run(commands.SelectItemCommand, commands.Items[0]);
            Assert.DoesNotContain(controller.Commands, c => c.Contains("\"24585,"));
            await Run(commands.SelectItemCommand, commands.Items[0]);
            Console.SetIn(input);
            await TestEnv.Eventually(() => controller.Registers.Count == 5);
            // Five writes are expected, one from each of: alarm select, defrost, the accepted
            // value entry, and the command setup.
            Assert.Equal(new Dictionary<int, int> { [0x7007] = 8, [20497] = 1, [28674] = 1, [24585] = -25, [10304] = 0 }, controller.Registers);
        }
    }
}
