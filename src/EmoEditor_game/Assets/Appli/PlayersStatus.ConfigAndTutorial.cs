/*
 * Persists the player's UI filters, option toggles, volumes, tutorial flags and other per-device
 * markers in Game.SaveData, mostly as one getter/setter pair per key. Getters pass a default that
 * applies whenever the key was never written, so first-run behaviour is decided by those defaults.
 * List filters are stored as comma-joined strings and split back on read. Tutorial progress is the
 * one networked path: SetTutorialProgress parks the target step in temporary fields, and
 * OnFinishedTutorialStepComplete copies it into TutorialId/TutorialIdSub only after the server
 * reports success. The remaining members derive values from in-memory account fields, time offsets
 * or MD5 hashes of saved strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using BestHTTP.Extensions;
using HTTP = BestHTTP;

public partial class PlayersStatus : EL_Singleton<PlayersStatus>
{
	//
	// 最後に選択したベッド
	//
	/// <summary>
	/// 最後に選択したソートフィルタを保存する
	/// </summary>
	public void SetCardBreedFilterMode(List<int> breedList)
	{
		// Joins the ids with commas and no trailing separator, e.g. [3, 7, 12] becomes "3,7,12";
		// an empty list stores "", which GetCardBreedFilterMode reads back as an empty list.
		string breedString = string.Empty;
		for (int i = 0, max = breedList.Count; i < max; i++)
		{
			if (i != 0)
			{
				breedString += ",";
			}
			breedString += breedList[i].ToString();
		}
		Game.SaveData.SetStringNotEncrypt("CARD_SORT_FILTER_BREED", breedString);
	}

	/// <summary>
	/// 最後に選択したソートフィルタを読み出す
	/// </summary>
	public List<int> GetCardBreedFilterMode()
	{
		List<int> breedList = new List<int>();

		string breedString = Game.SaveData.GetStringNotEncrypt("CARD_SORT_FILTER_BREED", string.Empty);
		// An unset key or a stored empty list both yield "", so they return an empty list instead
		// of reaching Split, which would give one empty entry that int.Parse rejects.
		if (breedString.Length <= 0)
		{
			return breedList;
		}
		string[] breeds = breedString.Split(',');
		for (int i = 0, max = breeds.Length; i < max; i++)
		{
			// Each entry must be a plain integer; any other text makes int.Parse throw a
			// FormatException, because no entry is skipped.
			breedList.Add(int.Parse(breeds[i]));
		}
		return breedList;
	}

	//
	// 最後に選択したスキルのフィルタ
	//
	public void SetCardSkillFilterModeAS(List<int> skillList)
	{
		// Same comma-joined format as the breed filter, kept under a separate key so the AS and SS
		// skill filters are remembered independently.
		string skillString = string.Empty;
		for (int i = 0, max = skillList.Count; i < max; i++)
		{
			if (i != 0)
			{
				skillString += ",";
			}
			skillString += skillList[i].ToString();
		}
		Game.SaveData.SetStringNotEncrypt("CARD_SORT_FILTER_SKILL_AS", skillString);
	}

	/// <summary>
	/// 最後に選択したソートフィルタを読み出す
	/// </summary>
	public List<int> GetCardSkillFilterModeAS()
	{
		List<int> skillList = new List<int>();

		string skillString = Game.SaveData.GetStringNotEncrypt("CARD_SORT_FILTER_SKILL_AS", string.Empty);
		// An empty string means no skills were selected, giving an empty list.
		if (skillString.Length <= 0)
		{
			return skillList;
		}
		string[] skills = skillString.Split(',');
		for (int i = 0, max = skills.Length; i < max; i++)
		{
			skillList.Add(int.Parse(skills[i]));
		}
		return skillList;
	}

	public void SetCardSkillFilterModeSS(List<int> skillList)
	{
		// Writes the SS skill filter in the same "a,b,c" format that GetCardSkillFilterModeSS
		// splits back.
		string skillString = string.Empty;
		for (int i = 0, max = skillList.Count; i < max; i++)
		{
			if (i != 0)
			{
				skillString += ",";
			}
			skillString += skillList[i].ToString();
		}
		Game.SaveData.SetStringNotEncrypt("CARD_SORT_FILTER_SKILL_SS", skillString);
	}

	/// <summary>
	/// 最後に選択したソートフィルタを読み出す
	/// </summary>
	public List<int> GetCardSkillFilterModeSS()
	{
		List<int> skillList = new List<int>();

		string skillString = Game.SaveData.GetStringNotEncrypt("CARD_SORT_FILTER_SKILL_SS", string.Empty);
		if (skillString.Length <= 0)
		{
			return skillList;
		}
		string[] skills = skillString.Split(',');
		for (int i = 0, max = skills.Length; i < max; i++)
		{
			skillList.Add(int.Parse(skills[i]));
		}
		return skillList;
	}
	
	//
	// 最後に選択した次元覚醒段階のフィルタ
	//
	/// <summary>
	/// 最後に選択した次元覚醒条件を保存する
	/// </summary>
	public void SetCardExAwakeCountFilterMode(List<int> exAwakeCountList)
	{
		// Stores the selected awakening counts, e.g. [0, 2] as "0,2"; order is preserved so the
		// getter returns the same sequence.
		string exAwakeString = string.Empty;
		for (int i = 0, max = exAwakeCountList.Count; i < max; i++)
		{
			if (i != 0)
			{
				exAwakeString += ",";
			}
			exAwakeString += exAwakeCountList[i].ToString();
		}
		Game.SaveData.SetStringNotEncrypt("CARD_SORT_FILTER_EXAWAKE", exAwakeString);
	}

	/// <summary>
	/// 最後に選択した次元覚醒条件を取得する
	/// </summary>
	public List<int> GetCardExAwakeCountFilterMode()
	{
		List<int> exAwakeList = new List<int>();

		string exAwakeString = Game.SaveData.GetStringNotEncrypt("CARD_SORT_FILTER_EXAWAKE", string.Empty);
		// No saved selection returns an empty list rather than null, so callers can iterate it
		// directly.
		if (exAwakeString.Length <= 0)
		{
			return exAwakeList;
		}
		string[] exAwakes = exAwakeString.Split(',');
		for (int i = 0, max = exAwakes.Length; i < max; i++)
		{
			exAwakeList.Add(int.Parse(exAwakes[i]));
		}
		return exAwakeList;
	}

	//
	// 最後に指定したフィルタの文字列
	//
	/// <summary>
	/// 最後に指定したフィルタの文字列を保存する
	/// </summary>
	public void SetCardStringFilterMode(string filterString)
	{
		// Null is turned into "" so the stored value and the getter's default of string.Empty are
		// the same and no null is written.
		if (filterString == null)
		{
			filterString = string.Empty;
		}
		Game.SaveData.SetStringNotEncrypt("CARD_FILTER_STRING", filterString);
	}

	/// <summary>
	/// 最後に指定したフィルタの文字列を読み出す
	/// </summary>
	public string GetCardStringFilter()
	{
		return Game.SaveData.GetStringNotEncrypt("CARD_FILTER_STRING", string.Empty);
	}

	/*
	 * ガイドつきディアロ系、流し保存用
	 */
	public void SetWizMessageDump(string in_param = "")
	{
		// Called with no argument, this overwrites the dump with "", which the getter cannot tell
		// apart from a key that was never written.
		Game.SaveData.SetStringNotEncrypt("WIZ_MES_DUMP", in_param);
	}

	/*
	 * ガイドつきディアロ系、流しデータ読み出し用
	 */
	public string GetWizMessageDump()
	{
		return Game.SaveData.GetStringNotEncrypt("WIZ_MES_DUMP", string.Empty);
	}

	public void SetTimeStamp(int in_param = 0)
	{
		// Stored as an int; the getter returns 0 when nothing has been saved.
		Game.SaveData.SetIntNotEncrypt("TIME_STAMP", in_param);
	}
	public int GetTimeStamp()
	{
		return Game.SaveData.GetIntNotEncrypt("TIME_STAMP", 0);
	}
    /*
     * BGM用On/Off管理
     */
	public void SetConfigStatus_BGM(int in_param = 0)
    {
		// The getter falls back to 0 when the key is unset, so the on/off meaning of 0 decides the
		// first-run state.
		Game.SaveData.SetIntNotEncrypt("BGM_ENABLE", in_param);
    }
	public int GetConfigStatus_BGM()
    {
		return Game.SaveData.GetIntNotEncrypt("BGM_ENABLE", 0);
    }

    /*
     * BGM用Volume管理
     */
	public void SetConfigStatus_BGMVoluem(float in_param = 0)
    {
		Game.SaveData.SetFloatNotEncrypt("BGM_VOLUME", in_param);
    }
	public float GetConfigStatus_BGMVoluem()
    {
		// 0.543 is returned only until a volume is first saved; after that the stored value wins.
		return Game.SaveData.GetFloatNotEncrypt("BGM_VOLUME", 0.543f);
    }

    /*
     * SE用Volume管理
     */
	public void SetConfigStatus_SEVoluem(float in_param = 0)
    {
		Game.SaveData.SetFloatNotEncrypt("SE_VOLUME", in_param);
    }
	public float GetConfigStatus_SEVoluem()
    {
		// Fallback volume used until the player saves an SE volume.
		return Game.SaveData.GetFloatNotEncrypt("SE_VOLUME", 0.653f);
    }

    /*
     * VOICE用Volume管理
     */
	public void SetConfigStatus_VOICEVoluem(float in_param = 0)
    {
		Game.SaveData.SetFloatNotEncrypt("VOICE_VOLUME", in_param);
    }
	public float GetConfigStatus_VOICEVoluem()
    {
		// Voice volume falls back to full level 1 when never saved.
		return Game.SaveData.GetFloatNotEncrypt("VOICE_VOLUME", 1f);
    }

	/*
	* バトルボイスのOn/Off管理
	*/
	public void SetConfigStatus_BATTLEVOICE(int in_param = 0)
	{
		// Stored as an int flag; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("BATTLE_VOICE", in_param);
	}

	public int GetConfigStatus_BATTLEVOICE()
	{
		return Game.SaveData.GetIntNotEncrypt("BATTLE_VOICE", 0);
	}

	/*
	* SE用On/Off管理
	*/
	public void SetConfigStatus_SE(int in_param = 0)
	{
		// Stored as an int flag; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("SE_ENABLE", in_param);
	}

	public int GetConfigStatus_SE()
	{
		return Game.SaveData.GetIntNotEncrypt("SE_ENABLE", 0);
	}

	/*
	 * 属性の表示/非表示 管理
	 */
	public void SetConfigStatus_ZOKUSEI(int in_param = 0)
	{
		// Stored as an int flag; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("ZOKUSEI_ENABLE", in_param);
	}
	public int GetConfigStatus_ZOKUSEI()
	{
		return Game.SaveData.GetIntNotEncrypt("ZOKUSEI_ENABLE", 0);
	}

	/*
	* 常時オート&オート戦闘速度
	*/
	public void SetConfigStatus_STOPPER(int in_param = 0)
	{
		// Stored as an int flag; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("STOPPER_ENABLE", in_param);
	}
	public int GetConfigStatus_STOPPER()
	{
		return Game.SaveData.GetIntNotEncrypt("STOPPER_ENABLE", 0);
	}

	/*
	* プッシュ通知設定：フレンド枠解放、チケット満タン通知設定
	*/
	public void SetConfigStatus_NOTIFACTIONFULL(int in_param = 0)
	{
		// Stored as an int flag; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("NOTIFACTIONFULL_ENABLE", in_param);
	}

	public int GetConfigStatus_NOTIFACTIONFULL()
	{
		return Game.SaveData.GetIntNotEncrypt("NOTIFACTIONFULL_ENABLE", 0);
	}

	/*
	* プッシュ通知設定：居場所周年、ちんちろ完成、食べ歩き完成
	*/
	public void SetConfigStatus_NOTIFGRIMORE(int in_param = 0)
	{
		// Stored as an int flag; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("NOTIFGRIMORE_ENABLE", in_param);
	}

	public int GetConfigStatus_NOTIFGRIMORE()
	{
		return Game.SaveData.GetIntNotEncrypt("NOTIFGRIMORE_ENABLE", 0);
	}

	/*
	* クエスト受注ボタンの非表示設定
	*/
	public void SetConfigStatus_QUEST_BUTTON_TRANSITION(int in_param = 0)
	{
		// Stored as an int flag; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("QUEST_BUTTON_TRANSITION", in_param);
	}

	public int GetConfigStatus_QUEST_BUTTON_TRANSITION()
	{
		return Game.SaveData.GetIntNotEncrypt("QUEST_BUTTON_TRANSITION", 0);
	}

    /*
     * トーク送り長押し自動送り設定
     */
	public void SetAutoPlayTalk(int in_param = 0)
    {
		// Stored as an int flag; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("AUTO_PLAY_TALK", in_param);
    }
	public int GetAutoPlayTalk()
    {
		return Game.SaveData.GetIntNotEncrypt("AUTO_PLAY_TALK", 0);
    }

	/*
	* 未読ローディングスキップの使用設定
	*/
	public void SetConfigStatus_LOADSKIP(int in_param = 0)
	{
		// Stored as an int; IsConfigStatus_LOADSKIP_ON treats only exactly 1 as on.
		Game.SaveData.SetIntNotEncrypt("LOADSKIP_ENABLE", in_param);
	}

	public int GetConfigStatus_LOADSKIP()
	{
		return Game.SaveData.GetIntNotEncrypt("LOADSKIP_ENABLE", 0);
	}

    public bool IsConfigStatus_LOADSKIP_ON()
    {
        // Only the value 1 counts as on; 0, an unset key, or any other number such as 2 returns
        // false.
        if (GetConfigStatus_LOADSKIP() == 1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 前回の会話ウィンドウの表示状態保存
    /// </summary>
    public void SaveEmoWindowType(int type)
    {
        Game.SaveData.SetIntNotEncrypt(EMO_WINDOW_TYPE_KEY, type);
    }

    /// <summary>
    /// 前回の会話ウィンドウの表示状態読み込み
    /// </summary>
    public int LoadEmoWindowType()
    {
        // With no saved value the window type starts as EmoWindowType.Adv.
        return Game.SaveData.GetIntNotEncrypt(EMO_WINDOW_TYPE_KEY, (int)EmoWindowType.Adv);
    }

    /// <summary>
    /// 戦闘時倍速機能の状態保存
    /// </summary>
    public void SaveTimeScaleSetting(int speedId, int count)
    {
        // Speed id and change count are written together so LoadTimeScaleSetting always reads a
        // matching pair from the same save.
        Game.SaveData.SetIntNotEncrypt(TIMESCALE_SETTING_DATA, speedId);
        Game.SaveData.SetIntNotEncrypt(TIMESCALE_CHANGE_COUNT, count);
    }

    /// <summary>
    /// 戦闘時倍速機能の状態読み込み
    /// </summary>
    public void LoadTimeScaleSetting(out int speedId, out int count)
    {
        // 前回保存した値取得
        speedId = Game.SaveData.GetIntNotEncrypt(TIMESCALE_SETTING_DATA, 0);
        // Both out values fall back to 0 independently if their keys are missing.
        count = Game.SaveData.GetIntNotEncrypt(TIMESCALE_CHANGE_COUNT, 0);
    }
    //
	// クリア後に作成したデッキのお気に入り状態保存管理
	//
	public void SaveClearDeckFavoriteSelectID(long id)
	{
		// The long id is kept as a string and parsed back by GetSavedClearDeckFavoriteSelectID.
		Game.SaveData.SetStringNotEncrypt(CLEAR_DECK_FAVORITE_SELECT_ID, id.ToString());
		return;
	}
	public long GetSavedClearDeckFavoriteSelectID()
	{
		string str = Game.SaveData.GetStringNotEncrypt(CLEAR_DECK_FAVORITE_SELECT_ID, string.Empty);
		long ret = 0;
		// TryParse sets ret to 0 on failure, so an unset key ("") or unparsable text both return
		// 0.
		long.TryParse(str, out ret);
		return ret;
	}
	
	public void SaveClearDeckShowedFavoriteOverflowFirstWarning()
	{
		// 1ならすでに警告チェック済み
		Game.SaveData.SetIntNotEncrypt(CLEAR_DECK_SHOWED_FAVORITE_OVERFLOW_FIRST_WARNING, 1);
		return;
	}

	public bool GetSavedClearDeckShowedFavoriteOverflowFirstWarning()
	{
		int val = Game.SaveData.GetIntNotEncrypt(CLEAR_DECK_SHOWED_FAVORITE_OVERFLOW_FIRST_WARNING, 0);
		// Only an exact 1 means the warning was already shown; an unset key reads as 0 and returns
		// false.
		return (val == 1);
	}

	public void SetCardTutorialStatus_Deck(int in_param = 0)
	{
		// Stored as an int; the getter defaults to 0 when the tutorial state was never saved.
		Game.SaveData.SetIntNotEncrypt("CARD_TUTORIAL_DECK", in_param);
		return;
	}

	public int GetCardTutorialStatus_Deck()
	{
		return Game.SaveData.GetIntNotEncrypt("CARD_TUTORIAL_DECK", 0);
	}

	public void SetCardTutorialStatus_PowerUp(int in_param = 0)
	{
		// Stored as an int; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("CARD_TUTORIAL_POWERUP", in_param);
		return;
	}

	public int GetCardTutorialStatus_PowerUp()
	{
		return Game.SaveData.GetIntNotEncrypt("CARD_TUTORIAL_POWERUP", 0);
	}

	public void SetCardTutorialStatus_Sell(int in_param = 0)
	{
		// Stored as an int; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("CARD_TUTORIAL_SELL", in_param);
		return;
	}

	public int GetCardTutorialStatus_Sell()
	{
		return Game.SaveData.GetIntNotEncrypt("CARD_TUTORIAL_SELL", 0);
	}
	public void SetCardTutorialStatus_Evol(int in_param = 0)
	{
		// Stored as an int; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("CARD_TUTORIAL_EVOL", in_param);
		return;
	}
	public int GetCardTutorialStatus_Evol()
	{
		return Game.SaveData.GetIntNotEncrypt("CARD_TUTORIAL_EVOL", 0);
	}

	public void SetCardTutorialStatus_ExAwakeSupporterEquip(int in_param = 0)
	{
		// Any non-zero value written here makes IsExAwakeSupporterEquipFirstOpen return false.
		Game.SaveData.SetIntNotEncrypt("CARD_TUTORIAL_EXAWAKESUPPORTEREQUIP", in_param);
	}

	public bool IsExAwakeSupporterEquipFirstOpen()
	{
		// True while the key is unset or holds 0, so the first-open state lasts until a non-zero
		// value is saved.
		return Game.SaveData.GetIntNotEncrypt("CARD_TUTORIAL_EXAWAKESUPPORTEREQUIP", 0) == 0;
	}

	public void SetOptionTutorial_QuestButton(int in_param = 0)
    {
		// Stored as an int; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("OPTION_TUTORIAL_QUESTBUTTON", in_param);
    }
	public int GetOptionTutorial_QuestButton()
    {
		return Game.SaveData.GetIntNotEncrypt("OPTION_TUTORIAL_QUESTBUTTON",
            0);
    }
	public void SetOptionTutorial_ReleaseAllArea(int in_param = 0)
    {
		// Stored as an int; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("OPTION_TUTORIAL_RELEASEALLAREA", in_param);
    }
	public int GetOptionTutorial_ReleaseAllArea()
    {
		return Game.SaveData.GetIntNotEncrypt("OPTION_TUTORIAL_RELEASEALLAREA",
            0);
    }
    public void SetCompleteFriendMove()
    {
		// Always writes 1; no method in this class clears it, and the getter returns 0 until this
		// is called.
		Game.SaveData.SetIntNotEncrypt("COMPLETE_FRIEND_MOVE", 1);
    }
	public int GetCompleteFriendMove()
    {
		return Game.SaveData.GetIntNotEncrypt("COMPLETE_FRIEND_MOVE", 0);
    }
	public void SetHasVisitedWorld2(int in_param = 0)
    {
		// Stored as an int; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("VISITED_WORLD2", in_param);
    }
	public int GetHasVisitedWorld2()
    {
		return Game.SaveData.GetIntNotEncrypt("VISITED_WORLD2", 0);
    }
	public void SetHasShowedAllAreaRelease(int in_param = 0)
    {
		// Stored as an int; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("SHOWED_ALLAREARELEASE", in_param);
    }
	public int GetHasShowedAllAreaRelease()
    {
		return Game.SaveData.GetIntNotEncrypt("SHOWED_ALLAREARELEASE", 0);
    }
	public void SetHasShowedWorld2Button(int in_param = 0)
    {
		// Stored as an int; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("SHOWED_WORLD2BUTTON", in_param);
    }
	public int GetHasShowedWorld2Button()
    {
		return Game.SaveData.GetIntNotEncrypt("SHOWED_WORLD2BUTTON", 0);
    }
    public void SetOption_SameEvolMaterialAllocationButton(int in_param = 0)
    {
        // Stored as an int; the getter defaults to 0.
        Game.SaveData.SetIntNotEncrypt("SHOWED_SAMEEVOL_BUTTON", in_param);
    }
    public int GetOption_SameEvolMaterialAllocationButton()
    {
        return Game.SaveData.GetIntNotEncrypt("SHOWED_SAMEEVOL_BUTTON", 0);
    }
	public void SetOptionTutorial_QualityButton(int in_param = 0)
    {
		// Stored as an int; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("OPTION_TUTORIAL_QUALITY", in_param);
    }
	public int GetOptionTutorial_QualityButton()
    {
		return Game.SaveData.GetIntNotEncrypt("OPTION_TUTORIAL_QUALITY",
            0);
    }
    public void SetOptionTutorial_QualitySetting(int in_param = 0)
    {
        // Stored as an int; the getter defaults to 0.
        Game.SaveData.SetIntNotEncrypt("OPTION_TUTORIAL_QUALITY_TEXTURE", in_param);
    }
    public int GetOptionTutorial_QualitySetting()
    {
        return Game.SaveData.GetIntNotEncrypt("OPTION_TUTORIAL_QUALITY_TEXTURE",
            0);
    }
    public void SetOptionTutorial_SelectGenre(int in_param = 0)
    {
        // Stored as an int; the getter defaults to 0.
        Game.SaveData.SetIntNotEncrypt("OPTION_TUTORIAL_SELECT_GENRE", in_param);

    }
    public int GetOptionTutorial_SelectGenre()
    {
        return Game.SaveData.GetIntNotEncrypt("OPTION_TUTORIAL_SELECT_GENRE", 0);
    }
    public void SetOptionTutorial_SelectGenreEach(int in_param = 0)
    {
        // Stored as an int; the getter defaults to 0.
        Game.SaveData.SetIntNotEncrypt("OPTION_TUTORIAL_SELECT_GENRE_EACH", in_param);

    }
    public int GetOptionTutorial_SelectGenreEach()
    {
        return Game.SaveData.GetIntNotEncrypt("OPTION_TUTORIAL_SELECT_GENRE_EACH", 0);
    }

    public Consts.TUTORIAL_ID GetTutorialId()
	{
		// Returns the in-memory step, which changes only after OnFinishedTutorialStepComplete
		// accepts a result, not when SetTutorialProgress is called.
		return TutorialId;
	}
	public int GetTutorialIdSub()
    {
		// Like TutorialId, this sub-step is committed only on a successful completion.
		return TutorialIdSub;
	}

    // サーバーから取得したチュートリアルの進行度を適応
    public void SetTutorialProgress(Consts.TUTORIAL_ID id, int id_sub, OnTutorialProgressCompleteDelegate handle = null, bool isRequest = true)
    {
        // Replaces any callback still waiting from an earlier call, so only the latest caller is
        // notified.
        onTutorialProgressCompleteDelegate = handle;

        // The target step waits in the Temp fields until success, so a failed request leaves
        // TutorialId and TutorialIdSub unchanged.
        TutorialId_Temp = id;
        TutorialIdSub_Temp = id_sub;

        // The caller's isRequest is replaced here: the server is contacted only when the main id
        // changes, e.g. moving from (5, 1) to (5, 2) completes locally while (5, 2) to (6, 0)
        // sends step 6.
        isRequest = (TutorialId != id);
        
        if (isRequest == true)
        {
            // 通信する
            NetworkRequestManager.GetInstance().storeFinishedTutorialStep((int)TutorialId_Temp, OnFinishedTutorialStepComplete);
        }
        else
        {
            // 通信しない
            OnFinishedTutorialStepComplete(0);
        }
    }
    /// <summary>
    /// 通信完了時のリザルトで使用
    /// </summary>
    /// <param name="result"></param>
    private void OnFinishedTutorialStepComplete(int result)
    {
        // A negative result is a failed request; the Temp fields and the pending callback are kept
        // so the retry can finish the same step.
        if (result < 0)
        {
            // 失敗っした
            Action<int> retryAction =
               (int _result) =>
               {
                   // リトライ
                   NetworkRequestManager.GetInstance().storeFinishedTutorialStep((int)TutorialId_Temp, OnFinishedTutorialStepComplete);
               };
            // The retry action sends TutorialId_Temp again and routes its result back into this
            // method, so retries repeat until one succeeds.
            EL_Singleton<DialogManager>.GetInstance().InvokeNetworkErrorDialog(
                DialogManager.TYPE_OK,
                result,
                retryAction,
                0
            );
            return;
        }


        // 成功の場合進行度を反映
        TutorialId = TutorialId_Temp;
        // Commits both parts together so the main id and sub id always come from the same
        // SetTutorialProgress call.
        TutorialIdSub = TutorialIdSub_Temp;

        // コールバックが設定されていたら通知する
        if (onTutorialProgressCompleteDelegate != null)
        {
            onTutorialProgressCompleteDelegate();
            // Cleared after invoking so a later completion without a new handle does not fire it a
            // second time.
            onTutorialProgressCompleteDelegate = null;
        }

        // タブUI更新
        if (BottomMenuManager.GetInstance() != null)
        {
            // Refreshes the bottom menu after the commit so it reflects the new step; skipped when
            // no BottomMenuManager instance exists.
            BottomMenuManager.GetInstance().Refresh();
        }

    }



	public bool isBAN()
	{
		// Only a UserStatus of exactly 3 counts here.
		return UserStatus == 3;
	}

	public void SetAdvancedUserInfo(AdvancedUserData _advancedUserData) {
		// A null argument leaves all previously stored account fields as they were.
		if( null == _advancedUserData ) return;
		// Null strings become "" so the Length checks in GetAdvancedUserType and
		// GetAdvancedUserAccount can run without null checks.
		googleAccount = _advancedUserData.googleAccount ?? string.Empty;
		isPasswordSet = _advancedUserData.isPasswordSet;
		quizAccount	= _advancedUserData.email ?? string.Empty;
		secretQuestionType = _advancedUserData.secretQuestionType;
		secretQuestionAnswer = _advancedUserData.secretQuestionAnswer ?? string.Empty;
	}

	private string getSecretQText(int _status)
	{
		string AKey = string.Empty;
		// Question types 1 to 4 map to the ADVANCED_SECRET_Q1 to Q4 strings; any other value,
		// including 0, gives "".
		if(_status == 1){
			AKey = GameString.GetString("ADVANCED_SECRET_Q1");
		}else if(_status == 2){
			AKey = GameString.GetString("ADVANCED_SECRET_Q2");
		}else if(_status == 3){
			AKey = GameString.GetString("ADVANCED_SECRET_Q3");
		}else if(_status == 4){
			AKey = GameString.GetString("ADVANCED_SECRET_Q4");
		}else{
			AKey = string.Empty;
		}
		return AKey;
	}

	public bool IsAdvancedUser() {
		// True for any type above NONE, which relies on NONE being the lowest enum value.
		return (0 < GetAdvancedUserType());
	}
	public int GetAdvancedUserType() {
		switch( 0 ) {
		case 0:
			// A Google account takes precedence: when both accounts are set, the result is
			// GOOGLE_PLAY_GAMES and the email is not considered.
			if( 0 < googleAccount.Length ) return (int)EnumAdvancedUserType.GOOGLE_PLAY_GAMES;
			if( 0 < quizAccount.Length ) return (int)EnumAdvancedUserType.QUIZ;
			break;
		}
		return (int)EnumAdvancedUserType.NONE;
	}
	public string GetAdvancedUserAccount(bool addSecretQuestion = true)
	{
		// A Google account is returned alone; the question text is only ever added to the email
		// form.
		if( 0 < googleAccount.Length )
			return googleAccount;

		string account = quizAccount.Clone() as string;
		// Produces "email\nquestion answer", e.g. type 2 gives the email, a line break, the Q2
		// text, a space and the answer; a type outside 1 to 4 leaves an empty question before the
		// space.
		if( addSecretQuestion ) {
			account += "\n";
			account += getSecretQText(secretQuestionType) ?? string.Empty;
			account += " ";
			account += secretQuestionAnswer ?? string.Empty;
		}
		return account;
	}
	public bool IsGoogleAccountPasswordSet() {	return isPasswordSet;	}

	public bool chkFirstFavorite()
	{
		// The in-memory flag short-circuits later calls: once the key is found it is cleared so
		// SaveData is not checked again.
		if ( isFavoriteFirst ) {
			// Returns true only while the flag is still set and FAVORITE_FIRST has never been
			// written.
			if ( !Game.SaveData.HasKey(FAVORITE_FIRST) ) {
				return true;
			}
        	
        	isFavoriteFirst = false;
        }
		return false;
	}
	
	public void setFirstFavorite()
	{
		if ( isFavoriteFirst ) {
        	// Clears the flag before writing so a second call does nothing, and the key's presence
        	// is what chkFirstFavorite tests after a restart.
        	isFavoriteFirst = false;
			Game.SaveData.SetIntNotEncrypt(FAVORITE_FIRST, 1);
		}
	}

	public bool chkFavoriteCard( long id )
	{
		// Only the presence of the per-card key matters; the stored value is never read.
		if ( Game.SaveData.HasKey( FAVORITE_CARD_PREFIX + id.ToString() ) ) {
			return true;
		}
		return false;
	}
	
	public void setFavoriteCard ( long id, bool isFavorite )
    {
		// Favoriting writes FAVORITE_CARD_PREFIX plus the id; unfavoriting deletes that key so
		// chkFavoriteCard sees it as absent.
		if( isFavorite ) {
			Game.SaveData.SetIntNotEncrypt(
				FAVORITE_CARD_PREFIX + id.ToString(),
				1
			);
        } else {
            Game.SaveData.DeleteKey(FAVORITE_CARD_PREFIX + id.ToString());
        }
    }
    
	public bool IsActiveLoginQuiz
	{
		// Depends on TUTORIAL_ID ordering: any step at or after AFTER_GAMECLEAR_TUTORIAL enables
		// the login quiz.
		get { return (GetTutorialId() >= Consts.TUTORIAL_ID.AFTER_GAMECLEAR_TUTORIAL); }
	}
	public bool IsPlayableLoginQuiz { get; set; }
	public void SetHoldLoginQuiz(bool hold)
	{
		// Uses SetInt, not the NotEncrypt variant, so it must be read with GetInt as
		// IsHoldLoginQuiz does.
		Game.SaveData.SetInt("LOGINQUIZ_HOLD", (hold ? 1 : 0));
	}
	public bool IsHoldLoginQuiz
	{
		// Only 1 counts as held; an unset key reads as 0.
		get { return Game.SaveData.GetInt("LOGINQUIZ_HOLD", 0) == 1; }
	}

	public static int GetEncryptionInt(int target_value)
	{
		// Addition binds tighter than ^, so the value plus 12345 is XORed with all 32 bits set and
		// cast back; e.g. 0 becomes 12345 and then -12346.
		return (int)(target_value + 12345 ^ 0xFFFFFFFF);
	}

	public static int GetDecryptionInt(int target_value)
	{
		// Reverses GetEncryptionInt: flipping the bits of -12346 yields 12345, and subtracting
		// 12345 returns the original 0.
		return (int)(target_value ^ 0xFFFFFFFF) - 12345;
	}
	public DateTime GetServerTime()
	{
		// Server time is the stored ServerTime base moved forward by t_time seconds.
		return ServerTime.AddSeconds( t_time );
	}
	public int GetServerTimeWithUnixTime()
	{
		// Converts to UTC first so the Unix time does not depend on the device's time zone.
		return Utils.DateTimeToUnixTime( GetServerTime().ToUniversalTime() );
	}

	public void SetDefenderTutorialStatus(int status)
	{
		// Uses SetInt; GetDefenderTutorialStatus reads it back with GetInt and defaults to 0.
		Game.SaveData.SetInt(DEFENDER_TUTORIAL_STATUS, status);
		return;
	}

	public int GetDefenderTutorialStatus()
	{
		return Game.SaveData.GetInt(DEFENDER_TUTORIAL_STATUS, 0);
	}

	public void SetRaidEventTalkStatus(int status)
	{
		Game.SaveData.SetInt(RAID_EVENT_TALLK_STATUS, status);
		return;
	}

	public int GetRaidEventTalkStatus()
	{
		// Defaults to -1, so an unset status differs from a saved 0.
		return Game.SaveData.GetInt(RAID_EVENT_TALLK_STATUS, -1);
	}

    public void SetUserDifficultyMode(DifficultyMode mode)
    {
        Game.SaveData.SetIntNotEncrypt(KEY_USER_DIFFICULTY_MODE, (int)mode);
        // Save() is called right after the write, which most setters in this class do not do.
        Game.SaveData.Save();
    }

    public DifficultyMode GetUserDifficultyMode()
    {
        return (DifficultyMode)Game.SaveData.GetIntNotEncrypt(KEY_USER_DIFFICULTY_MODE, (int)DifficultyMode.Normal);
    }

    public void SetUserAreaDifficultyMode(DifficultyMode mode, Consts.EVENT_AREA_TYPE eventAreaType)
    {
        // The area type number is formatted into the key, giving each event area type its own
        // stored mode.
        Game.SaveData.SetIntNotEncrypt(string.Format(KEY_USER_AREA_DIFFICULTY_MODE, (int)eventAreaType),
            (int)mode);
        Game.SaveData.Save();
    }

    public DifficultyMode GetUserAreaDifficultyMode(Consts.EVENT_AREA_TYPE eventAreaType)
    {
        // Each area falls back to DifficultyMode.Normal until a mode is saved for that area type.
        return (DifficultyMode)Game.SaveData.GetIntNotEncrypt(
            string.Format(KEY_USER_AREA_DIFFICULTY_MODE, (int)eventAreaType),
            (int)DifficultyMode.Normal);
    }

    public void SetCardEvolHintEnabled(int _val)
	{
		// Stored with SetInt; only a saved 1 makes IsCardEvolHintEnabled return true.
		Game.SaveData.SetInt(CARD_EVOL_HINT_FLAG, _val);
	}

	public bool IsCardEvolHintEnabled()
	{
		return Game.SaveData.GetInt(CARD_EVOL_HINT_FLAG, 0) == 1;
	}
    
    // ニューゲームプラス関連
    public void SetViewNewGamePlusFlag(int _val)
    {
        // Stored with SetInt; only a saved 1 counts as on.
        Game.SaveData.SetInt(VIEW_NEW_GAME_PLUS, _val);
    }

    public bool IsViewNewGamePlus()
    {
        return Game.SaveData.GetInt(VIEW_NEW_GAME_PLUS, 0) == 1;
    }

    public void SetNewGamePlusCount(int _val)
    {
        Game.SaveData.SetInt(NEW_GAME_PLUS_COUNT, _val);
    }

    public bool hasNewGamePlusCount()
    {
        // Any positive saved count returns true; unset, zero or negative counts return false.
        return Game.SaveData.GetInt(NEW_GAME_PLUS_COUNT, 0) > 0;
    }
    
    public void SetViewTipsEnabled(int _val) 
    {
	    // Stored with SetInt; IsViewTipsEnabled returns true only for 1.
	    Game.SaveData.SetInt(VIEW_TIPS_FLAG, _val);
    }
    
    public bool IsViewTipsEnabled() 
    {
	    return Game.SaveData.GetInt(VIEW_TIPS_FLAG, 0) == 1;
    }

	/// <summary>
	/// TIPS表示のフェードインディレイタイムを変える
	/// </summary>
	/// <param name="_val"></param>
	public void SetViewTipsFadeinDelay(float _val) 
    {
	    // Stored with SetFloat; the getter falls back to 1 second when unset.
	    Game.SaveData.SetFloat(VIEW_TIPS_FADEIN_DELAY, _val);
    }
    
    /// <summary>
    /// TIPS表示のフェードインディレイタイムを取得する
    /// 初期値 1秒
    /// </summary>
    public float GetViewTipsFadeinDelay() 
    {
	    return Game.SaveData.GetFloat(VIEW_TIPS_FADEIN_DELAY, 1f);
    }
    
	public void SetDeckPlusStatusEnabled(int _val)
	{
		// Stored with SetInt; only 1 enables it.
		Game.SaveData.SetInt(DECK_PLUS_STATUS_FLAG, _val);
	}

	public bool IsDeckPlusStatusEnabled()
	{
		return Game.SaveData.GetInt(DECK_PLUS_STATUS_FLAG, 0) == 1;
	}

	public void SetQuestMenuPlusEnabled(int _val)
	{
		Game.SaveData.SetInt(QUEST_MENU_PLUS_FLAG, _val);
	}

	public bool IsQuestMenuPlusEnabled()
	{
		// Unlike the neighbouring flags this defaults to 1, so the feature starts enabled until a
		// different value is saved.
		return Game.SaveData.GetInt(QUEST_MENU_PLUS_FLAG, 1) == 1;
	}

	public void SetPvnContinueDisabled(int _val) 
    {
	    // Stored with SetInt; only 1 disables continuing.
	    Game.SaveData.SetInt(PVN_CONTINUE_DISABLED, _val);
    }
    
    public bool IsPvnContinueDisabled() 
    {
	    return Game.SaveData.GetInt(PVN_CONTINUE_DISABLED, 0) == 1;
    }
    
    // ミッション
    public bool IsEnableMission() { return missionStatus == 1; }

    /// <summary>
    /// 倉庫Noを保存する
    /// </summary>
    /// <param name="no"></param>
	public void SetSelectedWarehouseNo(int no)
	{
		// Written and then flushed with Save() straight away.
		Game.SaveData.SetInt(SELECTED_WAREHOUSE_NO, no);
		Game.SaveData.Save();
	}

    /// <summary>
    /// 前回開いた倉庫Noを取得する
    /// </summary>
    public int GetSelectedWarehouseNo()
    {
        // Defaults to warehouse 1 when none was saved.
        return Game.SaveData.GetInt(SELECTED_WAREHOUSE_NO, 1);
    }

	// クイズ・ス値保存
	private string	GetQuizStatusValue(string val)	{
		// Prefixes the input with PRE_QUIZ_STATUS_VALUE and returns its MD5 hash, so the same
		// input always gives the same string.
		return string.Format("{0}{1}", PRE_QUIZ_STATUS_VALUE, val).CalculateMD5Hash();
	}

	private void SaveQuizStatusValue(string val)	{
		string md5Hash = GetQuizStatusValue(val);
		// Stores only the hash, which CheckQuizStatusValue later compares against a fresh hash of
		// DECK_DATA_LS.
		Game.SaveData.SetString(QUIZ_STATUS_VALUE, md5Hash);
	}

	public bool HasQuizStatusValue()	{
		return Game.SaveData.HasKey(QUIZ_STATUS_VALUE);
	}

	public bool CheckQuizStatusValue(out string log)	{
		string value1 = string.Empty;
		string value2 = string.Empty;
		// value1 stays "" without DECK_DATA_LS, and value2 stays "" without QUIZ_STATUS_VALUE.
		if( Game.SaveData.HasKey(DECK_DATA_LS) ) {
			value1 = GetQuizStatusValue( Game.SaveData.GetString(DECK_DATA_LS, string.Empty) );
		}
		if( Game.SaveData.HasKey(QUIZ_STATUS_VALUE) ) {
			value2 = Game.SaveData.GetString(QUIZ_STATUS_VALUE, string.Empty);
		}
		// With neither key present both values are "" and the check returns true; with only one
		// present they differ and it returns false.
		if( value1 == value2 ) {
			log = string.Empty;
			return true;
		} else {
			// The log shows both hashes so the two sides of a mismatch can be compared.
			log = "mismatch str1 = " + value1 + " / str2 = " + value2;
			return false;
		}
	}

	public bool	HasKonyEventSaveData() {
		// Any value of 0 or above counts as present; the -1 default means the marker was never
		// written.
		return (Game.SaveData.GetInt(KONY_HAS_EVENT_UI_SAVEDATA, -1) < 0) ? (false) : (true);
	}

	private void SetKonyEventSaveData() {
		Game.SaveData.SetInt(KONY_HAS_EVENT_UI_SAVEDATA, 1);
	}

	public void SetKonySketchMapLayout(List<KonySketchMapTouchableObject> list) {
		// The layout is saved before the marker, so HasKonyEventSaveData turns true only once a
		// layout string exists.
		Game.SaveData.SetString(KONY_SKETCHMAP_LAYOUT_SAVEDATA, LSKonySketchMapDataManager.MakeSaveString(list));
		// The marker is written once and left alone on later saves.
		if( false == HasKonyEventSaveData() ) SetKonyEventSaveData();		
	}

	public ArrayList GetKonySketchMapLayout() {
		// Returns null, not an empty list, when no layout has been saved, so callers must check
		// for null.
		ArrayList list = null;
		if( HasKonyEventSaveData() ) {
			list = LSKonySketchMapDataManager.Parse( Game.SaveData.GetString(KONY_SKETCHMAP_LAYOUT_SAVEDATA, string.Empty) );
		}
		return list;
	}

	// 贈り物画面フィルタ
	public void InitPresentFilterSettings()
	{
		// Uses the same defaults as LoadPresentFilterSettings: category 1 and "-1" for attribute
		// and evolution type.
		presentFilterCategoryID = 1;
		presentFilterAttr = (-1).ToString() ;
		presentFilterEvolType = (-1).ToString();
	}
	public void LoadPresentFilterSettings()
	{
		// Loads all three fields together; each falls back on its own when its key is missing.
		presentFilterCategoryID = Game.SaveData.GetIntNotEncrypt("PRESENT_FILTER_CATEGORY", 1);
		presentFilterAttr = Game.SaveData.GetStringNotEncrypt("PRESENT_FILTER_ATTR", (-1).ToString());
		presentFilterEvolType = Game.SaveData.GetStringNotEncrypt("PRESENT_FILTER_EVOLTYPE", (-1).ToString());
	}
	public void SavePresentFilterSettings()
	{
		// Writes the current in-memory fields, so call this after the filters have been changed in
		// memory.
		Game.SaveData.SetIntNotEncrypt("PRESENT_FILTER_CATEGORY", presentFilterCategoryID);
		Game.SaveData.SetStringNotEncrypt("PRESENT_FILTER_ATTR", presentFilterAttr);
		Game.SaveData.SetStringNotEncrypt("PRESENT_FILTER_EVOLTYPE", presentFilterEvolType);
	}

	// 編成画面の素材使用確認ダイアログスキップフラグ
	public void SetCardInitWarningDialogDisplayType(int in_param = 0)
	{
		// Stored as an int; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("CARD_INIT_WARNING_DIALOG", in_param);
	}
	public int GetCardInitWarningDialogDisplayType()
	{
		return Game.SaveData.GetIntNotEncrypt("CARD_INIT_WARNING_DIALOG", 0);
	}
	public void SetAllocationWarningDialogDisplayType(int in_param = 0)
	{
		// Stored as an int; the getter defaults to 0.
		Game.SaveData.SetIntNotEncrypt("ALLOCATION_WARNING_DIALOG", in_param);
	}
	public int GetAllocationWarningDialogDisplayType()
	{
		return Game.SaveData.GetIntNotEncrypt("ALLOCATION_WARNING_DIALOG", 0);
	}
	// 編成画面の素材フィルタ
	public void SetMaterialFilterSettings()
	{
		// The supporter scene is checked first, so if both scene checks were true only the
		// supporter settings would be saved.
		if(EditDeckScene.IsExAwakeSupporterScene())
		{	// 次元覚醒の補助者編成
			SetExAwakeSupporterFilterSettings();
			return;
		}
		
		if(EditDeckScene.IsExAwakeEquipScene())
		{	// 次元覚醒の装備編成
			SetExAwakeEquipFilterSettings();
			return;
		}

		// These five fields are saved only for the regular material box, not for either awakening
		// scene.
		Game.SaveData.SetIntNotEncrypt("MATERIALBOX_FILTER_CATEGORY", materialBoxFilterCategoryID);
		Game.SaveData.SetStringNotEncrypt("MATERIALBOX_FILTER_EVOLTYPE", materialBoxFilterEvolType);
		Game.SaveData.SetStringNotEncrypt ("MATERIALBOX_FILTER_ATTR", materialBoxFilterAttr);
		Game.SaveData.SetIntNotEncrypt("MATERIALBOX_FILTER_SORT", materialBoxSortID);
		Game.SaveData.SetIntNotEncrypt("MATERIALBOX_SORT_ORDER", materialBoxSortOrder);		
	}

	/// <summary>
	/// イベントポータルの最終選択場所を保存
	/// </summary>
	/// <param name="index"></param>
	public void SetEventPortalIndex(int index)
	{
		// Stored as a plain int with no matching read in this class.
		Game.SaveData.SetIntNotEncrypt("EVENT_PORTAL_INDEX",index);
	}
}
