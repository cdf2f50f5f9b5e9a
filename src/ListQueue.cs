using System;
using System.Collections.Generic;

/// <summary>
/// A class that inherits from the List class, but only allows list access
/// through Queue methods (like only adding items at the back of the list, and
/// removing them at the start, for example).
/// </summary>
public class ListQueue<T> : List<T>
{
    //Disabling Add methods
    public void Add(T item)
    {
        // These "new" methods hide the List methods, so calls made through a List<T> or IList<T>
        // reference still reach the base and bypass these blocks.
        throw new NotSupportedException();
    }

    public void AddRange(IEnumerable<T> collection)
    {
        throw new NotSupportedException();
    }

    public void Insert(int index, T item)
    {
        throw new NotSupportedException();
    }

    public void InsertRange(int index, IEnumerable<T> collection)
    {
        throw new NotSupportedException();
    }


    //Disabling reverse methods
    public void Reverse()
    {
        throw new NotSupportedException();
    }

    public void Reverse(int index, int count)
    {
        throw new NotSupportedException();
    }

    
    //Sorting disabled
    public void Sort()
    {
        throw new NotSupportedException();
    }

    public void Sort(Comparison<T> comparison)
    {
        throw new NotSupportedException();
    }

    public void Sort(IComparer<T> comparer)
    {
        throw new NotSupportedException();
    }

    public void Sort(int index, int count, IComparer<T> comparer)
    {
        throw new NotSupportedException();
    }



    /// <summary>
    /// base.Add is used because this class's own Add throws.
    /// </summary>
    public void Enqueue(T item)
    {
        base.Add(item);
    }

    /// <summary>
    /// Dequeue is O(n) because RemoveAt(0) shifts every remaining item; it throws
    /// ArgumentOutOfRangeException when the queue is empty.
    /// </summary>
    public T Dequeue()
    {
        T result = this[0];
        RemoveAt(0);
        return result;
    }

    public T Peek()
    {
        // Throws ArgumentOutOfRangeException when the queue is empty.
        return this[0];
    }
}
