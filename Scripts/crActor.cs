/*
 * Pairs a speaker name with an avatar texture loaded from Resources; _crDialogue looks actors up
 * by each line's speaker number.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable()]
public class crActor
{
	public String player;
	public Texture2D avatar;
	
	public crActor( String name, String image )
	{
		player = name;
		avatar = (Texture2D)Resources.Load(image, typeof(Texture2D));
	}
	
	virtual public Texture2D getAvatar()
	{
		return avatar;
	}
	
	virtual public String getPlayer()
	{
		return player;
	}
}
