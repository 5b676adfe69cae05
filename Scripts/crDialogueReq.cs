/*
 * A check made on entering a line; redir is the line spoken when it fails.
 */
using System;
using UnityScript.Lang;
using Boo.Lang.Runtime;
using Boo.Lang;

[Serializable()]
public class crDialogueReq
{
      public String kind;
      public String name;
      public int value;
      public int redir;
      
}
