namespace Bellabex.Modules
{
    /// <summary>
    /// The outcome of a module update: a new instance means success.
    /// </summary>
    public class UpdateError
    {
        public EErrorCodes Code { get; set; }
        public string Message { get; set; }
        public bool Success { get; set; } = true;
    }

    /// <summary>
    /// Error codes of the back office's answers, plus NoNetwork when no answer came.
    /// </summary>
    public enum EErrorCodes
    {
        None,
        NoNetwork,
        InvalidKey
    }
}
