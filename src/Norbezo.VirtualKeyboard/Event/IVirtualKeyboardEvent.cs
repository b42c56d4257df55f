using Norbezo.VirtualKeyboard.Model;

namespace Norbezo.VirtualKeyboard.Event
{
    /// <summary>
    /// Interface of the virtual keyboard key.
    /// </summary>
    public interface IVirtualKeyboardEvent
    {
        /// <summary>
        /// Required command handling.
        /// </summary>
        /// <returns>true - the key processing is required, false - no</returns>
        bool IsCommandKey { get; }

        /// <summary>
        /// Getting the Value.
        /// </summary>
        /// <returns>Value</returns>
        string GetValue();
    }
}
