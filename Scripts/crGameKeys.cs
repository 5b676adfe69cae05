/*
 * Keeps a list of named integer counters that dialogue requirements read and key actions change.
 * Every lookup records its outcome in atIndex, currentKey and lastSearchSuccess. add, subtract,
 * remove, doesHave and doesNotHave run find first and then act on that recorded key. Names match
 * regardless of case unless caseSensitive is set.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;
using Array = UnityScript.Lang.Array;

[Serializable()]
public class crGameKeys
{
	public Array allKeys;
	public int atIndex;
	public bool lastSearchSuccess;
	public crKeyVal currentKey;
	public bool caseSensitive;
	
	public crGameKeys() { atIndex = -1; lastSearchSuccess = false; allKeys = new Array(); caseSensitive = false; }
	
	virtual public void setSearchResults(System.Object result, System.Object key)
	{
		lastSearchSuccess = RuntimeServices.UnboxBoolean(result);
		atIndex = RuntimeServices.UnboxInt32(key);
		// An index of -1 marks a failed search and clears currentKey.
		if (RuntimeServices.EqualityOperator(key, -1))
			currentKey = null;
		else
			currentKey = (crKeyVal)allKeys[RuntimeServices.UnboxInt32(key)];
	}
	
	virtual public int find(String name)
	{
		String keyName = null;		
		crKeyVal k = null;
		if (!caseSensitive)
			name = name.ToLower();
		if (allKeys.length > 0)
		{
			for(int i=0; i<keyCount(); i++)
			{
				k = (crKeyVal)allKeys[i];				
				if (!caseSensitive)
					keyName = k.getName().ToLower();
				else
					keyName = k.getName();
				if (keyName == name)
				{
					setSearchResults(true, i);
					return atIndex;
				}
			}
			setSearchResults(false, -1);
		}
		else
			setSearchResults(false, -1);
		return atIndex;
	}
	
	/// <summary>
	/// An id at or past the end resets to the first key.
	/// </summary>
	virtual public int findByIndex(int id)
	{
		if (keyCount() == 0)
			setSearchResults(false, -1);
		else
		{
			if (id >= keyCount())
				id = 0;
			setSearchResults(true, id);
		}
		return atIndex;
	}
	
	virtual public bool keyFound()
	{
		return lastSearchSuccess;
	}
	
	virtual public crKeyVal firstKey()
	{
		if (keyCount() > 0)
			setSearchResults(true, 0);
		else
			setSearchResults(false, -1);
		return currentKey;
	}
	
	virtual public crKeyVal lastKey()
	{
		if (keyCount() > 0)
			setSearchResults(true, keyCount()-1);
		else
			setSearchResults(false, -1);
		return currentKey;
	}
	
	/// <summary>
	/// Adding to a missing name appends a new key with that value and makes it current.
	/// </summary>
	virtual public void add(String name, int value)
	{
		find(name);
		if (keyFound())
			currentKey.add(value);
		else
		{
			crKeyVal k = new crKeyVal(name, value);
			allKeys.push(k);
			currentKey = lastKey();
			atIndex = keyCount()-1;
		}
	}
	
	/// <summary>
	/// With a value of 5, subtract 2 leaves 3 and returns 3. Subtracting 5 or more removes the key
	/// and returns -1. A missing name returns 0.
	/// </summary>
	virtual public int subtract(String name, int value)
	{
		if (find(name) > -1)
		{
			if (currentKey.getValue() > value)
			{
				currentKey.subtract(value);
				return currentKey.getValue();
			}
			else
			{
				removeCurrentKey();
				return -1;
			}
		}
		return 0;
	}
	
	virtual public void removeCurrentKey()
	{
		// After removal the same index points at the following key, or at the new last key when
		// the removed one was last.
		allKeys.RemoveAt(atIndex);
		if (atIndex >= allKeys.length)
			atIndex = allKeys.length-1;
		if (allKeys.length == 0)
		{
			currentKey = null;
			atIndex = -1;
		}
		else
			currentKey = (crKeyVal)allKeys[atIndex];
	}
	
	virtual public void Clear()
	{
		allKeys.Clear();
		currentKey = null;
		atIndex = -1;
	}
	
	virtual public void remove(String name)
	{
		if (find(name) > -1)
			removeCurrentKey();
	}
	
	virtual public int keyCount() { return allKeys.length; }
		
	virtual public bool doesHave(String name, int amt)
	{
		find(name);
		// True when the key exists with at least amt; doesNotHave is its opposite, so a missing
		// key counts as not had.
		return (keyFound() ? ((currentKey.getValue() < amt) ? false : true) : false);
	}
	
	virtual public bool doesNotHave(String name, int amt)
	{
		find(name);
		return (keyFound() ? ((currentKey.getValue() >= amt) ? false : true) : true);
	}
}
