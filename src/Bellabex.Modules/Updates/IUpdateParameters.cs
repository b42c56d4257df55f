namespace Bellabex.Modules
{
    /// <summary>
    /// What a module needs to install its update.
    /// </summary>
    public interface IUpdateParameters
    {
    }
}
