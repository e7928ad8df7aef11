// Stand-in for NGUI's BetterList<T>: a growable array with a public size.
using System.Collections.Generic;

public class BetterList<T>
{
    /// <summary>
    /// Starts empty, whereas NGUI's buffer starts null.
    /// </summary>
    public T[] buffer = new T[0];
    public int size;

    public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

    public void Add(T item)
    {
        if (size == buffer.Length) System.Array.Resize(ref buffer, size == 0 ? 8 : size * 2);
        buffer[size++] = item;
    }

    public bool Contains(T item)
    {
        for (int i = 0; i < size; i++)
            if (EqualityComparer<T>.Default.Equals(buffer[i], item)) return true;
        return false;
    }
}
