// Stands in for the host: what the prefabs of the card and gacha screens (part 9) hold that the code reads (see Content.cs).
using UnityEngine;

public static partial class PrefabContent
{
	static void AddCards()
	{
	}
}
