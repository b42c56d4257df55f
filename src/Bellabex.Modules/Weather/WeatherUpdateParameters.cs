namespace Bellabex.Modules.Weather
{
    /// <summary>
    /// The place to show the weather of, and the icon set to use.
    /// </summary>
    public class WeatherUpdateParameters : IUpdateParameters
    {
        public string Location { get; set; }

        public EWeatherMode Mode { get; set; }
    }
}
