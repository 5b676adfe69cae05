/*
 * Checks the game key store. Globals creates an empty store on start, and key names ignore case.
 * Each key holds a count that add raises and subtract lowers. Subtracting down to zero removes the
 * key and returns -1, as 4 minus 4 does here.
 */
using UnityEngine;
using Xunit;

public class GameKeysTests : Scene
{
	[Fact]
	public void GlobalsStartMakesKeysThatAddSubtractAndRemove()
	{
		Make("Globals", new Vector3(), typeof(Globals));
		Frames(1);
		crGameKeys keys = Globals.MainKeys;
		Assert.Equal(0, keys.keyCount());
		keys.add("Gold", 3);
		keys.add("gold", 2);
		Assert.Equal(1, keys.keyCount());
		Assert.True(keys.doesHave("GOLD", 5));
		Assert.True(keys.doesNotHave("gold", 6));
		// Five minus one leaves 4.
		Assert.Equal(4, keys.subtract("gold", 1));
		Assert.Equal(-1, keys.subtract("gold", 4));
		Assert.Equal(0, keys.keyCount());
		Assert.True(keys.doesNotHave("gold", 1));
		Assert.False(keys.doesHave("gold", 1));
	}

	[Fact]
	public void KeysNotHeldLeaveTheOthersAlone()
	{
		crGameKeys keys = new crGameKeys();
		keys.add("gold", 5);
		keys.add("map", 1);
		// Subtracting a key that is not held gives 0, removing it changes nothing, and the
		// remaining keys stay in insertion order.
		Assert.Equal(0, keys.subtract("silver", 1));
		keys.remove("silver");
		Assert.Equal(5, keys.firstKey().getValue());
		Assert.Equal("map", keys.lastKey().getName());
		Assert.Equal(2, keys.keyCount());
		keys.Clear();
		Assert.Null(keys.firstKey());
	}
}
