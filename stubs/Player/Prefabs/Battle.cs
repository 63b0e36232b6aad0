// Stands in for the host: what the prefabs of the quest battle (part 6): the area map, the stage, the quest and its battle, the result hold that the code reads (see Content.cs).
using UnityEngine;

public static partial class PrefabContent
{
	static void AddBattle()
	{
	}
}
