/*
 * One named integer counter for crGameKeys; the default constructor gives the name "empty" and the
 * value -1.
 */
using UnityEngine;
using System;

[Serializable()]
public class crKeyVal
{
	private String name;
	private int value;

	public crKeyVal() { name = "empty"; value = -1; }
	public crKeyVal(String nm, int val) { name = nm; value = val; }
	
	public virtual String getName() { return name; }
	public virtual int getValue() { return value; }
	public virtual void setValue(int val) { value = val; }
	public virtual void setName(String nm) { name = nm; }
	/// <summary>
	/// crGameKeys removes the key rather than subtract it down to zero or below.
	/// </summary>
	public virtual void add(int amount) { value += amount; }
	public virtual void subtract(int amount) { value -= amount; }
}
