using Microsoft.SqlServer.Server;

namespace Selrolio.Data.Configuration.Services
{
    /// <summary>
    /// Holds no members.
    /// </summary>
    public class OptionsService
    {
    }
}
