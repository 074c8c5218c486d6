/*
 * Drives a screen that has three toggle commands and four selectable mode set points. It writes
 * registers through the fluid service and shows device state from the service's realtime
 * measurements. Pressing a toggle disables its button, starts a 30 second timer and writes the
 * opposite of the current checked state. The button is enabled again when the matching status
 * measure arrives, which also cancels the timer, or when the timer fires. Choosing a mode item
 * prompts for a value, switches mode if needed, then writes the set point and a follow-up register
 * with one second pauses. Dispose releases the measurement subscription and any running timers.
 */
using Acr.UserDialogs;
using PellaVia.Portable.Support.Events;
using IT.Evvorix.GarbeVik.Business.Enums;
using IT.Evvorix.GarbeVik.Business.Helpers;
using IT.Evvorix.GarbeVik.Business.Models;
using IT.Evvorix.GarbeVik.Business.Services;
using IT.Evvorix.GarbeVik.Presentation.Extensions;
using IT.Evvorix.GarbeVik.Presentation.Helpers;
using IT.Evvorix.GarbeVik.Presentation.Models;
using IT.Evvorix.TIOService;
using MvvmCross.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using IT.Evvorix.GarbeVik.PlatOne.Entities;
using System.Windows.Input;
using IT.Evvorix.GarbeVik.Business.Constants;

namespace IT.Evvorix.GarbeVik.Presentation.ViewModels
{
    public class CommandsViewModel : BaseViewModel
    {
        /// <summary>
        /// Source of the realtime event handled by OnMeasuresReceived and target of every register
        /// write in this view model.
        /// </summary>
        IFluidService _fluidService;
        /// <summary>
        /// How long a toggle stays disabled while it waits for its status measure, before the timer
        /// enables it again.
        /// </summary>
        private TimeSpan _COMMAND_EXPIRATION_TIME = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Pause after each write in OnSelectItemCommand, so consecutive register writes are one
        /// second apart.
        /// </summary>
        private TimeSpan _COMMAND_DELAY = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Handle of the weak subscription made in the constructor; disposing it stops
        /// OnMeasuresReceived from being called.
        /// </summary>
        IDisposable _realtimeDataReceived;
        #region Timers

        /// <summary>
        /// Timeout for defrost command
        /// </summary>
        IDisposable _timerDefrost;
        /// <summary>
        /// Timeout for lock refrigerator command
        /// </summary>
        IDisposable _timerLockRefrigerator;
        /// <summary>
        /// Timeout for disable on/off door command
        /// </summary>
        IDisposable _timerDisableDoor;

        #endregion


        #region Properties for buttons

        /// <summary>
        /// Starts false, so DefrostCommand does nothing until a StatoSbrinamento measure arrives.
        /// The command sets it false, and the measure or the timeout sets it true again.
        /// </summary>
        private bool
             _defrostEnabled;
        /// <summary>
        /// True if can send command.
        /// </summary>
        public bool DefrostEnabled
        {
            get { return _defrostEnabled; }
            private set
            {
                // Skips RaisePropertyChanged when the value is unchanged, so repeated measures
                // with the same state cause no binding updates; the other setters follow the same
                // rule.
                if (Equals(_defrostEnabled, value))
                {
                    return;
                }
                _defrostEnabled = value;
                RaisePropertyChanged();
            }
        }

        private bool
             _lockRefrigeratorEnabled;
        /// <summary>
        /// True if can send command.
        /// </summary>
        public bool LockRefrigeratorEnabled
        {
            get { return _lockRefrigeratorEnabled; }
            private set
            {
                if (Equals(_lockRefrigeratorEnabled, value))
                {
                    return;
                }
                _lockRefrigeratorEnabled = value;
                RaisePropertyChanged();
            }
        }

        private bool
             _disableDoorEnabled;
        /// <summary>
        /// True if can send command.
        /// </summary>
        public bool DisableDoorEnabled
        {
            get { return _disableDoorEnabled; }
            private set
            {
                if (Equals(_disableDoorEnabled, value))
                {
                    return;
                }
                _disableDoorEnabled = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Mirrors the last StatoSbrinamento measure, where nonzero means true; only
        /// OnMeasuresReceived sets it, never the command.
        /// </summary>
        private bool _defrostChecked;
        public bool DefrostChecked
        {
            get { return _defrostChecked; }
            private set
            {
                if (Equals(_defrostChecked, value))
                {
                    return;
                }
                _defrostChecked = value;
                RaisePropertyChanged();
            }
        }

        private bool _lockRefrigeratorChecked;
        public bool LockRefrigeratorChecked
        {
            get { return _lockRefrigeratorChecked; }
            private set
            {
                if (Equals(_lockRefrigeratorChecked, value))
                {
                    return;
                }
                _lockRefrigeratorChecked = value;
                RaisePropertyChanged();
            }
        }

        private bool _disableDoorChecked;
        public bool DisableDoorChecked
        {
            get { return _disableDoorChecked; }
            private set
            {
                if (Equals(_disableDoorChecked, value))
                {
                    return;
                }
                _disableDoorChecked = value;
                RaisePropertyChanged();
            }
        }

        #endregion Properties for buttons

        #region Settings Properties

        /// <summary>
        /// Four mode entries whose values and unit are updated in place by OnMeasuresReceived;
        /// OnSelectItemCommand maps each entry's Id to its set point register.
        /// </summary>
        private List<ValueItem> _items = new List<ValueItem>() {
            new ValueItem(RegistersId.ModalitaEco,true),
            new ValueItem(RegistersId.ModalitaS1,true),
            new ValueItem(RegistersId.ModalitaS2,true),
            new ValueItem(RegistersId.ModalitaS3,true),
        };
        /// <summary>
        /// Collection of value items.
        /// </summary>
        public List<ValueItem> Items
        {
            get { return _items; }
            private set
            {
                if (_items == value)
                {
                    return;
                }
                _items = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The mode the device last reported as active. It is null until a nonzero mode measure
        /// arrives and is cleared while OnSelectItemCommand switches mode.
        /// </summary>
        private ValueItem _selectedItem;
        public ValueItem SelectedItem
        {
            get { return _selectedItem; }
            private set
            {
                if (_selectedItem == value)
                {
                    return;
                }
                _selectedItem = value;
                RaisePropertyChanged();
            }
        }
        #endregion Settings Properties

        public CommandsViewModel(IUserDialogs dialogs, IFluidService fluid) : base(dialogs)
        {
            _fluidService = fluid;
            // Subscribes by event name through a weak subscription, so the service's event does
            // not hold this view model strongly; the handle is kept for Dispose.
            _realtimeDataReceived = new WeakEventSubscription<IFluidService, MeasuresRealtimeArgs>(_fluidService, nameof(_fluidService.RealtimeReceived), OnMeasuresReceived);

        }

        #region Timeout commands

        /// <summary>
        /// Fallback that enables the defrost button again if no status measure confirms the command
        /// within the expiration time.
        /// </summary>
        private void StartTimeoutDefrost()
        {
            // A running timer is left as it is, so the window counts from the first press.
            if (_timerDefrost != null)
            {
                return;
            }
            // The callback fires once on the Rx default scheduler, enables the button and clears
            // the field so a later press can start a new timer.
            _timerDefrost = Observable.Timer(_COMMAND_EXPIRATION_TIME).Subscribe(x =>
            {
                DefrostEnabled = true;
                _timerDefrost = null;
            });
        }

        private void StopTimeoutDefrost()
        {
            // Disposing cancels a pending callback, so once a status measure has arrived the timer
            // can no longer fire; with no timer running this only clears the field.
            _timerDefrost?.Dispose();
            _timerDefrost = null;
        }

        /// <summary>
        /// Same pattern as StartTimeoutDefrost, for the door switch button.
        /// </summary>
        private void StartTimeoutDisableDoor()
        {
            if (_timerDisableDoor != null)
            {
                return;
            }
            _timerDisableDoor = Observable.Timer(_COMMAND_EXPIRATION_TIME).Subscribe(x =>
            {
                DisableDoorEnabled = true;
                _timerDisableDoor = null;
            });
        }

        private void StopTimeoutDisableDoor()
        {
            _timerDisableDoor?.Dispose();
            _timerDisableDoor = null;
        }

        /// <summary>
        /// Same pattern as StartTimeoutDefrost, for the lock button.
        /// </summary>
        private void StartTimeoutLockRefrigerator()
        {
            if (_timerLockRefrigerator != null)
            {
                return;
            }
            _timerLockRefrigerator = Observable.Timer(_COMMAND_EXPIRATION_TIME).Subscribe(x =>
            {
                LockRefrigeratorEnabled = true;
                _timerLockRefrigerator = null;
            });
        }

        private void StopTimeoutLockRefrigerator()
        {
            _timerLockRefrigerator?.Dispose();
            _timerLockRefrigerator = null;
        }

        #endregion Timeout commands
        #region Commands

        #region DEFROST

        /// <summary>
        /// Defrost command
        /// </summary>
        public ICommand DefrostCommand { get { return new MvxAsyncCommand(OnDefrostCommand); } }
        /// <summary>
        /// Sends one toggle of RegistersId.Sbrinamento. The Enabled flag inside the handler blocks
        /// repeat presses, not CanExecute: each get of DefrostCommand builds a new command, and a
        /// second tap while the write is pending returns at once.
        /// </summary>
        private async Task OnDefrostCommand()
        {
            try
            {
                if (!DefrostEnabled)
                {
                    return;
                }
                DefrostEnabled = false;
                // The timeout starts before the send, so the button becomes usable again even if
                // the write throws or no status measure follows.
                StartTimeoutDefrost();

                await ShowLoadingForLongOperationAsync(async () =>
                {
                    // Writes the opposite of the reported state: DefrostChecked true gives 0 and
                    // false gives 1. The new state appears only when a StatoSbrinamento measure
                    // comes back.
                    int defrostValue = DefrostChecked ? 0 : 1;
                    FluidCommand command = FluidCommandFactory.CreateSetRegistryCommand(RegistersId.Sbrinamento, defrostValue);
                    await _fluidService.GenericCommandWithoutResponseAsync(command).ConfigureAwait(false);
                    return true;
                }, false);
            }
            catch (Exception ex)
            {
                // Errors from the send go to HandleException; the button stays disabled until the
                // timer or a status measure enables it.
                HandleException(ex);
            }
        }

        #endregion DEFROST

        #region LOCK COMMAND

        /// <summary>
        /// Lock refrigerator command
        /// </summary>
        public ICommand LockCommand { get { return new MvxAsyncCommand(OnLockCommand); } }
        /// <summary>
        /// Same flow as OnDefrostCommand for RegistersId.BloccoFrigo, confirmed by StatoBloccoFrigo
        /// measures.
        /// </summary>
        private async Task OnLockCommand()
        {
            try
            {
                if (!LockRefrigeratorEnabled)
                {
                    return;
                }
                LockRefrigeratorEnabled = false;
                StartTimeoutLockRefrigerator();

                await ShowLoadingForLongOperationAsync(async () =>
                {
                    // LockRefrigeratorChecked true gives 0 and false gives 1, which toggles the
                    // reported state.
                    int lockValue = LockRefrigeratorChecked ? 0 : 1;
                    FluidCommand command = FluidCommandFactory.CreateSetRegistryCommand(RegistersId.BloccoFrigo, lockValue);
                    await _fluidService.GenericCommandWithoutResponseAsync(command);
                    return true;
                }, false);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        #endregion Lock refrigerator

        #region DISABLE

        /// <summary>
        /// Disable on/off door command
        /// </summary>
        public ICommand DisableCommand { get { return new MvxAsyncCommand(OnDisableCommand); } }
        /// <summary>
        /// Same flow as OnDefrostCommand for RegistersId.SwitchPorta, confirmed by StatoSwitchPorta
        /// measures.
        /// </summary>
        private async Task OnDisableCommand()
        {
            try
            {
                if (!DisableDoorEnabled)
                {
                    return;
                }
                DisableDoorEnabled = false;
                StartTimeoutDisableDoor();

                await ShowLoadingForLongOperationAsync(async () =>
                {
                    // DisableDoorChecked true gives 0 and false gives 1.
                    int disableValue = DisableDoorChecked ? 0 : 1;
                    FluidCommand command = FluidCommandFactory.CreateSetRegistryCommand(RegistersId.SwitchPorta, disableValue);
                    await _fluidService.GenericCommandWithoutResponseAsync(command);
                    return true;
                }, false);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        #endregion DISABLE DOOR

        #region Settings commands
        /// <summary>
        /// Select and item to configure temperature
        /// </summary>
        public ICommand SelectItemCommand { get { return new MvxAsyncCommand<ValueItem>(OnSelectItemCommand); } }

        /// <summary>
        /// Asks for a new set point for the chosen mode and writes it. The prompt shows the item's
        /// current value in the current culture; cancelling the prompt ends the operation with
        /// nothing sent.
        /// </summary>
        private async Task OnSelectItemCommand(ValueItem item)
        {
            try
            {
                await ShowLoadingForLongOperationAsync(async () =>
                {
                    PromptConfig config = new PromptConfig
                    {
                        InputType = InputType.Name,
                        Title = RegistersHelper.GetDescription(item.Id),
                        Text = item.FloatValue.ToString(CultureInfo.CurrentCulture)
                    };
                    var promptResult = await UserDialogs.Instance.PromptAsync(config);
                    if (!promptResult.Ok)
                    {
                        return false;
                    }
                    // Unparsable input is rejected like a cancel, so nothing is written.
                    Single floatVal = 0;
                    // Commas become dots and the text is parsed in the invariant culture, so "4,5"
                    // and "4.5" both give 4.5 and "-2" gives -2. A null Value makes TryParse fail.
                    if (!Single.TryParse(promptResult.Value?.Replace(',', '.')?.Trim(), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out floatVal))
                    {
                        return false;
                    }
                    int idSp = 0;
                    // Maps the mode register to its set point register; any other item Id throws
                    // NotSupportedException before anything is written.
                    switch (item.Id)
                    {
                        case RegistersId.ModalitaEco:
                            idSp = RegistersId.SetPointEco;
                            break;
                        case RegistersId.ModalitaS1:
                            idSp = RegistersId.SetPoint1;
                            break;
                        case RegistersId.ModalitaS2:
                            idSp = RegistersId.SetPoint2;
                            break;
                        case RegistersId.ModalitaS3:
                            idSp = RegistersId.SetPoint3;
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    // When the item is not the currently reported mode, the selection is cleared,
                    // 1 is written to that mode's register, and the code waits one second before
                    // setting the set point. The selection comes back when a nonzero measure for
                    // that mode arrives.
                    if (SelectedItem?.Id != item.Id)
                    {
                        SelectedItem = null;
                        var cmd = FluidCommandFactory.CreateSetRegistryCommand(item.Id, 1);
                        await _fluidService.GenericCommandWithoutResponseAsync(cmd);
                        await Task.Delay(_COMMAND_DELAY);
                    }
                    // The parsed value is written to the set point register exactly as entered.
                    var command = FluidCommandFactory.CreateSetRegistryCommand(idSp, floatVal);
                    await _fluidService.GenericCommandWithoutResponseAsync(command);
                    await Task.Delay(_COMMAND_DELAY);
                    // RegistersId.WorkaroundTermostato gets 0 when Eco was chosen and 3 for S1, S2
                    // or S3. It is written last; with the pauses, the whole sequence takes two or
                    // three seconds.
                    int isIndependentChannelVal = 0;
                    if (item.Id != RegistersId.ModalitaEco)
                    {
                        isIndependentChannelVal = 3;
                    }
                    FluidCommand setRegCommand = FluidCommandFactory.CreateSetRegistryCommand(RegistersId.WorkaroundTermostato, isIndependentChannelVal);
                    await _fluidService.GenericCommandWithoutResponseAsync(setRegCommand);
                    await Task.Delay(_COMMAND_DELAY);
                    return true;
                }, false);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }
        #endregion Setings commands
        #endregion Commands

        #region Handle measures

        /// <summary>
        /// Applies the measures of a realtime snapshot in order to the bound properties; ids
        /// without a matching case change nothing.
        /// </summary>
        private void OnMeasuresReceived(object sender, MeasuresRealtimeArgs e)
        {
            foreach (var measure in e.Snapshot)
            {
                float floatVal = measure.AsFloat();
                ValueItem vi = null;
                switch (measure.Id)
                {
                    case SensorsId.UnitaMisura:
                        UnitTypeEnum unitType = default(UnitTypeEnum);
                        // Only 0 (Celsius) and 1 (Fahrenheit) are mapped; any other value leaves
                        // the default of UnitTypeEnum. The unit is then set on every item whose
                        // HasDecimals is true.
                        switch ((int)floatVal)
                        {
                            case 0:
                                unitType = UnitTypeEnum.Celsius;
                                break;
                            case 1:
                                unitType = UnitTypeEnum.Fahrenheit;
                                break;
                        }
                        foreach (var item in Items)
                        {
                            if (item.HasDecimals)
                            {
                                item.UnitType = unitType;
                            }
                        }
                        break;
                    // Set point measures arrive scaled by ten: a raw 45 becomes 4.5 on the Eco
                    // item.
                    case SensorsId.SetPointEco:
                        vi = Items.FirstOrDefault(t => t.Id == RegistersId.ModalitaEco);
                        vi.FloatValue = floatVal / 10;
                        break;
                    case SensorsId.SetPoint1:
                        vi = Items.FirstOrDefault(t => t.Id == RegistersId.ModalitaS1);
                        vi.FloatValue = floatVal / 10;
                        break;

                    case SensorsId.SetPoint2:
                        vi = Items.FirstOrDefault(t => t.Id == RegistersId.ModalitaS2);
                        vi.FloatValue = floatVal / 10;
                        break;
                    case SensorsId.SetPoint3:
                        vi = Items.FirstOrDefault(t => t.Id == RegistersId.ModalitaS3);
                        vi.FloatValue = floatVal / 10;
                        break;


                    // A nonzero mode measure selects that item, and a zero leaves the selection
                    // unchanged, so the last nonzero mode measure decides which item is selected.
                    case SensorsId.ModalitaEco:
                        vi = Items.FirstOrDefault(t => t.Id == RegistersId.ModalitaEco);
                        if (floatVal != 0)
                        {
                            SelectedItem = vi;
                        }
                        break;
                    case SensorsId.ModalitaS1:
                        vi = Items.FirstOrDefault(t => t.Id == RegistersId.ModalitaS1);
                        if (floatVal != 0)
                        {
                            SelectedItem = vi;
                        }
                        break;
                    case SensorsId.ModalitaS2:
                        vi = Items.FirstOrDefault(t => t.Id == RegistersId.ModalitaS2);
                        if (floatVal != 0)
                        {
                            SelectedItem = vi;
                        }
                        break;
                    case SensorsId.ModalitaS3:
                        vi = Items.FirstOrDefault(t => t.Id == RegistersId.ModalitaS3);
                        if (floatVal != 0)
                        {
                            SelectedItem = vi;
                        }
                        break;
                    // Status measures confirm the toggles: each sets the checked state, enables
                    // the button and cancels its pending timeout.
                    case SensorsId.StatoBloccoFrigo:
                        LockRefrigeratorChecked = floatVal != 0;
                        LockRefrigeratorEnabled = true;
                        StopTimeoutLockRefrigerator();
                        break;
                    case SensorsId.StatoSbrinamento:
                        DefrostChecked = floatVal != 0;
                        DefrostEnabled = true;
                        StopTimeoutDefrost();
                        break;
                    case SensorsId.StatoSwitchPorta:
                        DisableDoorChecked = floatVal != 0;
                        DisableDoorEnabled = true;
                        StopTimeoutDisableDoor();
                        break;

                    // These ids are recognised but change nothing.
                    case SensorsId.ValoreSetPoint:
                        break;
                    case SensorsId.CellId:
                        break;
                    case 130:
                        break;
                    case 131:
                        break;
                    case 132:
                        break;
                    case 134:
                        break;
                    default:
                        break;
                }


            }
        }
        #endregion Handle measures


        #region Dispose

        /// <summary>
        /// The finalizer calls Dispose(false), which releases nothing; the subscription and timers
        /// are released only through Dispose().
        /// </summary>
        ~CommandsViewModel()
        {
            Dispose(false);
        }
        /// <summary>
        /// Releases the subscription and timers, then suppresses finalization so the finalizer does
        /// not run afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose managed state (managed objects).
                _realtimeDataReceived?.Dispose();
                _realtimeDataReceived = null;

                // Cancels pending timeouts so none can set an Enabled property after disposal.
                StopTimeoutDefrost();
                StopTimeoutDisableDoor();
                StopTimeoutLockRefrigerator();
            }
        }


        #endregion Dispose

    }
}
