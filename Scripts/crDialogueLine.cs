/*
 * One numbered dialogue line holding a speaker index into actors, a choice flag, requirements,
 * follow-on ids (one per option on choice lines), key actions and text entries. Every array starts
 * empty.
 */
using System;
using UnityScript.Lang;
using Boo.Lang.Runtime;
using Array = UnityScript.Lang.Array;

[Serializable()]
public class crDialogueLine
{
      public int id;
      public int who;
      public bool isChoice;
      public Array requirements;
      public Array next;
      public Array keys;
      public Array line;
      
      public crDialogueLine()
      {
           id = -1;
           who = -1;
           requirements = new Array();
           next = new Array();
           keys = new Array();
           line = new Array(); 
      }
}
