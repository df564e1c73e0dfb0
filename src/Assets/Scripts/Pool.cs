/*
 * Fixed-size object pool: all capacity objects are created up front, Acquire moves one from the
 * stack into the used list and throws when none remain, Release returns a single object, and
 * ReleaseAll returns every acquired object at once.
 */
using System;
using System.Collections.Generic;

public class Pool<T> where T : new ()
{
    private int capacity;
    private List<T> used;
    private Stack<T> pool;

    public Pool(int capacity)
    {
        this.capacity = capacity;
        this.pool = new Stack<T>(capacity);
        this.used = new List<T>(capacity);
        PreloadItems();
    }

    public int Capacity
    {
        get { return capacity; }
    }

    public int Available
    {
        get { return pool.Count; }
    }

    private void PreloadItems()
    {
        for (int i = 0; i < capacity; ++i)
        {
            pool.Push(new T());
        }
    }

    public T Acquire()
    {
        if (pool.Count == 0)
        {
            throw new InvalidOperationException("Pool is empty");
        }

        var item = pool.Pop();
        used.Add(item);
        return item;
    }

    public void Release(T item)
    {
        for(int i=0;i<used.Count;i++)
        {
            if (ReferenceEquals(used[i], item))
            {
                used.RemoveAt(i);
                break;
            }
        }
        pool.Push(item);
    }

    /// <summary>
    /// Objects come back unchanged; the path finder calls Reset on each node after Acquire.
    /// </summary>
    public void ReleaseAll()
    {
        for (int i = 0; i < used.Count; i++)
        {
            pool.Push(used[i]);
        }
        used.Clear();
    }
}
