/*
 * Shows the answers of the other raid members as cursors on the current quiz's choices. Answers
 * are held in a buffer until the local quiz timer reaches their recorded time, then drawn per quiz
 * type: a sliding row for four-choice, tweened mini cursors for judge-group, and points for
 * spot-picture. The file also saves the raid host's state on a turn schedule with a shared retry
 * counter, sends this player's member info, and tears down effects and camera layers on destroy.
 * Its remaining methods forward chain and combo requests to BattleUI, slide the answer window and
 * deck for the reflection and enemy panel-change effects, and reset the genre panels.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Quiz;

public partial class QuizManager : EL_Singleton<QuizManager>
{
	#region 他クラスから取ってくる為、ここに置いていた変数/定数

	/// <summary>
	/// Puts the four answer-number sprites back to white and destroys both glow objects from the
	/// four-choice highlight.
	/// </summary>
	private void ResetRaidSelectedAnswer_Answer4()
	{
		string[] tagStr = { "AnswerNumber1", "AnswerNumber2", "AnswerNumber3", "AnswerNumber4" };
		for(int i = 0; i < 4; ++i)
		{
			Transform answer = Utils.TransformFind(AnswerWindow.transform, tagStr[i]);
			exSprite sp = answer.GetComponent<exSprite>();
			sp.color = Color.white;
			// Commit is called after each color change so that the sprite picks it up.
			sp.Commit();
		}

		GameObject.Destroy(raidAnswerGlowLeft);
		GameObject.Destroy(raidAnswerGlowRight);
	}

	/// <summary>
	/// Each slot is cleared before its object is destroyed, and then the whole array is dropped, so
	/// whatever shows the glow next has to allocate a new array.
	/// </summary>
	private void ResetRaidSelectedAnswer_JudgeGroup()
	{
		for(int i = 0; i < m_raidAnswerGlowEffectObjs.Length; ++i)
		{
			GameObject tempObj = m_raidAnswerGlowEffectObjs[i];
			m_raidAnswerGlowEffectObjs[i] = null;
			GameObject.Destroy(tempObj);
		}
		m_raidAnswerGlowEffectObjs = null;
	}

	/// <summary>
	/// Drains raidAnswerBuffer. During State.Quiz only the entries whose recorded time has been
	/// reached are drawn. For example, with playTime 3.2, an entry at 2.5 is shown and an entry at
	/// 4.0 stays for a later call. In RaidWaitMemberAnswer, or when forced, every entry is shown at
	/// once. Any other state leaves the buffer untouched.
	/// </summary>
	void ShowRaidMemberAnswers(bool forceShow = false)
	{
		if(!forceShow &&
			state != State.Quiz &&
			state != State.RaidWaitMemberAnswer)
		{
			return;
		}

		bool allDisp = false;
		if(forceShow || state == State.RaidWaitMemberAnswer)
		{
			allDisp = true;
		}

		// Shown entries are collected here and removed after the loop, because the buffer can't be
		// changed while foreach walks it.
		List<RaidAnswerBufferData> removeList = new List<RaidAnswerBufferData>();
		foreach(RaidAnswerBufferData data in raidAnswerBuffer)
		{
			// 最後に押した人のタイマーの最終値の時だけ遅延を打ち切るように修正
			float playTime = GetQuizAnswerTime();
			if(allDisp || data.time <= playTime)
			{
				// This is an exact type match, so only spot-picture entries carry their tap
				// position through to the spot-picture path.
				if(typeof(RaidAnswerBufferData_SpotPicture) == data.GetType())
				{
					ShowRaidAnswer_SpotPicture(data.memberID, data.answerNo, ((RaidAnswerBufferData_SpotPicture)data).answerPosX, ((RaidAnswerBufferData_SpotPicture)data).answerPosY, data.time);
				}
				else
				{
					ShowRaidAnswer(data.memberID, data.answerNo, data.time);
				}
				removeList.Add(data);
			}
		}
		for(int i = 0; i < removeList.Count; ++i)
		{
			raidAnswerBuffer.Remove(removeList[i]);
		}
	}

	/// <summary>
	/// Turns a member ID into that member's slot number, and drops the answer when the member isn't
	/// in the raid list. Every quiz type except JudgeGroup falls through to the four-choice
	/// display.
	/// </summary>
	void ShowRaidAnswer(long memberID, int answerNo, float time)
	{
		//入力されたmemberIDとRaidManager.GetInstance().MemberDataList[i].memberIDが同じiを取得
		int num = RaidManager.GetInstance().GetRaidMemberNumber(memberID);
		if(num < 0)
		{
			return;
		}

		//入力されたquizの種類でタップ表示分岐
		var quizType = (Quiz.Type)GetCurrentQuizType();
		switch(quizType)
		{
			case Quiz.Type.Answers4:
			default:
				ShowRaidAnswer_Answer4(memberID, answerNo, time, num);
				break;

			case Quiz.Type.JudgeGroup:
				ShowRaidAnswer_JudgeGroup(memberID, answerNo, time, num);
				break;
		}
	}

	/// <summary>
	/// Only acts while a SpotPicture quiz is current; for any other type the answer is dropped,
	/// although the caller still removes it from the buffer. The cursor is stored under answerNo
	/// only if the question returned one.
	/// </summary>
	void ShowRaidAnswer_SpotPicture(long memberID, int answerNo, float answerPosX, float answerPosY, float time)
	{
		//入力されたmemberIDとRaidManager.GetInstance().MemberDataList[i].memberIDが同じiを取得
		int num = RaidManager.GetInstance().GetRaidMemberNumber(memberID);
		if(num < 0)
		{
			return;
		}

		//入力されたquizの種類でタップ表示分岐
		var quizType = (Quiz.Type)GetCurrentQuizType();
		switch(quizType)
		{
			case Quiz.Type.SpotPicture:
				RaidMemberCursor cursor = ((Quiz.SpotPicture)m_question).ShowRaidMemberAnswer(num, answerPosX, answerPosY, time);
				if(cursor != null)
				{
					m_raidAnswerCursorList[answerNo].Add(cursor);
				}
				break;
		}
	}

	//四択問題のプレイヤーの選択方法表示
	void ShowRaidAnswer_Answer4(long memberID, int answerNo, float time, int memberNum)
	{
		string[] tagStr = { "Answer1", "Answer2", "Answer3", "Answer4" };
		var obj = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/RaidBattle/RaidMemberCursor"));
		Transform answer = Utils.TransformFind(AnswerWindow.transform, tagStr[answerNo]);

		obj.transform.parent = answer;
		Utils.InitTransform(obj.transform);
		// The count is taken before the add, so a new cursor starts one 55-unit step past the
		// existing ones, beyond x 600, and slides in from there.
		int num = m_raidAnswerCursorList[answerNo].Count;
		obj.transform.localPosition = new Vector3(600 + 55 * num, 40, -50);
		RaidMemberCursor memberCursor = obj.GetComponent<RaidMemberCursor>();
		memberCursor.SetInfo(memberNum, time, 0);
		m_raidAnswerCursorList[answerNo].Add(memberCursor);

		//新しく追加されたカーソルを入れた上で、右から左で並び変える
		m_raidAnswerCursorList[answerNo].Sort(
			(crs1, crs2) =>
			{
				return crs2.GetAnswerTime().CompareTo(crs1.GetAnswerTime());
			});

		//ループを並び変え用とアニメーション用にわける
		int i = 0;
		foreach(RaidMemberCursor crs in m_raidAnswerCursorList[answerNo])
		{
			// Finishing any running tween first stops an older MoveTo from fighting the new target
			// when answers arrive in quick succession.
			iTween.Complete(crs.gameObject);
			iTween.MoveTo(crs.gameObject, iTween.Hash(
					  "x", -140f + 55f * i,
					  "time", 0.75f,
					  "islocal", true,
					  "absoluteapply", true
				  ));

			exSprite targetSprite = crs.GetComponent<exSprite>();
			if(targetSprite != null)
			{
				targetSprite.color = Color.white;
			}
			++i;
		}
	}

	/// <summary>
	/// The judge-group answerNo is a bitmask that is decoded into a side for each choice. Every
	/// choice that isn't CENTER gets a mini cursor at x -105 or 105 under that choice in the ghost
	/// view. isCorrect compares the whole mask with correctNo, so one cursor set shares a single
	/// result.
	/// </summary>
	void ShowRaidAnswer_JudgeGroup(long memberID, int answerNo, float time, int memberNum)
	{
		UnityEngine.Object cursorPrefab = Resources.Load("Prefabs/Battle/RaidBattle/RaidMemberCursorMini");
		string[] tagStr = { "Answer1", "Answer2", "Answer3", "Answer4" };
		int choiceNum = currentQuiz.GetChoicesCount();
		Transform jgViewParent = ((Quiz.JudgeGroup)m_question).GetGhostViewParent();
		JudgeGroupData.JudgeGroupPosValue[] posList = ParseMemberJudgeGroupAnswerInfo(answerNo, choiceNum);
		GameObject[] objList = new GameObject[choiceNum];

		bool isCorrect = answerNo == currentQuiz.correctNo;

		for(int i = 0; i < choiceNum; ++i)
		{
			if(posList[i] == JudgeGroupData.JudgeGroupPosValue.CENTER)
			{
				objList[i] = null;
				continue;
			}

			objList[i] = (GameObject)(Instantiate(cursorPrefab));
			Transform answer = Utils.TransformFind(jgViewParent, tagStr[i]);
			RaidMemberCursor memberCursor = objList[i].GetComponent<RaidMemberCursor>();
			memberCursor.SetInfo(memberNum, time, 0f, 9, isCorrect);

			// The list key combines the choice index with the side value. The cursor-move callback
			// sends even keys along the first destination segment and odd keys along the second.
			int sortIndex = (2 * i) + (int)posList[i];
			m_raidAnswerCursorList[sortIndex].Add(memberCursor);

			bool isLeft = posList[i] == JudgeGroupData.JudgeGroupPosValue.LEFT;

			Transform t = objList[i].transform;
			t.parent = answer;
			t.localScale = Vector3.one;
			t.localPosition = new Vector3(isLeft ? -105f : 105f, 0f, 0f);
		}

		// Every list is re-sorted, not just the ones that changed, so the positions computed in
		// the move callback stay in a stable order.
		for(int i = 0; i < m_raidAnswerCursorList.Count; ++i)
		{
			List<RaidMemberCursor> list = m_raidAnswerCursorList[i];
			list.Sort(CursorSortOrder);
		}

		// Completing the earlier ValueTo first means only one 0-to-1 run drives the callback,
		// which iTween calls by name on this manager's GameObject.
		iTween.Complete(((Quiz.JudgeGroup)m_question).gameObject);
		iTween.ValueTo(((Quiz.JudgeGroup)m_question).gameObject, iTween.Hash(
				  "from", 0f,
				  "to", 1f,
				  "time", 0.7f,
				  "onupdate", "OnUpdateRaidJudgeGroupQuizCursorMove",
				  "onupdatetarget", gameObject,
				  "absoluteapply", true
			  ));
	}

	/// <summary>
	/// Each frame, spreads every list's cursors evenly along its destination segment. The spread
	/// factor is j / (count - 1), so three cursors sit at 0, 0.5 and 1, and a single cursor sits at
	/// the segment start. Because each frame lerps from the current position, the approach speeds
	/// up and lands exactly at ratio 1, while alpha rises from 0.5 to 1.
	/// </summary>
	void OnUpdateRaidJudgeGroupQuizCursorMove(float ratio)
	{
		for(int i = 0; i < m_raidAnswerCursorList.Count; ++i)
		{
			List<RaidMemberCursor> list = m_raidAnswerCursorList[i];
			int destinationIndex = i % 2 != 0 ? 2 : 0;

			for(int j = 0; j < list.Count; ++j)
			{
				float y = list.Count >= 2 ? (float)j / (float)(list.Count - 1) : 0f;
				Vector3 destinationPos = Vector3.Lerp(RAID_JUDGE_GROUP_DESTINATION_POS[destinationIndex], RAID_JUDGE_GROUP_DESTINATION_POS[destinationIndex + 1], y);

				Transform t = list[j].transform;
				t.localPosition = Vector3.Lerp(t.localPosition, destinationPos, ratio);
				list[j].SetAlpha(Mathf.Lerp(0.5f, 1f, ratio));
			}
		}
	}

	/// <summary>
	/// Decodes one side per choice. The high bit 0x10 &lt;&lt; i means CENTER and wins over the low
	/// bit 0x01 &lt;&lt; i, which means RIGHT; with neither bit set the side is LEFT. For example,
	/// 0x25 with three choices gives RIGHT, CENTER, RIGHT.
	/// </summary>
	private JudgeGroupData.JudgeGroupPosValue[] ParseMemberJudgeGroupAnswerInfo(int answerNo, int choiceObjCnt)
	{
		JudgeGroupData.JudgeGroupPosValue[] posList = new JudgeGroupData.JudgeGroupPosValue[choiceObjCnt];

		for(int i = 0; i < choiceObjCnt; ++i)
		{
			if((answerNo & (0x10 << i)) != 0)
			{
				posList[i] = JudgeGroupData.JudgeGroupPosValue.CENTER;
			}
			else if((answerNo & 0x01 << i) != 0)
			{
				posList[i] = JudgeGroupData.JudgeGroupPosValue.RIGHT;
			}
			else
			{
				posList[i] = JudgeGroupData.JudgeGroupPosValue.LEFT;
			}
		}

		return (posList);
	}

	/// <summary>
	/// Sorts ascending by answer time, then by GetNum, so cursors with equal times still keep a
	/// fixed order.
	/// </summary>
	private int CursorSortOrder(RaidMemberCursor _x, RaidMemberCursor _y)
	{
		if(_x.GetAnswerTime() < _y.GetAnswerTime())
		{
			return -1;
		}
		if(_x.GetAnswerTime() > _y.GetAnswerTime())
		{
			return 1;
		}
		if(_x.GetNum() < _y.GetNum())
		{
			return -1;
		}
		if(_x.GetNum() > _y.GetNum())
		{
			return 1;
		}
		return (0);
	}

	/// <summary>
	/// Only JudgeGroup has UI to restore here; four-choice and all other types need nothing.
	/// </summary>
	private void ResetQuizUI()
	{
		Quiz.Type nowQuiz = (Quiz.Type)GetCurrentQuizType();
		switch(nowQuiz)
		{
			case Quiz.Type.Answers4:
				break;

			case Quiz.Type.JudgeGroup:
				ResetQuizUI_JudgeGroup();
				break;
		}
	}

	private void ResetQuizUI_JudgeGroup()
	{
		Quiz.JudgeGroup jgQuiz = m_question as Quiz.JudgeGroup;
		jgQuiz.m_judgeGroupPrefabs.ResetChoiceObjScale();
	}

	/// <summary>
	/// Empties each cursor list but keeps its key, and discards any answers still buffered. The
	/// cursor objects themselves are not destroyed here.
	/// </summary>
	void ResetRaidMemberAnswers()
	{
		foreach(List<RaidMemberCursor> crsList in m_raidAnswerCursorList.Values)
		{
			crsList.Clear();
		}
		raidAnswerBuffer.Clear();
	}

	#endregion

	/// <summary>
	/// Only the defender sends. Death and resurrection values are read only when isSyncDeadInfo is
	/// set; otherwise false and 0 are sent, and the flag tells the receiver whether to use them.
	/// </summary>
	public void SyncMyInfo(bool isSyncDeadInfo = false)
	{
		if(GameManager.GetInstance().IsDefender())
		{
			float healCut = DeckManager.GetInstance().GetAllHpRatio();

			bool isDied = false;
			int resuCnt = 0;
			if(isSyncDeadInfo)
			{
				RaidManager.RaidMemberCtrlData currentData = RaidManager.GetInstance().GetMyData();
				if(currentData != null)
				{
					isDied = currentData.isDied;
					resuCnt = currentData.resurrectionCount;
				}
			}

			m_webSocket.SendMemberInfo(healCut, isSyncDeadInfo, isDied, resuCnt);
		}
	}

	/// <summary>
	/// Skips the save and runs the callback at once when QuizNum &gt; 0 and either saving is off
	/// (turn &lt;= 0) or (QuizNum + 1) isn't a multiple of the turn. For example, with a turn of 3,
	/// QuizNum 2 saves and QuizNum 3 skips. QuizNum 0 always goes on to save.
	/// </summary>
	void RaidSaveHost(bool isFirst, Action _act)
	{
		if(QuizNum > 0 &&
		   (m_raidSaveTurn <= 0 || (((QuizNum + 1) % m_raidSaveTurn != 0))))
		{
			if(_act != null)
			{
				_act();
			}
			return;
		}

		// When saving is off, the first save still runs, but the callback fires first and is
		// nulled, so play doesn't wait on the network and SaveHostData can't fire it a second
		// time.
		if(isFirst)
		{
			if(m_raidSaveTurn <= 0)
			{
				if(_act != null)
				{
					_act();
					_act = null;
				}
			}

			RaidReconnectMemberData rData = CreateReconnectMemberData();
			NetworkRequestManager.GetInstance().RequestRaidFirstSaveHost(rData, (_ret) =>
			{
				if(_ret < 0)
				{
					// The retry counter is shared with SaveHostData. Three failures in total
					// switch to the reconnect flow, and the callback never runs on that path. A
					// retry re-enters RaidSaveHost, so the schedule check is made again.
					++m_raidSaveRetryCount;
					if(m_raidSaveRetryCount >= 3)
					{
						//リーダー切断の為、切断待ち受け画面へ
						RaidReconnectManager.GetInstance().RequestReconnect(_ret);
					}
					else
					{
						RaidSaveHost(isFirst, _act);
					}
				}
				else
				{
					m_raidSaveRetryCount = 0;
					SaveHostData(_act);
				}
			});
		}
		else
		{
			SaveHostData(_act);
		}
	}

	/// <summary>
	/// Saves a reconnect snapshot that includes the enemy and field random seeds, using 0 when a
	/// manager is absent. Failures retry through the same counter as the first save, and the
	/// callback fires once, on success only.
	/// </summary>
	void SaveHostData(Action _act)
	{
		//リーダーのセーブ
		int enemyRandomSeed = 0;
		EnemyManager em = EnemyManager.GetInstance();
		if(em != null)
		{
			enemyRandomSeed = em.GetRandomSeed();
		}

		int fieldRandomSeed = 0;
		FieldBuffManager fbm = FieldBuffManager.GetInstance();
		if(fbm != null)
		{
			fieldRandomSeed = fbm.FieldAttackRandomSeed;
		}

		RaidReconnectSyncData rData = CreateReconnectData(-1, enemyRandomSeed, fieldRandomSeed);

		NetworkRequestManager.GetInstance().RequestRaidSaveHost(rData, (_ret) =>
		{
			if(_ret < 0)
			{
				++m_raidSaveRetryCount;
				if(m_raidSaveRetryCount >= 3)
				{
					//リーダー切断の為、切断待ち受け画面へ
					RaidReconnectManager.GetInstance().RequestReconnect(_ret);
				}
				else
				{
					SaveHostData(_act);
				}
			}
			else
			{
				if(_act != null)
				{
					_act();
					_act = null;
				}
			}
		});
	}

	//各プレイヤー攻撃力の多かったgenreのidを返す(enum Type)
	private int GetMostPowerGenreId()
	{
		// 攻撃力
		int[] attrList = new int[4];
		for(int i = 0; i < 4; i++)
		{
			attrList[i] = GetGenreAttr(i);
		}

		int[] attrInfo = new int[4];
		for(int i = 0; i < 4; i++)
		{
			attrInfo[i] = DeckManager.GetInstance().GetAttackPower(attrList[i]);
		}

		int result = 0;
		int maxAttrValue = attrInfo[0];
		for(int i = 1; i < 4; i++)
		{
			if(maxAttrValue < attrInfo[i])
			{
				result = i;
				maxAttrValue = attrInfo[result];
			}
		}

		if(maxAttrValue == 0)
		{
			result = UnityEngine.Random.Range(0, 4);
		}
		return result;
	}

	/// <summary>
	/// Only TURN_START is handled, and it just raises the turn-start flag; every other packet type
	/// is ignored here.
	/// </summary>
	private void RaidRecvPacket(PACKET_TYPE_DETAIL type, RaidWebSocket.CommonData _data)
	{
		switch(type)
		{
			case PACKET_TYPE_DETAIL.TURN_START:
				m_isRaidTurnStart = true;
				break;
		}
	}

	/// <summary>
	/// Destroys this manager's effects and every OneShotEffect still in the scene. It also turns
	/// off the quest noise, clears post effects, re-enables the battle camera and restores the BGM
	/// ratio to 1. The IsValid checks skip singletons that may already be gone during teardown.
	/// </summary>
	void OnDestroy()
	{
		if(winEffect != null)
		{
			GameObject.Destroy(winEffect);
		}

		if(QuestManager.I.m_noise != null)
		{
			QuestManager.I.m_noise.setNoiseEnable(false);
		}

		if(m_singleQteEffect != null)
		{
			GameObject.Destroy(m_singleQteEffect.gameObject);
		}

		Utils.SafeDestroy(ref m_singleQteCounterAttack);

		Utils.SafeDestroyList(ref m_selectEnemiesViewObjects);

		GenrePanel.ResetInitializeFlag();

		if(PostEffectController.IsValid())
		{
			PostEffectController.I.ClearAllPostEffect();
		}

		if(GameManager.IsValid() && (GameManager.I.UICamera != null))
		{
			// ORs the QuizUI and Default layer bits back into the culling mask, so the UI camera
			// renders those layers again.
			GameManager.I.UICamera.cullingMask |= (1 << (LayerMask.NameToLayer("QuizUI") & 0x1F));
			GameManager.I.UICamera.cullingMask |= (1 << (LayerMask.NameToLayer("Default") & 0x1F));
		}

		OneShotEffect[] effectList = GameObject.FindObjectsOfType<OneShotEffect>();
		for(int i = 0; i < effectList.Length; ++i)
		{
			if(effectList[i] != null)
			{
				GameObject.Destroy(effectList[i].gameObject);
			}
		}

		if(GameManager.IsValid() && GameManager.I.BattleCamera != null)
		{
			GameManager.I.BattleCamera.gameObject.SetActive(true);
		}

		if(DeckManager.IsValid())
		{
			DeckManager.I.ResetExternalCamera();
		}

		DestoryMultipleParts();

		SoundManager.I.SetBGMSuppressRatio(1.0f);
	}

	/// <summary>
	/// Always returns an empty string.
	/// </summary>
	public string GetReflection()
	{
		string reflection = string.Empty;
		return (reflection);
	}

	/// <summary>
	/// Builds one text line per synced member that also appears in MemberDataList, for example
	/// "sync:name,{ d:120, h:30, ... }". Synced IDs with no matching member are skipped.
	/// </summary>
	public string GetSyncList()
	{
		string syncList = string.Empty;
		foreach(KeyValuePair<long, RaidMemberSyncData> v in m_raidSyncList)
		{
			RaidManager.RaidMemberCtrlData c = null;
			foreach(RaidManager.RaidMemberCtrlData r in RaidManager.GetInstance().MemberDataList)
			{
				if(r.memberID == v.Key)
				{
					c = r;
					break;
				}
			}

			if(c != null)
			{
				syncList += "sync:" + c.name + ",{ d:" + c.totalDamage + ", h:" + c.healPoint + ", s:" + c.singleCorrectNum + ", f:" + c.fastCorrectPt + ", isTurnEnd:" + v.Value.isTurnEnd + ", isDied:" + v.Value.isDied + ", isFinish:" + v.Value.isFinish + "}";
				syncList += System.Environment.NewLine;
			}
		}
		return syncList;
	}

	public int GetSkillAttrBit(SkillData skillData)
	{
		return skillData.MakeAttributeBit();
	}

	/// <summary>
	/// RecoverPercent maps to 1 and every other skill type maps to 2.
	/// </summary>
	public int GetSkillParamTypeFromRaid(RaidSkillData.SkillType rSkillType)
	{
		return rSkillType == RaidSkillData.SkillType.RecoverPercent ? 1 : 2;
	}

	/// <summary>
	/// PARAM_PERCENT becomes RecoverPercent; any other parameter type becomes RecoverValue.
	/// </summary>
	public RaidSkillData.SkillType GetSkillParamTypeToRaid(SkillData skillData)
	{
		return skillData.paramType == SkillData.PARAM_PERCENT ? RaidSkillData.SkillType.RecoverPercent : RaidSkillData.SkillType.RecoverValue;
	}

	/// <summary>
	/// These forwarders don't check battleUI, unlike the combo-color and emit-position helpers
	/// further down, so callers need a battle UI to be present.
	/// </summary>
	public void EnableUpdateComboCounterUI()
	{
		GameManager.GetInstance().battleUI.GetComponent<BattleUI>().EnableUpdateComboCounter();
	}

	public void DisableUpdateComboCounterUI()
	{
		GameManager.GetInstance().battleUI.GetComponent<BattleUI>().DisableUpdateComboCounter();
	}

	public void RequestEffectChainBreak()
	{
		GameManager.GetInstance().battleUI.GetComponent<BattleUI>().RequestEffectChainBreak();
	}

	public void RequestEffectRestChain()
	{
		GameManager.GetInstance().battleUI.GetComponent<BattleUI>().RequestEffectRestChain();
	}

	public bool RequestEffectUseChain(int numUseChain, Card targetCard)
	{
		return GameManager.GetInstance().battleUI.GetComponent<BattleUI>().RequestEffectUseChain(numUseChain, targetCard);
	}

	public bool RequestEffectUseChain(int numUseChain, Card[] targetCards)
	{
		return GameManager.GetInstance().battleUI.GetComponent<BattleUI>().RequestEffectUseChain(numUseChain, targetCards);
	}

	public bool RequestEffectAddChain(int numAddChain, Card targetCard)
	{
		return GameManager.GetInstance().battleUI.GetComponent<BattleUI>().RequestEffectAddChain(numAddChain, targetCard);
	}

	/// <summary>
	/// Despite the plural name, this calls the same RequestEffectAddChain name with the array
	/// overload.
	/// </summary>
	public bool RequestEffectAddChains(int[] numAddChains, Card targetCard)
	{
		return GameManager.GetInstance().battleUI.GetComponent<BattleUI>().RequestEffectAddChain(numAddChains, targetCard);
	}

	public void RequestComboCounterGrayOut()
	{
		GameManager.GetInstance().battleUI.GetComponent<BattleUI>().ComboCounterGrayOut();
	}

	public void RequestComboCounterDefaultColor()
	{
		if(GameManager.GetInstance().battleUI != null)
		{
			GameManager.GetInstance().battleUI.GetComponent<BattleUI>().ComboCounterDefaultColor();
		}
	}

	public Vector3 GetChainEffectEmitPosition()
	{
		if(GameManager.I.battleUI != null)
		{
			return GameManager.I.battleUI.GetComponent<BattleUI>().ChainEffectEmittPosition;
		}
		// Zero is returned when there is no battle UI to ask.
		return Vector3.zero;
	}

	#region Reflection

	/// <summary>
	/// Hides the deck and slides the answer window down to local y -372 over 0.5 seconds;
	/// ShowWindowAndDeckForReflection undoes this.
	/// </summary>
	void HideWindowAndDeckForReflection()
	{
		DeckManager.GetInstance().HideDeck(DeckManager.DeckHideType.Incollect_QuestionOut, 0);

		float posY = -372;
		iTween.MoveTo(AnswerWindow, iTween.Hash(
				  "isLocal", true,
				  "y", posY,
				  "time", 0.5f,
				  "easetype", iTween.EaseType.easeInOutQuart,
				  "absoluteapply", true
			  ));
	}

	/// <summary>
	/// Slides the window back to its stored y and shows the deck in the genre-select layout.
	/// </summary>
	void ShowWindowAndDeckForReflection()
	{
		DeckManager.GetInstance().HideDeck(DeckManager.DeckHideType.GenreSelect, 0);
		iTween.MoveTo(AnswerWindow, iTween.Hash(
				  "y", pos_AnswerWindow.y,
				  "time", 0.5f,
				  "isLocal", true,
				  "easetype", iTween.EaseType.easeInOutQuart,
				  "absoluteapply", true
			  ));
	}

	#endregion

	#region PanelChange

	/// <summary>
	/// Queues two tweens on the window. With interval T, it starts moving at 3T, reaches the offset
	/// position at 4T, and then returns to its stored y between 4T and 4.5T. The deck is shown over
	/// 0.5 seconds in the meantime.
	/// </summary>
	public void ShowWindowForEnemySkillPanelChange()
	{
		DeckManager.GetInstance().HideDeck(DeckManager.DeckHideType.GenreSelect, 0.5f);
		float panelPosY = pos_AnswerWindow.y + NEW_GENRE_PANEL_TYPE_ANALYZE_ANIGAME_POS_Y;

		iTween.MoveTo(AnswerWindow, iTween.Hash(
				  "y", panelPosY,
				  "time", PANEL_SELECT_ACT_INTERVAL,
				  "delay", PANEL_SELECT_ACT_INTERVAL * 3f,
				  "isLocal", true,
				  "easetype", iTween.EaseType.easeInQuart,
				  "absoluteapply", true
			  ));
		iTween.MoveTo(AnswerWindow, iTween.Hash(
					  "y", pos_AnswerWindow.y,
					  "time", PANEL_SELECT_ACT_INTERVAL * 0.5f,
					  "delay", PANEL_SELECT_ACT_INTERVAL * 4f,
					  "isLocal", true,
					  "easetype", iTween.EaseType.easeInOutQuart,
					  "absoluteapply", true
			  ));
	}

	/// <summary>
	/// Hides the deck and slides the window down to local y -510 over 0.5 seconds.
	/// </summary>
	public void HideWindowForEnemySkillPanelChange()
	{
		DeckManager.GetInstance().HideDeck(DeckManager.DeckHideType.LineMatchingQuiz_END, 0);
		float posY = -510;
		iTween.MoveTo(AnswerWindow, iTween.Hash(
					  "y", posY,
					  "time", 0.5f,
					  "isLocal", true,
					  "easetype", iTween.EaseType.easeInOutQuart,
					  "absoluteapply", true
			  ));
	}

	/// <summary>
	/// Shows the deck in the genre-select layout, and starts the tween back to the stored y only
	/// when the two y values differ.
	/// </summary>
	public void ResetWindowForEnemySkillPanelChange()
	{
		DeckManager.GetInstance().HideDeck(DeckManager.DeckHideType.GenreSelect, 0);
		if(pos_AnswerWindow.y != this.transform.localPosition.y)
		{
			iTween.MoveTo(AnswerWindow, iTween.Hash(
					  "y", pos_AnswerWindow.y,
					  "time", 0.5f,
					  "isLocal", true,
					  "easetype", iTween.EaseType.easeInOutQuart,
					  "absoluteapply", true
				  ));
		}
	}

	/// <summary>
	/// Re-enables every genre panel button; MoveInGenrePanel disables them, so this call has to
	/// come after it.
	/// </summary>
	public void ResetPanelButtonEnable()
	{
		int panelNum = m_genrePanelObj.Length;
		for(int i = 0; i < panelNum; ++i)
		{
			GameObject panel = m_genrePanelObj[i];
			panel.GetComponent<EX2D_Button>().ButtonEnable = true;
		}
	}

	/// <summary>
	/// The deck and window leave over the same interval, and the answered question is deactivated.
	/// </summary>
	public void HideAnswerdQuestionAndDeckAndPanel()
	{
		DeckManager.GetInstance().HideMoveOnTime(DeckManager.DeckHideType.LineMatchingQuiz_END, PANEL_SELECT_ACT_INTERVAL);

		iTween.MoveTo(AnswerWindow, iTween.Hash(
					  "y", -510f,
					  "time", PANEL_SELECT_ACT_INTERVAL,
					  "isLocal", true,
					  "easetype", iTween.EaseType.easeInOutQuart,
					  "absoluteapply", true
			  ));

		//回答済みの問題なので非アクティブに
		if(m_question != null)
		{
			m_question.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reactivates the current question and puts it back at (0, 0, 70).
	/// </summary>
	public void ShowAnsweringQuestion()
	{
		if(m_question != null)
		{
			m_question.gameObject.SetActive(true);
			m_question.transform.localPosition = new Vector3(0, 0, 70);
		}
	}

	/// <summary>
	/// Rebuilds the genre panels after an enemy panel change. Panels are laid out and their buttons
	/// disabled by MoveInGenrePanel, then the override panels are applied, and finally both this
	/// manager and the panel controller run the stick-panel step.
	/// </summary>
	public void ActiveGenrePanelForEnemySkillPanelChange()
	{
		Utils.DeactivateChildren(m_genreSelect, true);
		SetupGenrePanelActive();
		CheckQuizTypeActive();
		CheckGenreSphereAndCircleAddActive();
		MoveInGenrePanel();
		CheckSupporterSpriteActive();
		CheckGenrePanelAnswerRatioActive();
		CheckOverrideQuiz();
		EnemySkillPanelChangeForStickPanel();

		if(m_panelController != null)
		{
			m_panelController.EnemySkillPanelChangeForStickPanel();
		}
	}

	/// <summary>
	/// Panels and quizInfoList are walked by the same index, so both need at least the panel count.
	/// For each filled slot, the override info ID takes priority, then the ex-awake supporter, then
	/// the coop override; empty slots are skipped.
	/// </summary>
	void CheckOverrideQuiz()
	{
		int count = m_genrePanelObj.Length;
		for(int i = 0; i < count; ++i)
		{
			if(quizInfoList[i] == null || quizInfoList[i].data == null)
			{
				continue;
			}
			int quizOverrideInfoID = quizInfoList[i].data.quizOverrideInfoID;

			//特殊エンブレムパネルを優先してセットアップ
			if(quizOverrideInfoID > 0)
			{
				SetupQuizOverrideInfoPanel(i, quizOverrideInfoID);
			}
			else
			{
				int exAwakeSupporterId = quizInfoList[i].data.exAwakeSupporterId;
				if(exAwakeSupporterId != 0)
				{
					SetupExAwakeSupporterPanel(i, DeckManager.I.GetExAwakeSupporter());
				}
				else if(GetCoopOverrideQuizDataFromOriginalQuizData(quizInfoList[i].data) != null)
				{
					SetupCoopOverrideQuizPanel(i);
				}
			}
        }
	}

	public void DeactiveGenrePanelForEnemySkillPanelChange()
	{
		Utils.DeactivateChildren(m_genreSelect, false);
	}

	/// <summary>
	/// Clears the boost flag on every filled slot; a null list is a no-op.
	/// </summary>
	public void SetNotBoostAttr()
	{
		if(quizInfoList == null) { return; }

		int num = quizInfoList.Length;
		for(int i = 0; i < num; ++i)
		{
			if(quizInfoList[i] == null || quizInfoList[i].data == null) { continue; }

			QuizInfo info = quizInfoList[i];
			QuizData data = info.data;
			data.isBoostAttr = false;
		}
	}

	/// <summary>
	/// Snaps exactly four panels into a 2x2 grid at x ±105 and y 70 or -70, with z 22. Running
	/// tweens are stopped first so they can't pull the panels away, and each panel is tinted white,
	/// its circle loop started and its button disabled.
	/// </summary>
	public void MoveInGenrePanel()
	{
		Vector3[] GenrePosList = {
									new Vector3(-105 * 1, 60+10,22),
									new Vector3(105 * 1, 60+10,22),
									new Vector3(-105 * 1, -80+10,22),
									new Vector3(105 * 1, -80+10,22),
								 };

		for(int i = 0; i < 4; ++i)
		{
			GameObject panel = m_genrePanelObj[i];
			panel.GetComponent<exSprite>().color = Color.white;
			iTween.Stop(panel);
			panel.transform.localPosition = GenrePosList[i];

			PlayLoopRotationGenreCircle(i);

			panel.GetComponent<EX2D_Button>().ButtonEnable = false;
		}
	}

	/// <summary>
	/// Draws random special-panel results from the skill's two params. If no results come back,
	/// nothing is applied. Otherwise each unselected filled slot with a result stops its old
	/// effect, if it had panel types, and takes the new types and ratio maps. The results are
	/// indexed by slot, and the effect flag is raised at the end.
	/// </summary>
	public void PrepareSpecialPanelForEnemySkill(EnemySkillData skillData, bool isUnSupporter = false)
	{
		ResetSpecialPanelDataList();
		m_spPanelResultList = ListupRandomSpecialPanelDataList
						(skillData
						.param1,
						skillData.param2,
						isEnemySkill: true,
						isUnSupporter: isUnSupporter);
		if(m_spPanelResultList == null)
		{
			return;
		}

		int count = m_genrePanelObj.Length;
		for(int i = 0; i < count; ++i)
		{
			GameObject targetGenreObj = m_genrePanelObj[i];
			if(targetGenreObj == null)
			{
				continue;
			}

			QuizManager.QuizInfo info = quizInfoList[i];
			if(info == null)
			{
				continue;
			}

			QuizData data = quizInfoList[i].data;
			if(data == null)
			{
				continue;
			}

			if(data.state == QuizData.State.Selected)
			{
				continue;
			}

			SpPanelResult panelResult = m_spPanelResultList[i];
			if(panelResult == null)
			{
				continue;
			}

			if(data.spPanelTypes.Count != 0)
			{
				GenrePanel genrePanel = targetGenreObj.GetComponent<GenrePanel>();
				if(genrePanel != null)
				{
					genrePanel.RequestStopSpecialPanelEffect();
				}
			}

			data.spPanelTypes = panelResult.panelTypes;
			data.spPanelRatioTypeDic = panelResult.ratioTypeDic;
			data.spPanelRatioValueDic = panelResult.ratioValueDic;
		}

		ResetSpecialPanelDataList();
		m_isEnableSpecialPanelEffect = true;
	}

	/// <summary>
	/// Returns the panels still selectable, skipping any slot without an object, info or data, or
	/// already marked Selected.
	/// </summary>
	public GameObject[] GetGenrePanelObjects()
	{
		List<GameObject> genreObjList = new List<GameObject>(m_genrePanelObj.Length);
		int count = m_genrePanelObj.Length;
		for(int i = 0; i < count; ++i)
		{
			GameObject targetGenreObj = m_genrePanelObj[i];
			if(targetGenreObj == null)
			{
				continue;
			}

			QuizManager.QuizInfo info = quizInfoList[i];
			if(info == null)
			{
				continue;
			}

			QuizData data = quizInfoList[i].data;
			if(data == null)
			{
				continue;
			}

			if(data.state == QuizData.State.Selected)
			{
				continue;
			}

			genreObjList.Add(m_genrePanelObj[i]);
		}
		return genreObjList.ToArray();
	}

	/// <summary>
	/// Starts the sphere rotation only for slots with data that aren't yet selected.
	/// </summary>
	public void PlayRotationGenreSphereForEnemyPanelChange()
	{
		for(int i = 0; i < quizInfoList.Length; ++i)
		{
			if(quizInfoList[i].data == null)
			{
				continue;
			}
			if(quizInfoList[i].data.state == QuizData.State.Selected)
			{
				continue;
			}
			PlayRotationGenreSphere(i);
		}
	}

	#endregion
}
