/*
 * Turns each growth entry into exactly one node, in the same order. It casts the integer fields to
 * the node enums and picks which release effect name each node uses.
 */
using System.Collections.Generic;

public class GrowUpCharacterBoardDataParser
{
	public static GrowUpCharacterBoardData Parse(List<AwakeGrowUpSceneCharacterData.GrowthData> growthDataList, string releaseEffectName)
	{
		int count = growthDataList.Count;
		GrowUpCharacterBoardData growUpCharacterBoardData = new GrowUpCharacterBoardData();
		for (int i = 0; i < count; i++)
		{
			AwakeGrowUpSceneCharacterData.GrowthData growthData = growthDataList[i];
			GrowUpCharacterBoardData.Node node = new GrowUpCharacterBoardData.Node();
			node.id = growthData.id;
			// The enum casts do not check their range. For example, a status of 2 becomes a value
			// that none of the status switches handle.
			node.type = (GrowUpCharacterBoardData.Node.Type)growthData.type;
			node.status = (GrowUpCharacterBoardData.Node.Status)growthData.status;
			node.requiredPoint = growthData.requiredPoint;
			node.iconType = (GrowUpCharacterBoardData.Node.IconType)growthData.iconType;
			node.growUpNodeData = growthData.growUpNodeData;
			// An entry's own asset name wins over the shared name. For example, with the shared
			// name "fire" and no extra name, the node gets "eact_fire"; with an extra name "ice",
			// it gets "eact_ice". This string is the key the board looks up in its release effect
			// dictionary.
			string text = (string.IsNullOrEmpty(growthData.extraReleaseAssetName) ? releaseEffectName : growthData.extraReleaseAssetName);
			node.releaseEffectName = "eact_" + text;
			growUpCharacterBoardData.nodeList.Add(node);
		}
		return growUpCharacterBoardData;
	}
}
