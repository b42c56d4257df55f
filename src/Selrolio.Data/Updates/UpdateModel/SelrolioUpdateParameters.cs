/*
 * Update parameters holding a data folder path, taken from the constructor argument and exposed as
 * DatabasePath.
 */
using Bellabex.Modules;

namespace Selrolio.Data.Updates.UpdateModel
{
    public class SelrolioUpdateParameters : IUpdateParameters
    {
        public string DatabasePath { get; set; }

        public SelrolioUpdateParameters(string pathDataFolder)
        {
            DatabasePath = pathDataFolder;
        }
    }
}
