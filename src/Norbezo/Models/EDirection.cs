/*
 * Move directions. Category navigation steps back on Up and forward on any other.
 */
namespace Norbezo.Models
{
    public enum EDirection
    {
        Left,
        Right,
        Up,
        Down
    }
}
