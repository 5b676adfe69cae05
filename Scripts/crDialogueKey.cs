/*
 * A dialogue line's key action; value is text, parsed for + and -.
 */
using System;
using UnityScript.Lang;
using Boo.Lang.Runtime;
using Boo.Lang;

[Serializable()]
public class crDialogueKey
{
      public String kind;
      public String name;
      public String value;
}
