/*
 * Keeps a duplicate-free list persisted through IOManager under one key. The constructor reads it,
 * falling back to an empty list, and Add and Remove write the whole list back after each change
 * they make. GetList returns the live list, so edits made through it are not stored until the next
 * successful Add or Remove.
 */
using System;
using System.Collections.Generic;

public class CuratedList<T>
{
    string key;
    
    List<T> list;
    public CuratedList(string key)
	{
		this.key = key;
        LoadList();
	}

    public List<T> GetList()
    {
        return list;
    }

    public bool Add(T item)
    {
        if(list == null)
            list = new List<T>();

        if (!list.Contains(item))
        {
            list.Add(item);
            WriteList();
            return true;
        }
        return false;
    }

    public bool Remove(T item)
    {
        if (list == null)
            return false;

		if(list.Contains(item))
        {
			list.Remove(item);
			WriteList();
			return true;
        }
		return false;
    }

    public bool Contains(T item)
    {
		if(list == null)
            return false;
        
        return list.Contains(item);
    }   
    public T Find(Predicate<T> match)
    {
        return list.Find(match);
    }        

    void LoadList()
    {
        list =IOManager.ReadFromKey<List<T>>(key);
        if(list == null)
            list = new List<T>();
    }
    
    void WriteList()
    {
		IOManager.WriteToKey(key, list);
    }
}
