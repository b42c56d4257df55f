/*
 * Kinds of cart change (add, delete, update) and of menu update (add, remove).
 */
namespace Selrolio.Data.Order.Events
{
    public enum CartAction { Add, Delete, Update }

    public enum MenuUpdateAction { Add, Remove }
}
