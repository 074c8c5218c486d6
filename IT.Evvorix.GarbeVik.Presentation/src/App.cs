/*
 * Registers the app's services in the MvvmCross container at startup. It scans the TIO, PlatOne
 * and Business assemblies and this one for creatable classes whose names end in "Service", and the
 * TIO assembly for classes whose names start with "TransmitData". Each is registered under its
 * interfaces as a lazy singleton, built on first resolve. It then adds the dialog service and sets
 * AppStart as the launch step.
 */
using MvvmCross.Core.ViewModels;
using System.Reflection;
using MvvmCross.Platform;
using IT.Evvorix.TIOService.Services;
using IT.Evvorix.GarbeVik.Business.Services;
using IT.Evvorix.GarbeVik.PlatOne.Services;
using Acr.UserDialogs;
using MvvmCross.Platform.IoC;

namespace IT.Evvorix.GarbeVik.Presentation
{
    public class App : MvxApplication
    {
        public override void Initialize()
        {
            //Tio
            CreatableTypes(typeof(TioService).GetTypeInfo().Assembly)
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            //PlatOne
            CreatableTypes(typeof(MqttService).GetTypeInfo().Assembly)
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            //Business
            CreatableTypes(typeof(FluidService).GetTypeInfo().Assembly)
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            //Presentation
            CreatableTypes()
                .EndingWith("Service")
                .AsInterfaces()
                .RegisterAsLazySingleton();

            // Register TIO TransmitData types.
            CreatableTypes(typeof(TransmitData).GetTypeInfo().Assembly)
            .StartingWith("TransmitData")
            .AsInterfaces()
            .RegisterAsLazySingleton();

            // The shared UserDialogs instance is registered directly, so view models can take
            // IUserDialogs in their constructors.
            Mvx.RegisterSingleton(UserDialogs.Instance);

            // MvvmCross calls Start on this object once setup is done.
            RegisterAppStart(new AppStart());
        }
    }
}
