/*
 * Wraps a Bluetooth LE device from Plugin.BLE in an object that raises PropertyChanged when the
 * wrapped device reference is replaced, so bindings can observe it.
 */
using System;
using System.ComponentModel;
using IT.Evvorix.GarbeVik.Presentation.Resources;
using IT.Evvorix.GarbeVik.Business.Services;
using IT.Evvorix.GarbeVik.Business.Enums;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.IoC;
using Plugin.BLE.Abstractions.Contracts;
using Acr.UserDialogs;
using IT.Evvorix.GarbeVik.Presentation.Enums;

namespace IT.Evvorix.GarbeVik.Presentation.Models {
    public class DeviceModel : INotifyPropertyChanged
    {

        #region Public Properties

        /// <summary>
        ///     Gets the Welletec device.
        /// </summary>
        /// <value>The Welletec device.</value>
        private IDevice _device;
        public IDevice Device
        {
            get { return _device; }
            private set
            {
                // Compares by reference, so setting the same instance raises nothing, while a
                // different instance that compares equal still raises a notification.
                if (ReferenceEquals(_device, value))
                {
                    return;
                }
                _device = value;
                OnPropertyChanged("Device");
            }
        }
    
        #endregion

        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="DeviceModel" /> class.
        /// </summary>
        public DeviceModel(IDevice device)
        {
            // Goes through the private setter, so the constructor calls OnPropertyChanged, but the
            // base implementation finds no handler attached yet.
            Device = device;
        }
        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// The field target puts NonSerialized on the event's generated backing delegate, so
        /// subscribers are not serialized with the model.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the check and the call cannot cause a null reference.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
