/*
 * Moves a list item to index 0, shifting the items that were before it back by one and keeping
 * their order.
 */
using System.Collections.Generic;

public static class ListExtensions
{
    public static void MoveItemAtIndexToFront<T>(this List<T> list, int index)
    {
        T item = list[index];
        for (var i = index; i > 0 ; i--)
        {
            list[i] = list[i - 1];
        }
        list[0] = item;
    }

    public static void MoveItemToFront<T>(this List<T> list, T item)
    {
        // An item not in the list gives IndexOf -1, and list[-1] then throws.
        list.MoveItemAtIndexToFront(list.IndexOf(item));
    }
}
