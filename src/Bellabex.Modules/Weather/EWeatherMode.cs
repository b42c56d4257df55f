namespace Bellabex.Modules.Weather
{
    /// <summary>
    /// Where the weather is shown: a small widget, or the large hotel screen.
    /// </summary>
    public enum EWeatherMode
    {
        Widget,
        Hotely
    }
}
