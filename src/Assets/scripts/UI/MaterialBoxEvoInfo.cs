/*
 * Decides which evolve type a card ID belongs to by checking it against fixed, inclusive ID
 * ranges. Each row of evolType holds [low, high] pairs, and the row number is the EvolButtonIndex
 * of Roche through Chameon. Events is defined as an ID that none of those six rows contain.
 * isCurrentEvolType applies a filter list, checking each entry in turn until one matches.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;

public class MaterialBoxEvoInfo
{
	public MaterialBoxEvoInfo() { }
	/// <summary>
	/// Every row must hold an even number of values, or isWithInRange rejects the whole row.
	/// </summary>
	public static int[][] evolType = new int[][] {
		new int[] {
			401, 409,
			2216, 2221,
		},
		new int[] {
			392, 400,
			2210, 2215,
		},
		new int[] {
			374, 382,
			2198, 2203,
		},
		new int[] {
			410, 418,
			2222, 2227,
		},
		new int[] {
			383, 391,
			2204, 2209,
		},
		new int[] {
			5213, 5218,
		},
	};

	public static bool isCurrentEvolType(List<int> evolTypeList, int cardID)
	{
		bool result						= false;

		// An empty list gives false. All matches any ID, and types with no case leave the result
		// unchanged.
		foreach (var itEvolType in evolTypeList) {
			switch (((MaterialBoxDefine.EvolType)itEvolType)) {
			case MaterialBoxDefine.EvolType.All				: result = true; break;
			case MaterialBoxDefine.EvolType.Roche			: result = isRoche(cardID); break;
			case MaterialBoxDefine.EvolType.Frau			: result = isFrau(cardID); break;
			case MaterialBoxDefine.EvolType.Mushroom		: result = isMushroom(cardID); break;
			case MaterialBoxDefine.EvolType.Dryad			: result = isDryad(cardID); break;
			case MaterialBoxDefine.EvolType.Raccoon			: result = isRaccoon(cardID); break;
			case MaterialBoxDefine.EvolType.Chameon			: result = isChameon(cardID); break;
			case MaterialBoxDefine.EvolType.Events			: result = isEvents(cardID); break;
			}
			// The first match ends the loop, so a list like [Frau, Events] stops after Frau if the
			// ID is in that row.
			if (result) {
				break;
			}
		}
		return result;
	}

	public static bool isRoche(int cardID)
	{
		return isWithInRange(cardID, evolType[(int)MaterialBoxDefine.EvolButtonIndex.Roche]);
	}

	public static bool isFrau(int cardID)
	{
		return isWithInRange(cardID, evolType[(int)MaterialBoxDefine.EvolButtonIndex.Frau]);
	}

	public static bool isMushroom(int cardID)
	{
		return isWithInRange(cardID, evolType[(int)MaterialBoxDefine.EvolButtonIndex.Mushroom]);
	}

	public static bool isDryad(int cardID)
	{
		return isWithInRange(cardID, evolType[(int)MaterialBoxDefine.EvolButtonIndex.Dryad]);
	}

	public static bool isRaccoon(int cardID)
	{
		return isWithInRange(cardID, evolType[(int)MaterialBoxDefine.EvolButtonIndex.Raccoon]);
	}

	public static bool isChameon(int cardID)
	{
		return isWithInRange(cardID, evolType[(int)MaterialBoxDefine.EvolButtonIndex.Chameon]);
	}

	public static bool isEvents(int cardID)
	{
		// Any ID that is in none of the six rows, Chameon included, counts as Events.
		return !isRoche(cardID) && !isFrau(cardID) && !isMushroom(cardID) && !isDryad(cardID) && !isRaccoon(cardID) && !isChameon(cardID);
	}

	public static bool inRange(int value, int left, int right)
	{
		// Both ends are inclusive. If left is greater than right, no value matches.
		return ((value >= left) && !(value > right));
	}

	public static bool isWithInRange(int cardID, int[] IDrange)
	{
		// For example, 405 against {401, 409, 2216, 2221} matches the first pair. An odd-length
		// array gives false without checking any pair.
		if (IDrange.Length % 2 != 0) {
			return false;
		}
		for (int i = 0; i < IDrange.Length; i += 2) {
			if (inRange(cardID, IDrange[i], IDrange[i + 1])) {
				return true;
			}
		}
		return false;
	}
}
