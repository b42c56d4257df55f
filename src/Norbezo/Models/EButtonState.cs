namespace Norbezo.Models
{
    /// <summary>
    /// State of a touch button; screens use Normal/Blocked, Clicked/Normal or Touched/Default.
    /// </summary>
    public enum EButtonState
    {
        Normal,
        Blocked,
        Clicked,
        Touched,
        Default
    }
}
