/*
 * Fetches weather for a place name from a web service as XML and turns it into bindable models.
 * CurrentWeather holds today's values, and ForecastWeathers holds the following days. UpdateModule
 * is the entry point: it updates the location and icon mode from its parameters, then calls
 * GetCurrentConditions, which parses the response, converts units and fills both properties.
 * Forecast items are added through the application dispatcher. A static locale event re-localizes
 * the condition text and day names in place, without fetching again.
 */
namespace Bellabex.Modules.Weather
{
    #region

    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Configuration;
    using System.Globalization;
    using System.Linq;
    using System.Xml;
    using System.Xml.Linq;
    using Norbezo.Localization;
    using Norbezo.ViewModels;
    using Bellabex.Resources;
    using System.Windows.Media;

    #endregion

    [Export]
    public class WeatherViewModel : BaseViewModel, IUpdatableModule<WeatherUpdateParameters>
    {
        #region Fields

        /// <summary>
        /// The list is rebuilt on every fetch. After GetCurrentConditions finishes it starts with
        /// tomorrow, because today's entry is merged into CurrentWeather and removed.
        /// </summary>
        private ObservableCollection<WeatherModel> _forecastWeathers;
        private WeatherModel _currentWeather;
        private string _lastLocation;

        #endregion

        #region Public Properties

        public ObservableCollection<WeatherModel> ForecastWeathers
        {
            get
            {
                return this._forecastWeathers;
            }

            set
            {
                this._forecastWeathers = value;
                this.OnPropertyChanged("ForecastWeathers");
            }
        }

        public WeatherModel CurrentWeather
        {
            get
            {
                return this._currentWeather;
            }

            set
            {
                this._currentWeather = value;
                this.OnPropertyChanged("CurrentWeather");
            }
        }

        public string LastLocation
        {
            get
            {
                return this._lastLocation;
            }

            set
            {
                this._lastLocation = value;
                this.OnPropertyChanged("LastLocation");
            }
        }

        /// <summary>
        /// Read by ResolveIcon while a fetch runs, so it must be set before GetCurrentConditions;
        /// UpdateModule does this when it is given parameters.
        /// </summary>
        public EWeatherMode Mode { get; set; }

        #endregion

        #region

        /// <summary>
        /// Marks this parameterless constructor as the one MEF uses when it creates the exported
        /// instance.
        /// </summary>
        [ImportingConstructor]
        public WeatherViewModel()
        {
            // The static event keeps a reference to this instance for as long as the subscription
            // lasts.
            ResourceManagerService.LocaleChanged += this.OnLocaleChanged;
        }

        /// <summary>
        /// Re-localizes the models without a new request: condition text is looked up again as the
        /// resource "Code_" plus the stored code, and day names are formatted again in the current
        /// culture.
        /// </summary>
        private void OnLocaleChanged(object sender, LocaleChangedEventArgs e)
        {
            if (this.CurrentWeather != null)
            {
                this.CurrentWeather.Condition = WeatherResources.ResourceManager.GetObject("Code_" + this.CurrentWeather.ConditionCode, CultureInfo.CurrentCulture).ToString();
                this.CurrentWeather.DayOfWeek = DateTime.Now.ToString("dddd", CultureInfo.CurrentCulture);
                // Upper-cases only the first letter, e.g. "lundi" becomes "Lundi"; the rest of the
                // name is left as the culture writes it.
                this.CurrentWeather.DayOfWeek = (char.ToUpper(this.CurrentWeather.DayOfWeek[0])) + this.CurrentWeather.DayOfWeek.Substring(1);
            }

            if (this.ForecastWeathers != null)
            {
                DateTime date = DateTime.Now;

                foreach (var forecastWeather in this.ForecastWeathers)
                {
                    // The day is advanced before it is used, so the first remaining forecast item
                    // is labeled tomorrow. This matches GetCurrentConditions, which removes
                    // today's entry.
                    date = date.AddDays(1);

                    forecastWeather.DayOfWeek = date.ToString("dddd", CultureInfo.CurrentCulture);
                    // Keeps the first three letters in upper case, e.g. "wednesday" becomes "WED".
                    forecastWeather.DayOfWeek = forecastWeather.DayOfWeek.Substring(0, 3).ToUpper();

                    forecastWeather.CurrentCulture = e.NewLocale;
                }
            }
        }

        /// <summary>
        /// Records the location before the request and resets the forecast list to empty. If the
        /// fetch or parsing throws, LastLocation is already updated and the view shows no
        /// forecasts.
        /// </summary>
        public void GetCurrentConditions(string location)
        {
            this.LastLocation = location;
            this.ForecastWeathers = new ObservableCollection<WeatherModel>();

            // The query takes the first place matching the text, so an ambiguous name resolves to
            // a single woeid. The setting WeatherServiceUrl gives the service's address.
            var query =
                string.Format(
                    "{0}?q=select%20*%20from%20weather.forecast%20where%20woeid%20in%20(select%20woeid%20from%20geo.places(1)%20where%20text%3D%22{1}%22)&format=xml&env=store%3A%2F%2Fdatatables.org%2Falltableswithkeys",
                    ConfigurationManager.AppSettings["WeatherServiceUrl"] ?? "https://query.yahooapis.com/v1/public/yql",
                    Uri.EscapeDataString(location));

            XDocument weatherXdoc;
            // With DTD processing prohibited, a response that contains a DTD makes the load throw
            // an XmlException instead of processing it.
            using (XmlReader reader = XmlReader.Create(query, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
            {
                weatherXdoc = XDocument.Load(reader);
            }

            XNamespace yweather = "http://xml.weather.yahoo.com/ns/rss/1.0";

            // These reads take the first match or null; if the response lacks any of these
            // elements, the attribute reads below throw NullReferenceException, and it propagates
            // out of UpdateModule.
            XElement locationXml = weatherXdoc.Descendants(yweather + "location").FirstOrDefault();
            XElement condition = weatherXdoc.Descendants(yweather + "condition").FirstOrDefault();
            XElement atmosphere = weatherXdoc.Descendants(yweather + "atmosphere").FirstOrDefault();
            XElement wind = weatherXdoc.Descendants(yweather + "wind").FirstOrDefault();
            XElement item = weatherXdoc.Descendants("item").FirstOrDefault();
            var forecasts = item.Descendants(yweather + "forecast").ToList();

            var city = locationXml.Attribute("city").Value;

            this.CurrentWeather = new WeatherModel { City = city, DayOfWeek = DateTime.Now.ToString("dddd", CultureInfo.CurrentCulture), Humidity = atmosphere.Attribute("humidity").Value + "%", Icon = this.ResolveIcon(condition.Attribute("code").Value), ConditionCode = condition.Attribute("code").Value };
            
            double pressure;
            // Parsing with en-US makes a decimal point in the feed parse under any UI culture. The
            // value is scaled and floored, e.g. 30.0 gives 1015 mb, and "N/A" is shown if it does
            // not parse.
            this.CurrentWeather.Pressure = double.TryParse(atmosphere.Attribute("pressure").Value, NumberStyles.Number, CultureInfo.CreateSpecificCulture("en-US"), out pressure) ? Math.Floor(pressure * 33.8638866667) + " mb" : "N/A";
            
            double chill;
            // Converts Fahrenheit to Celsius and floors the result, e.g. 20 gives (20 - 32) / 1.8
            // = -6.67, which floors to -7°.
            this.CurrentWeather.Chill = double.TryParse(wind.Attribute("chill").Value, NumberStyles.Number, CultureInfo.CreateSpecificCulture("en-US"), out chill) ? Math.Floor(((chill - 32) / 1.8)) + "°" : "N/A";
            
            double direction;
            this.CurrentWeather.Direction = double.TryParse(wind.Attribute("direction").Value, NumberStyles.Number, CultureInfo.CreateSpecificCulture("en-US"), out direction) ? this.DegToCompass(direction) : "N/A";

            double windSpeed;
            // Converts miles per hour to km/h and floors the result, e.g. 10 becomes 16 km/h.
            this.CurrentWeather.Wind = double.TryParse(wind.Attribute("speed").Value, NumberStyles.Number, CultureInfo.CreateSpecificCulture("en-US"), out windSpeed) ? Math.Floor(windSpeed * 1.609344) + " km/h" : "N/A";
            
            double tempC;
            this.CurrentWeather.TempC = double.TryParse(condition.Attribute("temp").Value, NumberStyles.Number, CultureInfo.CreateSpecificCulture("en-US"), out tempC) ? Math.Floor(((tempC - 32) / 1.8)) + "°" : "N/A";

            // Looks up the localized text under the key "Code_" plus the condition code; the
            // result of GetObject is converted with ToString.
            this.CurrentWeather.Condition = WeatherResources.ResourceManager.GetObject("Code_" + this.CurrentWeather.ConditionCode, CultureInfo.CurrentCulture).ToString();
            this.CurrentWeather.DayOfWeek = (char.ToUpper(this.CurrentWeather.DayOfWeek[0])) + this.CurrentWeather.DayOfWeek.Substring(1);

            DateTime viewDate = DateTime.Now;

            foreach (var element in forecasts)
            {
                // Unlike the current values, high and low use double.Parse, so an unparsable
                // forecast value throws FormatException instead of showing "N/A".
                WeatherModel model = new WeatherModel { City = city, Icon = this.ResolveIcon(element.Attribute("code").Value), High = Math.Floor(((double.Parse(element.Attribute("high").Value, NumberStyles.Number, CultureInfo.CreateSpecificCulture("en-US")) - 32) / 1.8)) + "°", Low = Math.Floor(((double.Parse(element.Attribute("low").Value, NumberStyles.Number, CultureInfo.CreateSpecificCulture("en-US")) - 32) / 1.8)) + "°", Condition = WeatherResources.ResourceManager.GetObject("Code_" + element.Attribute("code").Value, CultureInfo.CurrentCulture).ToString() };
                model.DayOfWeek = viewDate.ToString("dddd", CultureInfo.CurrentCulture);
                model.DayOfWeek = model.DayOfWeek.Substring(0, 3).ToUpper();

                model.CurrentCulture = ResourceManagerService.CurrentLocale;

                // Invoke runs the add on the UI thread and blocks until it is done, so the bound
                // collection changes on the thread that owns it, and the index reads after the
                // loop see every item.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { this.ForecastWeathers.Add(model); }));

                viewDate = viewDate.AddDays(1);
            }

            // Indexing the first forecast needs at least one forecast element in the response;
            // with none, this line throws.
            this.SetWeather(forecasts[0].Attribute("code").Value);

            // The first forecast is today's: its icon, high and low replace today's values on
            // CurrentWeather, and it is then dropped so the list holds later days only.
            this.CurrentWeather.Icon = this.ForecastWeathers[0].Icon;
            this.CurrentWeather.High = this.ForecastWeathers[0].High;
            this.CurrentWeather.Low = this.ForecastWeathers[0].Low;
            this.ForecastWeathers.RemoveAt(0);
        }

        public string DegToCompass(double degrees)
        {
            // Each of the 16 points covers 22.5 degrees, centred on its direction. For example, 12
            // gives floor(0.53 + 0.5) = 1, which is NNE, and 350 gives floor(15.56 + 0.5) = 16,
            // which wraps to N through the modulo.
            double sector = Math.Floor((degrees / 22.5) + 0.5);
            var directions = new[] { "N", "NNE", "NE", "ENE", "E", "ESE", "SE", "SSE", "S", "SSW", "SW", "WSW", "W", "WNW", "NW", "NNW" };

            return directions[(int)(sector % 16)];
        }

        /// <summary>
        /// Builds a siteoforigin pack URI, which resolves against the application's launch folder.
        /// Hotely mode uses the IconsL folder, while Widget and any other mode use IconsS; the code
        /// is used as the file name, e.g. "IconsS/32.png".
        /// </summary>
        private string ResolveIcon(string value)
        {
            switch (Mode)
            {
                case EWeatherMode.Widget:
                    return @"pack://siteoforigin:,,,/Modules/Weather/IconsS/" + value + ".png";
                case EWeatherMode.Hotely:
                    return @"pack://siteoforigin:,,,/Modules/Weather/IconsL/" + value + ".png";
                default:
                    return @"pack://siteoforigin:,,,/Modules/Weather/IconsS/" + value + ".png";
            }
        }

        /// <summary>
        /// Maps groups of condition codes to one of three start/end color pairs on CurrentWeather;
        /// a code in none of the groups assigns no colors.
        /// </summary>
        private void SetWeather(string value)
        {
            switch (value)
            {
                case "27":
                case "28":
                case "29":
                case "30":
                case "31":
                case "32":
                case "33":
                case "34":
                case "36":
                case "42":
                case "3200":
                    this.CurrentWeather.StartColor = (Color)ColorConverter.ConvertFromString("#FF0B5DA4");
                    this.CurrentWeather.EndColor = (Color)ColorConverter.ConvertFromString("#FF3FA8E3");
                    break;
                case "5":
                case "6":
                case "7":
                case "8":
                case "9":
                case "10":
                case "13":
                case "14":
                case "15":
                case "16":
                case "17":
                case "18":
                case "19":
                case "20":
                case "21":
                case "22":
                case "23":
                case "24":
                case "25":
                case "26":
                case "40":
                case "41":
                case "43":
                case "44":
                case "46":
                    this.CurrentWeather.StartColor = (Color)ColorConverter.ConvertFromString("#FF264B76"); 
                    this.CurrentWeather.EndColor = (Color)ColorConverter.ConvertFromString("#FF649CD4");
                    break;
                case "0":
                case "1":
                case "2":
                case "4":
                case "11":
                case "12":
                case "35":
                case "37":
                case "38":
                case "39":
                case "45":
                case "47":
                    this.CurrentWeather.StartColor = (Color)ColorConverter.ConvertFromString("#FF114562"); 
                    this.CurrentWeather.EndColor = (Color)ColorConverter.ConvertFromString("#FF3888B6");
                    break;
            }
        }

        /// <summary>
        /// Null parameters reuse the previous location and mode. Parameters with an empty Location
        /// fall through to the default city. A new UpdateError is returned after every fetch that
        /// returns normally; exceptions from the fetch are not caught here.
        /// </summary>
        public UpdateError UpdateModule(WeatherUpdateParameters parameters = null)
        {
            if (parameters != null)
            {
                LastLocation = parameters.Location;
                Mode = parameters.Mode;
            }

            if (string.IsNullOrEmpty(LastLocation))
            {
                LastLocation = "lyon";
            }

            GetCurrentConditions(LastLocation);
            return new UpdateError();
        }

        #endregion
    }
}
