namespace Norbezo.Models
{
    public static class EDirectionExtensions
    {
        /// <summary>
        /// The same move turned a quarter: Left gives Up, Right gives Down; Up and Down stay.
        /// </summary>
        public static EDirection ToVertical(this EDirection direction)
        {
            switch (direction)
            {
                case EDirection.Left:
                    return EDirection.Up;
                case EDirection.Right:
                    return EDirection.Down;
                default:
                    return direction;
            }
        }
    }
}
