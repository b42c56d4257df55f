/*
 * Holds one day's weather as bindable string properties, plus a culture and two gradient colors,
 * for a view to show. Each property has its own backing field and a setter that stores the value
 * and then calls OnPropertyChanged from BaseViewModel with the property's name. Setters never
 * compare old and new values, so assigning the same value notifies again. Nothing here converts or
 * validates, so text such as temperatures or wind is kept exactly as the caller formats it. The
 * properties do not depend on each other, so they can be set in any order.
 */
namespace Bellabex.Modules.Weather
{
    #region

    using System.Globalization;
    using System.Windows.Media;
    using Norbezo.ViewModels;

    #endregion

    /// <summary>
    /// The weather of one day in one city, as the view shows it (metric units, localized text,
    /// background gradient).
    /// </summary>
    public class WeatherModel : BaseViewModel
    {
        /// <summary>
        /// Backing fields; each one is read and written only by its matching property, which raises
        /// the change notification.
        /// </summary>
        private string _city;
        private string _dayOfWeek;
        private string _humidity;
        private string _icon;
        private string _conditionCode;
        private string _pressure;
        private string _chill;
        private string _direction;
        private string _wind;
        private string _tempC;
        private string _condition;
        private string _high;
        private string _low;
        /// <summary>
        /// Null until a caller sets CurrentCulture; no other member of this class reads it.
        /// </summary>
        private CultureInfo _currentCulture;
        /// <summary>
        /// Colors are structs, so StartColor and EndColor hold default(Color) until they are set.
        /// </summary>
        private Color _startColor;
        private Color _endColor;

        public string City
        {
            get { return this._city; }
            set
            {
                this._city = value;
                // The string must match the property's name exactly or bound views do not refresh;
                // the same holds for every setter below.
                this.OnPropertyChanged("City");
            }
        }

        public string DayOfWeek
        {
            get { return this._dayOfWeek; }
            set
            {
                this._dayOfWeek = value;
                this.OnPropertyChanged("DayOfWeek");
            }
        }

        public string Humidity
        {
            get { return this._humidity; }
            set
            {
                this._humidity = value;
                this.OnPropertyChanged("Humidity");
            }
        }

        public string Icon
        {
            get { return this._icon; }
            set
            {
                this._icon = value;
                this.OnPropertyChanged("Icon");
            }
        }

        public string ConditionCode
        {
            get { return this._conditionCode; }
            // Kept as plain text; nothing here maps it to Condition or Icon, so the caller sets
            // those as well.
            set
            {
                this._conditionCode = value;
                this.OnPropertyChanged("ConditionCode");
            }
        }

        public string Pressure
        {
            get { return this._pressure; }
            set
            {
                this._pressure = value;
                this.OnPropertyChanged("Pressure");
            }
        }

        public string Chill
        {
            get { return this._chill; }
            set
            {
                this._chill = value;
                this.OnPropertyChanged("Chill");
            }
        }

        public string Direction
        {
            get { return this._direction; }
            set
            {
                this._direction = value;
                this.OnPropertyChanged("Direction");
            }
        }

        public string Wind
        {
            get { return this._wind; }
            set
            {
                this._wind = value;
                this.OnPropertyChanged("Wind");
            }
        }

        public string TempC
        {
            get { return this._tempC; }
            set
            {
                // TempC, High, Low and Chill are all strings that nothing here parses or compares,
                // so a High below Low is accepted as is.
                this._tempC = value;
                this.OnPropertyChanged("TempC");
            }
        }

        public string Condition
        {
            get { return this._condition; }
            set
            {
                this._condition = value;
                this.OnPropertyChanged("Condition");
            }
        }

        public string High
        {
            get { return this._high; }
            set
            {
                this._high = value;
                this.OnPropertyChanged("High");
            }
        }

        public string Low
        {
            get { return this._low; }
            set
            {
                this._low = value;
                this.OnPropertyChanged("Low");
            }
        }

        public CultureInfo CurrentCulture
        {
            get { return this._currentCulture; }
            set
            {
                // Changing the culture raises only this notification; text already stored in the
                // other properties is left as it was formatted.
                this._currentCulture = value;
                this.OnPropertyChanged("CurrentCulture");
            }
        }

        public Color StartColor
        {
            get { return this._startColor; }
            set
            {
                // Changing both ends of the gradient raises two separate notifications, one for
                // StartColor and one for EndColor.
                this._startColor = value;
                this.OnPropertyChanged("StartColor");
            }
        }

        public Color EndColor
        {
            get { return this._endColor; }
            set
            {
                this._endColor = value;
                this.OnPropertyChanged("EndColor");
            }
        }
    }
}
