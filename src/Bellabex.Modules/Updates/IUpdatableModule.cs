namespace Bellabex.Modules
{
    /// <summary>
    /// A module that refreshes its content on request, with its own parameters (null keeps the
    /// last ones).
    /// </summary>
    public interface IUpdatableModule<T> where T : class, IUpdateParameters
    {
        UpdateError UpdateModule(T parameters = null);
    }
}
