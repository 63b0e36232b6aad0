// Stands in for the host: what the prefabs of the out-game screens (part 8) hold that the code reads (see Content.cs).
using UnityEngine;

public static partial class PrefabContent
{
	static void AddOutGame()
	{
	}
}
