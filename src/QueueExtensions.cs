/*
 * Enqueues each item of a sequence in enumeration order, so they dequeue in that same order.
 */
using System.Collections.Generic;

public static class QueueExtensions
{
    public static void EnqueueRange<T>(this Queue<T> queue, IEnumerable<T> toEnqueue)
    {
        foreach(T item in toEnqueue)
        {
            queue.Enqueue(item);
        }
    }
}
