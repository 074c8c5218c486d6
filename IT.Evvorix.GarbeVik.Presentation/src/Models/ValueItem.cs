/*
 * Holds one sensor reading for display: a sensor id, the reading as both a float and a string, a
 * unit, and a composite format string chosen by whether one decimal is shown. Each setter skips
 * the assignment when the new value equals the current one; otherwise it raises PropertyChanged
 * with the property's name. Only Id has a private setter, so it is fixed by the constructor. The
 * other properties can be updated by callers as new readings arrive.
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
    public class ValueItem : INotifyPropertyChanged
    {
        #region Public Properties
        /// <summary>
        /// The identifier of the sensor.
        /// </summary>
        private int _id;
        public int Id
        {
            get { return _id; }
            private set
            {
                // Equals on the boxed ints compares values, so writing the same id again raises
                // nothing.
                if (Equals(_id, value))
                {
                    return;
                }
                _id = value;
                OnPropertyChanged("Id");
            }
        }
        private float _floatValue;
        public float FloatValue
        {
            get { return _floatValue; }
            set
            {
                // Boxed float equality treats NaN as equal to NaN and 0.0f as equal to -0.0f, so
                // repeating NaN or flipping the sign of zero raises no notification.
                if (Equals(_floatValue, value))
                {
                    return;
                }
                _floatValue = value;
                OnPropertyChanged("FloatValue");
            }
        }

        private string _stringValue;
        public string StringValue
        {
            get { return _stringValue; }
            set
            {
                // Ordinal comparison, so a change in case alone raises a notification, and null
                // and the empty string count as different.
                if (string.Equals(_stringValue, value, StringComparison.Ordinal))
                {
                    return;
                }
                _stringValue = value;
                OnPropertyChanged("StringValue");
            }
        }
        private string _format;
        public string Format
        {
            get { return _format; }
            set
            {
                if (string.Equals(_format, value, StringComparison.Ordinal))
                {
                    return;
                }
                _format = value;
                OnPropertyChanged("Format");
            }
        }
        private bool _hasDecimals;
        public bool HasDecimals
        {
            get { return _hasDecimals; }
            set
            {
                if (Equals(_hasDecimals, value))
                {
                    return;
                }
                _hasDecimals = value;
                OnPropertyChanged("HasDecimals");
            }
        }

        private UnitTypeEnum _unit;

        public UnitTypeEnum UnitType
        {
            get { return _unit; }
            set
            {
                if (Equals(_unit, value))
                {
                    return;
                }
                _unit = value;
                OnPropertyChanged("UnitType");
            }
        }


        #endregion


        #region Constructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="ValueItem" /> class.
        /// </summary>
        public ValueItem(int sensorId, bool hasDecimals = false, UnitTypeEnum unit = UnitTypeEnum.Unknown)
        {
            UnitType = unit;
            HasDecimals = hasDecimals;
            // Either string works with string.Format; e.g. 3.14 gives "3.1" with decimals and "3"
            // without.
            if (hasDecimals) Format = "{0:0.0}"; else Format = "{0:0}";
            Id = sensorId;
            // _floatValue already defaults to 0, so this assignment raises nothing. StringValue
            // goes from null to empty and does raise, though no handler is attached during
            // construction.
            FloatValue = 0.0f;
            StringValue = "";
        }


        #endregion

        #region INotifyPropertyChanged

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
