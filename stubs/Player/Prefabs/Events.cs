// Stands in for the host: what the prefabs of the event screens (part 10) hold that the code reads (see Content.cs).
using UnityEngine;

public static partial class PrefabContent
{
	static void AddEvents()
	{
	}
}
