/*
 * Steps through a list in either direction with wraparound, keeping the current position in
 * _iterator. The Behaviour subclass searches from that position for the nearest inactive component
 * and falls back to a plain step when none is inactive.
 */
using System.Collections.Generic;
using UnityEngine;

// стандартный итератор орбходящий массив кругом
public class ListIterator<T>
{
    public List<T> list;

    protected int _iterator;
    /// <summary>
    /// Advances before reading, so the first call returns index 1, not 0; with 3 items the sequence
    /// is 1, 2, 0. An empty list throws on the modulo.
    /// </summary>
    public T next { get { _iterator = (_iterator + 1) % list.Count; return list[_iterator]; } }
    /// <summary>
    /// Steps back and wraps below zero to the last index; from 0 with 3 items it returns index 2.
    /// </summary>
    public T prev { get { _iterator--; if (_iterator < 0) _iterator = list.Count - 1; return list[_iterator]; } }

    public ListIterator(List<T> list)
    {
        this.list = list;
        _iterator = 0;
    }

    public ListIterator()
    {
        this.list = new List<T>();
        _iterator = 0;
    }

    public int count { get { return list.Count; } }
}

// обходит массив кругом, ищет неактивные объекты
public class ListIteratorBehaivor<T> : ListIterator<T> where T : Behaviour
{
    public T nextInactive
    {
        get
        {
            // Starting at offset 1 leaves the current item out of the search; at index 2 of 4 it
            // tests 3, 0, 1.
            for (int i = 1; i < list.Count; i++)
            {
                var ind = (_iterator + i) % list.Count;
                if (!list[ind].isActiveAndEnabled)
                {
                    _iterator = ind;
                    return list[_iterator];
                }
            }
            // такого неактивного не нашел, берем следующего
            return next;
        }
    }

    public T prevInactive
    {
        get
        {
            for (int i = 1; i < list.Count; i++)
            {
                var ind = _iterator - i;
                // Wraps a negative index to the end; at index 1 of 4 it tests 0, 3, 2.
                if (ind < 0) ind += list.Count;
                if (!list[ind].isActiveAndEnabled)
                {
                    _iterator = ind;
                    return list[_iterator];
                }
            }
            // такого неактивного не нашел, берем предыдущего
            return prev;
        }
    }

    public ListIteratorBehaivor(List<T> list) : base(list)
    {
    }

    public ListIteratorBehaivor() : base()
    {
    }
}
