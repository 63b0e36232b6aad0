/*
 * Persists and restores the player's local client-side state through Game.SaveData. Simple values
 * go through the NotEncrypt accessors, and quest-resume data goes through the plain
 * GetString/SetString pair. Material-box filter and sort settings are kept in three parallel field
 * sets, and each getter or setter picks one by asking EditDeckScene whether an ex-awake supporter
 * or ex-awake equip scene is active. Warehouse queries combine the main warehouse fields with the
 * warehouseExt list. Larger structures are packed to strings with MsgPack.ObjectPacker and read
 * back by a matching Load method under the same key constant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MsgPack.Serialization;

public partial class PlayersStatus : EL_Singleton<PlayersStatus>
{
	public enum SELECT_GENRE_BUTTON_STATE
	{
		NONE = 0,
		ADD_CALCULATION_ENGLSIH_NEWS,
	}

	/// <summary>
	/// MASK is the union of every defined quality bit; it currently equals HIGH_TEXTURE (1).
	/// </summary>
	[Flags]
	public enum QUALITY_BIT
	{
		NONE = 0,
		HIGH_TEXTURE = 1 << 0,
		MASK = HIGH_TEXTURE,
	}
	
	public enum QUALITY_BUTTON_STATE
	{
		NONE = 0,
		ADD_HIGH_TEXTURE = 1,
	}

	public enum QUEST_BUTTON_TRANSITION
	{
		WORLD = 0,
		AREA,
	}
	
	/// <summary>
	/// For this enum and for BGM_ENABLE, SE_ENABLE and BATTLEVOICE_ENABLE, the zero value is ON. A
	/// zero-initialized or zero stored value therefore reads as enabled, while the LOADSKIP,
	/// STOPPER and NOTIF enums read zero as OFF.
	/// </summary>
	public enum ZOKUSEI_ENABLE
	{
		ON = 0,
		OFF,
	}
	
	public enum BGM_ENABLE
	{
		ON = 0,
		OFF,
	}
	
	public enum SE_ENABLE
	{
		ON = 0,
		OFF,
	}
	
	public enum LOADSKIP_ENABLE
	{
		OFF = 0,
		ON,
	}
	
	public enum STOPPER_ENABLE
	{
		OFF = 0,
		ON,
	}
	
	public enum NOTIFGRIMORE_ENABLE
	{
		OFF = 0,
		ON,
	}
	
	public enum NOTIFACTIONFULL_ENABLE
	{
		OFF = 0,
		ON,
	}
	
	public enum BATTLEVOICE_ENABLE
	{
		ON = 0,
		OFF,
	}
	
	/// <summary>
	/// NOT_OPEN (0) is kept separate from DISABLE (1), so a player who never reached the choice can
	/// be told apart from one who turned it off.
	/// </summary>
	public enum EASY_QUIZ
	{
		NOT_OPEN = 0,
		DISABLE = 1, // 使わない
		ENABLE = 2,  // 使う
	}
	
	public enum AUTO_PLAY_TALK_ENABLE
	{
		OFF = 0,
		ON,
	}
	
	/// <summary>
	/// NEED_SHOW is 0, which matches the fallback in GetGachaFirstPlayAssetFlag, so an asset id
	/// that was never written reads as still needing to be shown.
	/// </summary>
	public enum GachaFirstLoadAssetFlag
	{
		NEED_SHOW = 0,
		ALREADY_SHOW = 1,
	}
	
	public enum BrabBagGachaAssetFlag
	{
		NEED_SHOW = 0,
		ALREADY_SHOW = 1,
	}
	
	/// <summary>
	/// SHOW_DIALOG (0) is the value GetCostOverEntryAlertStatus returns when nothing has been
	/// stored.
	/// </summary>
	public enum CostOverEntryAlertStatus
	{
		SHOW_DIALOG = 0,
		NEVER_ASK = 1,
	}
	
	/// <summary>
	/// Returns 0 when the key has never been written; nothing in this file writes it.
	/// </summary>
	public int GetEventPortalIndex()
	{
		return Game.SaveData.GetIntNotEncrypt("EVENT_PORTAL_INDEX", 0);
	}

	/// <summary>
	/// Fills the in-memory filter fields from storage. In an ex-awake scene it loads only that
	/// scene's set and returns, leaving the material-box fields as they were. Defaults: category 1,
	/// evol type and attribute "-1" as strings, sort 0, order 1.
	/// </summary>
	public void GetMaterialFilterSettings()
	{
		// Supporter is tested before equip, so if both checks were true the supporter set would be
		// loaded.
		if (EditDeckScene.IsExAwakeSupporterScene())
		{
			// 覚醒サポポンフィルター設定取得
			GetExAwakeSupporterFilterSettings();
			return;
		}
		else if (EditDeckScene.IsExAwakeEquipScene())
		{
			// 覚醒装備フィルター設定取得
			GetExAwakeEquipFilterSettings();
			return;
		}

		materialBoxFilterCategoryID = Game.SaveData.GetIntNotEncrypt("MATERIALBOX_FILTER_CATEGORY", 1);
		materialBoxFilterEvolType = Game.SaveData.GetStringNotEncrypt("MATERIALBOX_FILTER_EVOLTYPE", (-1).ToString());
		materialBoxFilterAttr = Game.SaveData.GetStringNotEncrypt("MATERIALBOX_FILTER_ATTR", (-1).ToString());
		materialBoxSortID = Game.SaveData.GetIntNotEncrypt("MATERIALBOX_FILTER_SORT", 0);
		materialBoxSortOrder = Game.SaveData.GetIntNotEncrypt("MATERIALBOX_SORT_ORDER", 1);
	}

	/// <summary>
	/// Writes the four ex-awake equip fields under their own keys. There is no evol-type key
	/// because the evol-type setter ignores ex-awake scenes.
	/// </summary>
	private void SetExAwakeEquipFilterSettings()
	{
		Game.SaveData.SetIntNotEncrypt("EXAWAKEEQUIP_FILTER_CATEGORY", exAwakeEquipFilterCategoryID);
		Game.SaveData.SetStringNotEncrypt("EXAWAKEEQUIP_FILTER_ATTR", exAwakeEquipFilterAttr);
		Game.SaveData.SetIntNotEncrypt("EXAWAKEEQUIP_FILTER_SORT", exAwakeEquipSortID);
		Game.SaveData.SetIntNotEncrypt("EXAWAKEEQUIP_SORT_ORDER", exAwakeEquipSortOrder);
	}

	/// <summary>
	/// Reads back the keys written by SetExAwakeEquipFilterSettings, with the same defaults as the
	/// material box: 1, "-1", 0, 1.
	/// </summary>
	private void GetExAwakeEquipFilterSettings()
	{
		exAwakeEquipFilterCategoryID = Game.SaveData.GetIntNotEncrypt("EXAWAKEEQUIP_FILTER_CATEGORY", 1);
		exAwakeEquipFilterAttr = Game.SaveData.GetStringNotEncrypt("EXAWAKEEQUIP_FILTER_ATTR", (-1).ToString());
		exAwakeEquipSortID = Game.SaveData.GetIntNotEncrypt("EXAWAKEEQUIP_FILTER_SORT", 0);
		exAwakeEquipSortOrder = Game.SaveData.GetIntNotEncrypt("EXAWAKEEQUIP_SORT_ORDER", 1);
	}

	/// <summary>
	/// Supporter counterpart of SetExAwakeEquipFilterSettings, using EXAWAKESUPPORTER keys.
	/// </summary>
	private void SetExAwakeSupporterFilterSettings()
	{
		Game.SaveData.SetIntNotEncrypt("EXAWAKESUPPORTER_FILTER_CATEGORY", exAwakeSupporterFilterCategoryID);
		Game.SaveData.SetStringNotEncrypt("EXAWAKESUPPORTER_FILTER_ATTR", exAwakeSupporterFilterAttr);
		Game.SaveData.SetIntNotEncrypt("EXAWAKESUPPORTER_FILTER_SORT", exAwakeSupporterSortID);
		Game.SaveData.SetIntNotEncrypt("EXAWAKESUPPORTER_SORT_ORDER", exAwakeSupporterSortOrder);
	}

	private void GetExAwakeSupporterFilterSettings()
	{
		exAwakeSupporterFilterCategoryID = Game.SaveData.GetIntNotEncrypt("EXAWAKESUPPORTER_FILTER_CATEGORY", 1);
		exAwakeSupporterFilterAttr = Game.SaveData.GetStringNotEncrypt("EXAWAKESUPPORTER_FILTER_ATTR", (-1).ToString());
		exAwakeSupporterSortID = Game.SaveData.GetIntNotEncrypt("EXAWAKESUPPORTER_FILTER_SORT", 0);
		exAwakeSupporterSortOrder = Game.SaveData.GetIntNotEncrypt("EXAWAKESUPPORTER_SORT_ORDER", 1);
	}

	public void SetShowMaterialTypeSetting()
	{
		Game.SaveData.SetIntNotEncrypt("SHOW_MATERIAL_TYPEID", showMaterialTypeID);
	}

	public void GetShowMaterialTypeSetting()
	{
		// Defaults to 0 when SetShowMaterialTypeSetting has never run.
		showMaterialTypeID = Game.SaveData.GetIntNotEncrypt("SHOW_MATERIAL_TYPEID", 0);
	}

	public int GetCostOverEntryAlertStatus()
	{
		// Returns a raw int; callers compare it with the CostOverEntryAlertStatus values.
		return Game.SaveData.GetIntNotEncrypt("COST_OVER_ENTRY_ALERT_STATUS", (int)CostOverEntryAlertStatus.SHOW_DIALOG);
	}

	public void SetCostOverEntryAlertStatus(CostOverEntryAlertStatus status)
	{
		Game.SaveData.SetIntNotEncrypt("COST_OVER_ENTRY_ALERT_STATUS", (int)status);
	}

	/// <summary>
	/// クエストでの退避
	/// </summary>
	public void SaveDeckData()
	{
		// デッキ情報保存
		for (int i = 0; i < deckCardID.Length; ++i)
		{
			// Writes one key per slot, suffixed with the array index, so slots 0..Length-1 are
			// written and higher indexes keep whatever they held before.
			long cardID = deckCardID[i];
			Game.SaveData.SetString("DECK_CARD_ID_" + i, cardID.ToString());
		}
		// 退避情報保存
		Game.SaveData.SetString("ESCAPE_CARD_ID", escapeCardID.ToString());
	}

	/// <summary>
	/// Rebuilds deckCardID by reading DECK_CARD_ID_0, _1, … until the first missing or non-numeric
	/// value. The array length is the count of contiguous parseable keys from index 0; a gap ends
	/// the read even if later keys are set.
	/// </summary>
	private void LoadDeckData()
	{
		// デッキ情報読込
		List<long> buf = new List<long>();
		int i = 0;
		long cardID;
		for (; ; ++i)
		{
			string saveString = Game.SaveData.GetString("DECK_CARD_ID_" + i, string.Empty);
			// An empty string, which is both the fallback and the value ClearDeckData writes,
			// fails TryParse and ends the loop.
			if (long.TryParse(saveString, out cardID) == false)
			{
				break;
			}
			buf.Add(cardID);
		}
		deckCardID = buf.ToArray();

		// 退避情報読込
		string strEscapeCardID = Game.SaveData.GetString("ESCAPE_CARD_ID", string.Empty);
		// When the escape key is empty or unparseable, escapeCardID keeps its current in-memory
		// value instead of being reset.
		if (long.TryParse(strEscapeCardID, out cardID))
		{
			escapeCardID = cardID;
		}
	}

	/// <summary>
	/// クエスト完了後にデッキを消去する
	/// </summary>
	private void ClearDeckData()
	{
		// Clears a fixed five slots. Because slot 0 becomes empty, a later LoadDeckData stops
		// immediately and yields an empty array.
		for (int i = 0; i < 5; ++i)
		{
			Game.SaveData.SetString("DECK_CARD_ID_" + i, string.Empty);
		}

		Game.SaveData.SetString("ESCAPE_CARD_ID", string.Empty);
	}

	/// <summary>
	/// フレンドで表示するカード画像のパックインデックス
	/// ・ unused > デフォルトインデックス
	/// </summary>
	/// <returns></returns>
	public int GetSpeakCardIndex(int deckNum)
	{
		// Returns 0 for a deck number that has no stored index.
		return Game.SaveData.GetIntNotEncrypt("SPEAK_CARD_INDEX_DECK_" + deckNum, 0);
	}

	public void SetSpeakCardIndex(int index, int deckNum)
	{
		// Indexes outside 0..4 are dropped silently, so the previously stored index for that deck
		// stays in place.
		if (index < 0 || index >= 5)
			return;

		Game.SaveData.SetIntNotEncrypt("SPEAK_CARD_INDEX_DECK_" + deckNum, index);
	}

	#region ガチャの演出のフラグ保存

	public int GetGachaFirstPlayAssetFlag(int firstLoadAssetId)
	{
		// Each asset id has its own key, so marking one asset as shown does not affect the others.
		return Game.SaveData.GetIntNotEncrypt("GACHA_FIRST_PLAY_ASSET_ID_" + firstLoadAssetId, (int)GachaFirstLoadAssetFlag.NEED_SHOW);
	}

	public void SetGachaFirstPlayAssetFlag(GachaFirstLoadAssetFlag flag, int firstLoadAssetId)
	{
		Game.SaveData.SetIntNotEncrypt("GACHA_FIRST_PLAY_ASSET_ID_" + firstLoadAssetId, (int)flag);
	}

	#endregion

	#region 倉庫に関して

	/// <summary>
	/// 倉庫数を取得
	/// </summary>
	/// <returns></returns>
	public int GetWarehouseNum()
	{
		// The main warehouse counts once when warehouseStatus is 0 or 1. Every warehouseExt entry
		// is then added whatever its status. Example: status 1 and three extensions, one with
		// status -1, gives 4.
		int num = 0;
		if ( warehouseStatus == 0 || warehouseStatus == 1 )
		{
			num++;
		}

		if ( warehouseExt != null )
		{
			num += warehouseExt.Count;
		}

		return num;
	}

	/// <summary>
	/// 倉庫番号を取得
	/// </summary>
	/// <param name="warehouseIndex"></param>
	/// <returns></returns>
	public int GetWarehouseNo(int warehouseIndex)
	{
		// Index 0 maps to the main warehouse. Index k ≥ 1 maps to warehouseExt[k-1]. A negative or
		// out-of-range index, or a null warehouseExt, returns 0.
		int num = 0;
		if (warehouseIndex == 0)
		{
			num = warehouseNo;
		}
		else if (warehouseExt != null)
		{
			for (int i = 0; i < warehouseExt.Count; ++i)
			{
				if (i == (warehouseIndex - 1))
				{
					num = warehouseExt[i].m_warehouseNo;
					break;
				}
			}
		}

		return num;
	}

	/// <summary>
	/// <para>現在所持しているカード数の合計</para>
	/// <para>護符を含めた、全部の合計を出す</para>
	/// </summary>
	/// <returns></returns>
	public int GetSumWarehouseNowCard()
	{
		// The main warehouse's count is always included, but an extension counts only when its
		// status is 1. Example: main 100, extensions (status 1, 50) and (status -1, 30) give 150.
		int num = 0;
		num += warehouseNowCard;
		if (warehouseExt != null)
		{
			for (int i = 0; i < warehouseExt.Count; ++i)
			{
				// 開封済み
				if (warehouseExt[i].m_warehouseStatus == 1)
				{
					num += warehouseExt[i].m_warehouseNowCard;
				}
			}
		}

		return num;
	}

	/// <summary>
	/// Same rule as GetSumWarehouseNowCard, applied to capacities.
	/// </summary>
	public int GetSumWarehouseMaxCard()
	{
		int num = 0;
		num += warehouseMaxCard;
		if (warehouseExt != null)
		{
			for (int i = 0; i < warehouseExt.Count; ++i)
			{
				// 開封済み
				if (warehouseExt[i].m_warehouseStatus == 1)
				{
					num += warehouseExt[i].m_warehouseMaxCard;
				}
			}
		}

		return num;
	}

	/// <summary>
	/// 対象の倉庫所持数を取得
	/// </summary>
	/// <param name="targetWarehouseNo"></param>
	/// <returns></returns>
	public int GetWarehouseNowCard(int targetWarehouseNo)
	{
		int num = 0;

		// Warehouse numbers of 0 or below return 0 without a search.
		if (targetWarehouseNo > 0)
		{
			if (targetWarehouseNo == warehouseNo)
			{
				num = warehouseNowCard;
			}
			else if (warehouseExt != null)
			{
				for (int i = 0; i < warehouseExt.Count; ++i)
				{
					// 開封済み
					if (warehouseExt[i].m_warehouseNo == targetWarehouseNo && warehouseExt[i].m_warehouseStatus == 1)
					{
						num = warehouseExt[i].m_warehouseNowCard;
						break;
					}
				}
			}
		}

		return num;
	}

	/// <summary>
	/// 対象の倉庫最大所持数を取得
	/// </summary>
	/// <param name="targetWarehouseNo"></param>
	/// <returns></returns>
	public int GetWarehouseMaxCard(int targetWarehouseNo)
	{
		int num = 0;

		if (targetWarehouseNo > 0)
		{
			if (targetWarehouseNo == warehouseNo)
			{
				num = warehouseMaxCard;
			}
			else if (warehouseExt != null)
			{
				// Unlike GetWarehouseNowCard, this loop does not check the status, so an unopened
				// extension still reports its capacity.
				for (int i = 0; i < warehouseExt.Count; ++i)
				{
					if (warehouseExt[i].m_warehouseNo == targetWarehouseNo)
					{
						num = warehouseExt[i].m_warehouseMaxCard;
						break;
					}
				}
			}
		}

		return num;
	}

	/// <summary>
	/// 倉庫は追加可能か
	/// </summary>
	/// <param name="targetWarehouseNo"></param>
	/// <returns></returns>
	public bool CanAddWarehouse(int targetWarehouseNo)
	{
		bool can = false;

		// Only numbers above the main warehouseNo are considered. Adding is possible only when an
		// extension with that exact number exists with status -1.
		if (targetWarehouseNo > warehouseNo && warehouseExt != null)
		{
			for (int i = 0; i < warehouseExt.Count; ++i)
			{
				if (warehouseExt[i].m_warehouseNo == targetWarehouseNo && warehouseExt[i].m_warehouseStatus == -1)
				{
					can = true;
					break;
				}
			}
		}

		return can;
	}

	/// <summary>
	/// 倉庫は開封済みか
	/// </summary>
	/// <param name="targetWarehouseNo"></param>
	/// <returns></returns>
	public bool IsOpenWarehouse(int targetWarehouseNo)
	{
		bool open = false;

		// The main warehouse is open at status 0 or 1, but an extension only at status 1; an
		// unknown number returns false.
		if (targetWarehouseNo > 0)
		{
			if (targetWarehouseNo == warehouseNo)
			{
				if (warehouseStatus == 0 || warehouseStatus == 1)
				{
					open = true;
				}
			}
			else if (warehouseExt != null)
			{
				for ( int i = 0; i < warehouseExt.Count; ++i )
				{
					// 開封済み
					if ( warehouseExt[i].m_warehouseNo == targetWarehouseNo && warehouseExt[i].m_warehouseStatus == 1 )
					{
						open = true;
						break;
					}
				}
			}
		}

		return open;
	}
	#endregion

	#region カードスキルフィルターに関して

	/// <summary>
	/// カードスキルフィルターの状態をサーバー、サーバー通信前に合わせるための再設定攻法
	/// </summary>
	/// <param name="cardSkillFilterStatus"></param>
	public void ReSetCardSkillFilterStatus(int cardSkillFilterStatus)
	{
		// Sets only the in-memory value; nothing is written to SaveData here.
		this.cardSkillFilterStatus = cardSkillFilterStatus;
	}

	#endregion

	/// <summary>
	/// 前回挑戦したマルチバトルに参加した味方クローンの敵ID配列を保存
	/// </summary>
	private void SaveEscapedEnemyIdList()
	{
		// When QuestManager is not valid nothing is written, so the previously stored list
		// survives.
		if (EL_Singleton<QuestManager>.IsValid())
		{
			string saveString = string.Empty;
			QuestManager questManager = EL_Singleton<QuestManager>.GetInstance();
			if (questManager.escapedEnemyIdList.Count > 0)
			{
				for (int i = 0; i < questManager.escapedEnemyIdList.Count; i++)
				{
					// Builds a comma-joined string, and the following Substring drops the trailing
					// comma. Example: [12, 7] becomes "12,7". An empty list stores the empty
					// string.
					saveString = saveString + questManager.escapedEnemyIdList[i].ToString() + ",";
				}
				saveString = saveString.Substring(0, saveString.Length - 1);
			}
			Game.SaveData.SetString(ESCAPED_ENEMY_ID_LIST, saveString);
		}
	}

	/// <summary>
	/// 前回挑戦したマルチバトルに参加した味方クローンの敵IDの配列をロード
	/// </summary>
	public void LoadEscapedEnemyIdList()
	{
		if (EL_Singleton<QuestManager>.IsValid())
		{
			// Splitting an empty string yields one empty token, which fails TryParse, so an absent
			// list loads as empty.
			string[] idList = Game.SaveData.GetString(ESCAPED_ENEMY_ID_LIST, string.Empty).Split(',');

			List<int> escapedIdList = EL_Singleton<QuestManager>.GetInstance().escapedEnemyIdList;
			// The manager's list is cleared and refilled in place, so other holders of the same
			// list instance see the loaded ids. Non-numeric tokens are skipped.
			escapedIdList.Clear();
			for (int i = 0; i < idList.Length; i++)
			{
				int id = 0;
				if (int.TryParse(idList[i], out id))
				{
					escapedIdList.Add(id);
				}
			}
		}
	}

	/// <summary>
	/// 仲間が回答したクイズパネルのマークを変更する情報を保存
	/// </summary>
	private void SaveCoopOverrideQuizPanelInfo()
	{
		string data = string.Empty;

		if (!EL_Singleton<QuizManager>.IsValid())
		{
			// Without a QuizManager the stored value is overwritten with an empty string, which
			// the loader treats as no data.
			Game.SaveData.SetString(COOP_OVERRIDE_QUIZ_PANEL_INFO, data);
			return;
		}

		QuizManager quizManager = EL_Singleton<QuizManager>.I;
		int quizInfoNum = quizManager.quizInfoList.Length;
		// シリアライズ可能なようにLSを使って、IDをキーにしたディクショナリを作る
		Dictionary<int, LSQuizDataItem.LSCoopOverrideQuizInfo> quizInfo = new Dictionary<int, LSQuizDataItem.LSCoopOverrideQuizInfo>() { };
		// quizId here is only an index into quizInfoList. The dictionary key is quizData.id, and
		// two entries with the same id would make Dictionary.Add throw.
		for (int quizId = 0; quizId < quizInfoNum; quizId++)
		{
			QuizData quizData = quizManager.quizInfoList[quizId].data;
			if (quizData == null)
			{
				continue;
			}
			
			if (quizData.HasValidCoopOverrideQuizInfo())
			{
				// 有効なデータのみを保存する
				LSQuizDataItem.LSCoopOverrideQuizInfo lsQuizInfo = LSQuizDataItem.LSCoopOverrideQuizInfo.ConvertCoopOverrideQuizInfo2LS(quizData.coopOverrideQuizInfo);
				quizInfo.Add(quizData.id, lsQuizInfo);
			}
		}

		// 保存すべきクイズ情報のディクショナリが空でない場合のみ情報を保存する
		if (quizInfo.Count > 0)
		{
			// クイズ情報ディクショナリを文字列化
			MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
			// Only a non-empty dictionary is packed; otherwise the empty string is stored, which
			// keeps load and save symmetric on the no-data case.
			data = packer.PackAndStringizing(quizInfo);
		}

		Game.SaveData.SetString(COOP_OVERRIDE_QUIZ_PANEL_INFO, data);
	}

	/// <summary>
	/// 仲間が回答したクイズパネルのマークを変更する情報をロード
	/// </summary>
	public Dictionary<int, QuizData.CoopOverrideQuizInfo> LoadCoopOverrideQuizPanelInfo()
	{
		// Every failure path returns this empty dictionary rather than null, so callers can
		// iterate the result without checking.
		Dictionary<int, QuizData.CoopOverrideQuizInfo> quizInfo = new Dictionary<int, QuizData.CoopOverrideQuizInfo>();

		string data = Game.SaveData.GetString(COOP_OVERRIDE_QUIZ_PANEL_INFO, string.Empty);
		if (string.IsNullOrEmpty(data))
		{
			// データなし
			return quizInfo;
		}

		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		byte[] bytes = packer.GetBytes(data);
		if(bytes == null)
		{
			// バイト列のデータがない
			return quizInfo;
		}

		// The type argument must match the Dictionary<int, LSCoopOverrideQuizInfo> packed by
		// SaveCoopOverrideQuizPanelInfo.
		Dictionary<int, LSQuizDataItem.LSCoopOverrideQuizInfo> lsQuizInfo = packer.Unpack<Dictionary<int, LSQuizDataItem.LSCoopOverrideQuizInfo>>(bytes);
		if (lsQuizInfo == null)
		{
			// 文字列をアンパックできなかった
			return quizInfo;
		}

		// クイズIDをキーにしたクイズデータリストを作る
		foreach (int key in lsQuizInfo.Keys)
		{
			// Each stored entry is converted back from its serializable form into
			// QuizData.CoopOverrideQuizInfo under the same quiz id.
			QuizData.CoopOverrideQuizInfo info = LSQuizDataItem.LSCoopOverrideQuizInfo.ConvertLS2CoopOverrideQuizInfo(lsQuizInfo[key]);
			quizInfo.Add(key, info);
		}

		return quizInfo;
	}

	#region rare raid lobby

	public void SetRaidAreaFirstInTalkEventId(int eventId)
	{
		Game.SaveData.SetInt(RAIDAREA_FIRSTIN_TALK_EVID, eventId);
	}

	public bool IsNeedPlayAreaInTalk(int eventId)
	{
		// The fallback is 0, so any non-zero event id needs the talk until
		// SetRaidAreaFirstInTalkEventId stores it. An event id of 0 never does.
		var last = Game.SaveData.GetInt( RAIDAREA_FIRSTIN_TALK_EVID, 0 );
		return eventId != last;
	}

	#endregion rare raid lobby

	#region room list

	public RaidAreaDataHolder.FilterInfo GetRaidRoomFilterInfo()
	{
		return m_RaidRoomFilterInfo;
	}

	public void UpdateRaidRoomFilterInfo(int _tagBit, int _levelIdx, int _bossId, int _difficultyIdx, int _preDifficultIdx)
	{
		// Delegates to the held filter object; nothing is persisted here.
		m_RaidRoomFilterInfo.UpdateInfo(_tagBit, _levelIdx, _bossId, _difficultyIdx, _preDifficultIdx);
	}

	#endregion room list

	#region 累計獲得ページ

	public void SaveAwardPageViewData()
	{
		var jdata = LSAwardViewLogDataManager.MakeSaveString();
		// Written under the newer key; LoadAwardPageViewData reads and then deletes it.
		Game.SaveData.SetString(KEY_AWARD_PAGE_VIEW_2018_KEY, jdata);
	}

	public AwardViewLogData LoadAwardPageViewData()
	{
		// 昔のキーは、バイナリキーだったか、なら、そのデータは消す
		if (Game.SaveData.HasKey(KEY_AWARD_PAGE_VIEW_KEY))
		{
			// The older key is always removed on load, even when no newer data exists.
			Game.SaveData.DeleteKey(KEY_AWARD_PAGE_VIEW_KEY);
		}

		if (!Game.SaveData.HasKey(KEY_AWARD_PAGE_VIEW_2018_KEY))
		{
			return new AwardViewLogData();
		}
		var ls = LSAwardViewLogDataManager.Parse(Game.SaveData.GetString(KEY_AWARD_PAGE_VIEW_2018_KEY, string.Empty));
		// The key is deleted right after parsing, so each save can be loaded once. A second load
		// without a new save returns an empty AwardViewLogData.
		Game.SaveData.DeleteKey(KEY_AWARD_PAGE_VIEW_2018_KEY);
		return ls.data;
	}

	#endregion

	#region EsterellaAreaFirstEntry

	public void SetIsFirstEntryEsterellaArea()
	{
		// Storing 0 marks the area as entered.
		Game.SaveData.SetInt(ESTERELLA_AREA_FIRST_ENTRY, 0);
	}

	public bool GetIsFirstEntryEsterellaArea()
	{
		// The fallback of 1 means a player with no stored value counts as entering for the first
		// time.
		return (Game.SaveData.GetInt(ESTERELLA_AREA_FIRST_ENTRY, 1) == 1);
	}

	#endregion EsterellaAreaFirstEntry

	/// <summary>
	/// Nativeクラスから前回実行時のURLスキーム文字列の取得と保存を行う
	/// </summary>
	public void PopUrlSchemeByNative()
	{
		string urlScheme = Native.GetUrlSchemeString();
		if (string.IsNullOrEmpty(urlScheme))
		{
			// An empty scheme returns before the reset call, so ResetUrlSchemeString runs only
			// when a scheme was found.
			return;
		}
		var analyzer = new UrlSchemeAnalyzer(urlScheme);
		QueryDataBase.QueryDataType schemeType = analyzer.GetUrlSchemeType();
		// Only FRIEND_FOLLOW is handled; any other type is dropped, and the reset below still
		// runs.
		switch (schemeType)
		{
		case QueryDataBase.QueryDataType.FRIEND_FOLLOW:
			SetFriendFollowUrlData(analyzer);
			break;
		}
		Native.ResetUrlSchemeString();
	}

	/// <summary>
	/// フレンド申請のUrlスキームデータを反映
	/// </summary>
	public void SetFriendFollowUrlData(UrlSchemeAnalyzer _analyzer)
	{
		// Each guard returns without effect: a null analyzer, a non-friend-follow scheme, or no
		// GameManager instance.
		if (_analyzer == null)
		{
			return;
		}
		if (!_analyzer.IsMatchType(QueryDataBase.QueryDataType.FRIEND_FOLLOW))
		{
			return;
		}
		GameManager manager = EL_Singleton<GameManager>.GetInstance();
		if (manager == null)
		{
			return;
		}
		manager.AddUrlSchemeFriendFollowQueryDataList(_analyzer.GetQueryData());
	}

	/// <summary>
	/// フレンド申請のUrlスキームデータを保存する
	/// </summary>
	public void SaveFriendFollowUrlData()
	{
		GameManager manager = EL_Singleton<GameManager>.GetInstance();
		if (manager == null)
		{
			return;
		}
		// Stores the whole friend-follow query list currently held by GameManager, replacing any
		// earlier saved string.
		string strParam = LSQueryDataManager.MakeSaveString(manager.GetUrlSchemeFriendFollowQueryDataList());
		Game.SaveData.SetString(KEY_FRIEND_FOLLOW_URL_SAVE_DATA, strParam);
	}

	/// <summary>
	/// 敵が持つパッシブスキルを保存する(CSV)
	/// </summary>
	/// <param name="list"></param>
	public void SaveEnemyPassiveSkill(List<Enemy.EnemyPassiveSkillBase> list)
	{
		// The key is built from the first element's EnemyIndex, so an empty list makes list[0]
		// throw ArgumentOutOfRangeException. All elements are saved under that one enemy's key.
		Game.SaveData.SetString("EPS_" + list[0].EnemyIndex, LSEnemyPassiveSkillManager.Serialze(list));
	}

	/// <summary>
	/// 敵が持つパッシブスキルを読み込む(CSV)
	/// </summary>
	/// <param name="list"></param>
	public void LoadEnemyPassiveSkill(List<Enemy.EnemyPassiveSkillBase> list)
	{
		string data = Game.SaveData.GetString("EPS_" + list[0].EnemyIndex, string.Empty);
		if (!string.IsNullOrEmpty(data))
		{
			// The list is filled in place only when stored data exists; otherwise it is left
			// unchanged.
			LSEnemyPassiveSkillManager.Deserialze(list, data);
		}
	}

	/// <summary>
	/// 「死んだふり」発動スキルと攻撃者IDリストを保存
	/// </summary>
	private void SaveDeathAwakeDataList()
	{
		if(!EL_Singleton<DeckManager>.IsValid()) return;
		Dictionary<SkillData, long> deathAwakeSkillDataDic = EL_Singleton<DeckManager>.I.DeathAwakeSkillDataDic;
		// Keys and values are saved as two parallel lists. Dictionary's Keys and Values enumerate
		// in matching order, which the loader relies on to pair them by index.
		List<SkillData> keyList = deathAwakeSkillDataDic.Keys.ToList();
		List<long> valueList = deathAwakeSkillDataDic.Values.ToList();

		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		Game.SaveData.SetString(DEATH_AWAKE_DATAKEYLIST_LS ,packer.PackAndStringizing(keyList));
		Game.SaveData.SetString(DEATH_AWAKE_DATAVALUELIST_LS ,packer.PackAndStringizing(valueList));
	}

	/// <summary>
	/// 「死んだふり」発動スキルと攻撃者IDリストをロード
	/// </summary>
	public void LoadDeathAwakeDataList()
	{
		if(!EL_Singleton<DeckManager>.IsValid()) return;

		// Both keys must exist. Any missing, empty or unpackable part returns early and leaves the
		// manager's current dictionary unchanged.
		if (	Game.SaveData.HasKey(DEATH_AWAKE_DATAKEYLIST_LS)
			&&	Game.SaveData.HasKey(DEATH_AWAKE_DATAVALUELIST_LS)
			){
			string keyData = Game.SaveData.GetString(DEATH_AWAKE_DATAKEYLIST_LS, string.Empty);
			if (string.IsNullOrEmpty(keyData))
			{
				return;
			}

			MsgPack.ObjectPacker keyPacker = new MsgPack.ObjectPacker();
			byte[] keyBytes = keyPacker.GetBytes(keyData);
			if (keyBytes == null)
			{
				return;
			}

			List<SkillData> keyList = keyPacker.Unpack<List<SkillData>>(keyBytes);
			if (keyList == null)
			{
				return;
			}

			keyData = Game.SaveData.GetString(DEATH_AWAKE_DATAVALUELIST_LS, string.Empty);
			MsgPack.ObjectPacker valuePacker = new MsgPack.ObjectPacker();
			List<long> valueList = valuePacker.Unpack<List<long>>(valuePacker.GetBytes(keyData));

			if (valueList == null)
			{
				return;
			}
			Dictionary<SkillData, long> deathAwakeSkillDataDic = new Dictionary<SkillData, long>();

			// Pairs are rebuilt by index up to the shorter list, so extra keys without values are
			// dropped. A repeated key would make Add throw.
			for(int i = 0; i < keyList.Count; i++)
			{
				if (i < valueList.Count)
				{
					deathAwakeSkillDataDic.Add(keyList[i],valueList[i]);
				}
			}

			// Replaces the manager's dictionary wholesale instead of merging into it.
			EL_Singleton<DeckManager>.I.DeathAwakeSkillDataDic = deathAwakeSkillDataDic;
		}
	}

	/// <summary>
	/// バトル中会話全保存データを削除
	/// </summary>
	public void ClearTalkInBattleData()
	{
		// Clears by writing an empty string rather than deleting the key.
		Game.SaveData.SetString(TALK_IN_BATTLE_DATA_LS, string.Empty);
	}

	/// <summary>
	/// 手入力クイズ側スティック情報ロード
	/// </summary>
	/// <returns></returns>
	public List<PanelController.MultipleQuizStickInfo> LoadMultipleQuizStickInfoList()
	{
		List<PanelController.MultipleQuizStickInfo> quizStickInfo = new List<PanelController.MultipleQuizStickInfo>();
		// 受け取ったデータがなければreturn
		if (!Game.SaveData.HasKey(MULIPLE_QUIZ_STICK_INFO))
			return quizStickInfo;

		string data = Game.SaveData.GetString(MULIPLE_QUIZ_STICK_INFO, string.Empty);
		if (string.IsNullOrEmpty(data))
			return quizStickInfo;

		// 手入力クイズ側スティック情報を取得する
		MsgPack.ObjectPacker packer = new MsgPack.ObjectPacker();
		// Unpacks the serializable list and converts it through
		// LSMulipleQuizStickInfoListDataManager into PanelController entries.
		List<LSMulipleQuizStickInfoListData> lsMultipuleQuizStickInfoList = packer.Unpack<List<LSMulipleQuizStickInfoListData>>(packer.GetBytes(data));
		quizStickInfo = LSMulipleQuizStickInfoListDataManager.ParseMulipleQuizStickInfoList(lsMultipuleQuizStickInfoList);

		return quizStickInfo;
	}

	/// <summary>
	/// 報酬獲得画面出力のガチャ表示物をすでに表示されているかどうかを切り替えるためのフラグ取得
	/// </summary>
	/// <param name="firstLoadAssetId"></param>
	public bool IsNeedPlayGrabBagGachaAsset(int firstLoadAssetId)
	{
		// Asset id 0 never needs to play, regardless of any stored flag.
		if (firstLoadAssetId == 0)
		{
			return false;
		}
		// A missing key reads as NEED_SHOW, so the asset plays until SetBrabBagGachaAssetFlag
		// stores ALREADY_SHOW.
		int gachaShowFlag = Game.SaveData.GetIntNotEncrypt("GRABBAG_GACHA_ASSET_ID_" + firstLoadAssetId, (int)BrabBagGachaAssetFlag.NEED_SHOW);
		if (gachaShowFlag == (int)BrabBagGachaAssetFlag.NEED_SHOW)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 報酬獲得画面出力のガチャ表示物をすでに表示されているかどうかを切り替えるための切り替え用フラグ代入
	/// </summary>
	/// <param name="flag"></param>
	/// <param name="firstLoadAssetId"></param>
	public void SetBrabBagGachaAssetFlag(BrabBagGachaAssetFlag flag, int firstLoadAssetId)
	{
		Game.SaveData.SetIntNotEncrypt("GRABBAG_GACHA_ASSET_ID_" + firstLoadAssetId, (int)flag);
	}
	
	public bool IsOpenFriend()
	{
		bool isOpen = true;
		
		// Depends on TUTORIAL_ID ordering. Friends are closed before BATTLE_SKILLAUTO and within
		// BATTLE_TATE through TOWER_END inclusive, and open at every other step.
		Consts.TUTORIAL_ID id = GetTutorialId();
		if(id < Consts.TUTORIAL_ID.BATTLE_SKILLAUTO )
		{
			isOpen = false;
		}
		
		if(Consts.TUTORIAL_ID.BATTLE_TATE <= id && id <= Consts.TUTORIAL_ID.TOWER_END)
		{
			isOpen = false;
		}
		
		return isOpen;
	}

	/// <summary>
	/// 素材ボックスのカテゴリIDを返す
	/// 覚醒サポポン選択画面の場合は対象のカテゴリIDを返す
	/// </summary>
	/// <returns></returns>
	private int GetMaterialBoxFilterCategoryID()
	{
		// The ex-awake scenes return their own category unchanged; the fallback checks below apply
		// only to the material box.
		if (EditDeckScene.IsExAwakeSupporterScene())
		{
			return exAwakeSupporterFilterCategoryID;
		}

		if (EditDeckScene.IsExAwakeEquipScene())
		{
			return exAwakeEquipFilterCategoryID;
		}

		// Category 1000 falls back to 1 when standard material is disabled. This runs only outside
		// ex-awake scenes, so the setter call updates materialBoxFilterCategoryID. The change is
		// made in memory only.
		if (materialBoxFilterCategoryID == 1000)
		{
			// 代用可能素材オフ時に非表示にしている場合表示をデフォにする
			if (!IsEnableStandardMaterial())
			{
				SetMaterialBoxFilterCategoryID(1);
			}
		}

		// Category 1001 likewise falls back to 1 when isEnableExAwakeEvol is false, so this getter
		// can change state.
		if (materialBoxFilterCategoryID == 1001)
		{
			// 上限解放スキル付きの素材が利用不可な状態の時、非表示にしている場合表示をデフォにする
			if (!isEnableExAwakeEvol)
			{
				SetMaterialBoxFilterCategoryID(1);
			}
		}

		return materialBoxFilterCategoryID;
	}

	private void SetMaterialBoxFilterCategoryID(int categoryID)
	{
		if (EditDeckScene.IsExAwakeSupporterScene())
		{
			exAwakeSupporterFilterCategoryID = categoryID;
			return;
		}

		if (EditDeckScene.IsExAwakeEquipScene())
		{
			exAwakeEquipFilterCategoryID = categoryID;
			return;
		}

		materialBoxFilterCategoryID = categoryID;
	}

	/// <summary>
	/// Not scene-routed: it always returns the material-box value, matching the setter that ignores
	/// ex-awake scenes.
	/// </summary>
	private string GetMaterialBoxFilterEvolType()
	{
		return materialBoxFilterEvolType;
	}

	private void SetMaterialBoxFilterEvolType(string evolType)
	{
		// In either ex-awake scene the value is discarded, because those sets have no evol-type
		// field.
		if (EditDeckScene.IsExAwakeSupporterScene()
        	|| EditDeckScene.IsExAwakeEquipScene())
		{
			return;
		}

		materialBoxFilterEvolType = evolType;
	}

	private string GetMaterialBoxFilterAttr()
	{
		// Attribute, sort id and sort order all follow the same routing: supporter scene first,
		// then equip scene, then the material box.
		if (EditDeckScene.IsExAwakeSupporterScene())
		{
			return exAwakeSupporterFilterAttr;
		}
		if (EditDeckScene.IsExAwakeEquipScene())
		{
			return exAwakeEquipFilterAttr;
		}
		return materialBoxFilterAttr;
	}

	private void SetMaterialBoxFilterAttr(string attr)
	{
		if (EditDeckScene.IsExAwakeSupporterScene())
		{
			exAwakeSupporterFilterAttr = attr;
			return;
		}
		if (EditDeckScene.IsExAwakeEquipScene())
		{
			exAwakeEquipFilterAttr = attr;
			return;
		}
		materialBoxFilterAttr = attr;
	}

	private int GetMaterialBoxSortID()
	{
		if (EditDeckScene.IsExAwakeSupporterScene())
		{
			return exAwakeSupporterSortID;
		}
		if (EditDeckScene.IsExAwakeEquipScene())
		{
			return exAwakeEquipSortID;
		}
		return materialBoxSortID;
	}

	private void SetMaterialBoxSortID(int sortID)
	{
		if (EditDeckScene.IsExAwakeSupporterScene())
		{
			exAwakeSupporterSortID = sortID;
			return;
		}
		if (EditDeckScene.IsExAwakeEquipScene())
		{
			exAwakeEquipSortID = sortID;
			return;
		}
		materialBoxSortID = sortID;
	}

	private int GetMaterialBoxSortOrder()
	{
		if (EditDeckScene.IsExAwakeSupporterScene())
		{
			return exAwakeSupporterSortOrder;
		}
		if (EditDeckScene.IsExAwakeEquipScene())
		{
			return exAwakeEquipSortOrder;
		}
		return materialBoxSortOrder;
	}

	private void SetMaterialBoxSortOrder(int sortOrder)
	{
		if (EditDeckScene.IsExAwakeSupporterScene())
		{
			exAwakeSupporterSortOrder = sortOrder;
			return;
		}
		if (EditDeckScene.IsExAwakeEquipScene())
		{
			exAwakeEquipSortOrder = sortOrder;
			return;
		}
		materialBoxSortOrder = sortOrder;
	}

	/// <summary>
	/// 有効分情報
	/// 表示カテゴリが無効の場合、減らした数を返す
	/// </summary>
	/// <returns></returns>
	public int GetEnableMaterialCategoryCount()
	{
		// Starts from 8 categories and removes one for each category that is unavailable. Example:
		// both unavailable gives 6.
		int cnt = 0;

		// 料理のみ
		if (!IsEnableStandardMaterial())
		{
			cnt++;
		}

		// 上限解放スキル付きの素材のみ
		if (!isEnableExAwakeEvol)
		{
			cnt++;
		}

		return 8 - cnt;
	}

	public int GetEnableMaterialEvolCount()
	{
		int cnt = 0;
		// Bulk-evolve counts only when both statuses are 1. Example: statuses 1 and 0 with
		// isEnableExAwakeEvol true gives 9 - 1 = 8.
		if (bulkEvolveStatus != 1 ||
			bulkEvolveFilterStatus != 1)
		{
			cnt++;
		}

		// 上限解放スキル付きの素材のみ
		if (!isEnableExAwakeEvol)
		{
			cnt++;
		}

		return 9 - cnt;
	}

	public int GetEnablePresentEvolCount()
	{
		// Returns 7 when isEnableExAwakeEvol is false, otherwise 8.
		int cnt = 0;

		// 上限解放スキル付きの素材のみ
		if (!isEnableExAwakeEvol)
		{
			cnt++;
		}

		return 8 - cnt;
	}

	#region TalkNewsClasses

	/// <summary>
	/// Plain data holder with field defaults; stepData is created with each instance, so it is
	/// never null on a new object.
	/// </summary>
	public class RaidSaveData
	{
		public long memberID = 0;
		public int roomID = 0;
		public int dbID = 0;
		public string passCode = string.Empty;
		public string url;
		public string port1;
		public string port2;
		public string endAddr;
		public bool isSinglePlay;
		public RaidStepData stepData = new RaidStepData();
		public string loginHistory = string.Empty;
		public bool isValidAppVersion = true;
		public int skillCommonAssetVerId;
		public int ownRessurectionCount;
		public RaidSaveData()
		{

		}
	}

	#endregion

	#region BackupUserPvnLogData

	/// <summary>
	/// Private value type grouping four log fields; it has no logic in this file.
	/// </summary>
	private struct BackupUserPvnLogData
	{
		public int pvnMyTotalTurn;
		public float pvnMyTotalTime;
		public string pvnSendLogTime;
		public string pvnSendLogCollect;
	}
	#endregion

	/// <summary>
	/// ユーザー登録のパラメータ
	/// </summary>
	public struct RegisterUserParam
	{
		/// <summary>
		/// キャラ名キーID
		/// </summary>
		public int card_id;
		/// <summary>
		/// The remaining registration fields are set by the caller; being a struct, the whole
		/// parameter set is copied on assignment.
		/// </summary>
		public string invite;
		public string name;
		public bool isAgreement;
	}
	
	/// <summary>
	/// Callback that receives an int result code when user status data finishes.
	/// </summary>
	public delegate void OnUserStatusDataCompleteDelegate(int result);
	
	public delegate void OnTutorialProgressCompleteDelegate();
}
