/*
 * Two checks for a cooperative quest. Each returns true when the check passes and leaves errorText
 * empty; otherwise it returns false and sets errorText to the localized "quest not found" string.
 */
using System.Collections.Generic;
using UnityEngine;

public class Coop2PUtils
{
	/// <summary>
	/// クエストがイベントクエスト内に存在するか判定
	/// </summary>
	/// <param name="coop2PDungeonList">2人協力のダンジョンリスト</param>
	/// <param name="errorText">バリデートエラー文言</param>
	/// <returns>正常であればtrue 不正であればfalse</returns>
	public static bool IsValidEventDungeon(List<DungeonData> coop2PDungeonList, int eventId, out string errorText)
	{
		errorText = string.Empty;

		//サーバーから返されたリスト中にいなければ不正
		foreach (DungeonData dungeonData in coop2PDungeonList)
		{
			// A linear search; the first dungeon whose id equals eventId passes, and an empty list
			// always fails.
			if (dungeonData.id == eventId)
			{
				return true;
			}
		}

		errorText = GameString.GetString("COOP2P_ERROR_NOT_FOUND_QUEST");
		return false;
	}

	/// <summary>
	/// クエストが存在するか判定
	/// </summary>
	/// <param name="questData">クエストデータ</param>
	/// <param name="questIndex">クエストインデックス</param>
	/// <param name="errorText">バリデートエラー文言</param>
	/// <returns>正常であればtrue 不正であればfalse</returns>
	public static bool IsValidEventQuest(QuestDataForEventDungeon questData, int questIndex, out string errorText)
	{
		errorText = string.Empty;

		// Both a null quest and an index of -1 count as not found.
		if (questData != null && questIndex != -1)
		{
			return true;
		}

		errorText = GameString.GetString("COOP2P_ERROR_NOT_FOUND_QUEST");
		return false;
	}
}
