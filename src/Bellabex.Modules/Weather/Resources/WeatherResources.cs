namespace Bellabex.Resources
{
    using System.Resources;

    /// <summary>
    /// The condition texts of the weather service's codes ("Code_0" to "Code_47", "Code_3200"),
    /// from WeatherResources.resx.
    /// </summary>
    public class WeatherResources
    {
        private static readonly ResourceManager resourceMan = new ResourceManager("Bellabex.Modules.Weather.Resources.WeatherResources", typeof(WeatherResources).Assembly);

        public static ResourceManager ResourceManager
        {
            get { return resourceMan; }
        }
    }
}
