namespace Norbezo.Database
{
    /// <summary>
    /// Base of the answers of the back office's first API.
    /// </summary>
    public class BaseResponse
    {
    }
}
