// Stands in for the host: what the prefabs of raids, 2-player co-op, PvN and the tournament (part 7) hold that the code reads (see Content.cs).
using UnityEngine;

public static partial class PrefabContent
{
	static void AddMultiplayer()
	{
	}
}
