/*
 * Two enums for user input: an action kind and a navigation direction.
 */
namespace Selrolio.Data.Navigation.Events
{
    public enum Action { Clicked, Closed }

    public enum Direction { Forward, Back }
}
