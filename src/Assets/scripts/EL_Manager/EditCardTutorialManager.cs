/*
 * Drives the card-edit tutorial. Each method checks the player's tutorial ID or a per-feature card
 * tutorial flag in PlayersStatus, plays a scripted TalkStory conversation or shows a one-button
 * dialog, then saves progress and calls back. The power-up (mix) sequence also keeps a local step
 * counter, so TalkMixSelectBase, TalkMixSelectMaterial and TalkMixExecute only talk in that order.
 * TryRequestDoneMixTutorialStep then saves the CARD_SALE ID that TalkMixDone requires. One shared
 * finger pointer object is removed before each mix talk, and in most methods a failed gate returns
 * without calling the callback.
 */
using UnityEngine;
using System.Collections.Generic;
public class EditCardTutorialManager : EL_Singleton<EditCardTutorialManager>
{
	/// <summary>
	/// Each mix talk's finish callback advances this with ++, so the enum order is the required
	/// talk order.
	/// </summary>
	private enum MixStep
	{
		SELECT_BASE	=	0,
		SELECT_MATERIAL,
		EXECUTE,
		DONE,
	}

	public static readonly int COSTOVER_REPLACE_VOICE_ID_BEFORE = 45;
	public static readonly int COSTOVER_REPLACE_VOICE_ID_AFTER = 175;
	public static readonly string CARD_DECK_SCRIPT_NAME = "card_deck";
	public static readonly string COSTOVER_REPLACE_CARD_DECK_SCRIPT_NAME = "card_deck_costover_modified";

	MixStep	m_mixStep;
	GameObject m_pointer;

	protected override void Initialize()
	{
	}

	private Consts.TUTORIAL_ID TutorialID
	{
		get
		{
			return EL_Singleton<PlayersStatus>.GetInstance().TutorialId;
		}
	}

	private void Talk(string scriptName,System.Action onFinish)
	{
		// The talk view is parented under this manager and placed at z -410 in its local space.
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
		gameObject.transform.parent = base.transform;
		gameObject.transform.localPosition = new Vector3(0f, 0f, -410f);

		// card_powerup_4 is the last mix talk, and it calls PlayLastAreaBgm before the story
		// opens.
		if (scriptName == "card_powerup_4")
		{
			EL_Singleton<GameManager>.GetInstance().PlayLastAreaBgm();
		}
		// The voices for this script are downloaded first. The story opens only from the download
		// callback, and onFinish runs when the story closes.
		List<string> voiceList = EL_Singleton<GameManager>.GetInstance().getTutorialBgmList(this.TutorialID, scriptName);
		EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(voiceList, SoundManager.VOICE_GROUP.Talk, delegate(int result)
		{
			TalkStoryManager talkStoryManager = EL_Singleton<TalkStoryManager>.GetInstance();
			talkStoryManager.Open(scriptName, base.gameObject, delegate
			{
				onFinish();
			}, true, (string)null, false, 0);
		}, false);
	}
	public void TryTalkIntro(System.Action onSuccess)
	{
		// Outside CARD_2 and CARD_DECK, onSuccess is never called.
		if (this.TutorialID != Consts.TUTORIAL_ID.CARD_2 && this.TutorialID != Consts.TUTORIAL_ID.CARD_DECK)
		{
			return ;
		}
		// A deck flag of 1 means this talk has already been seen, so flow continues without
		// talking.
		if (EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_Deck() == 1)
		{
			onSuccess();
			return ;
		}
		Talk("card_2", delegate()
		{
			// Progress is saved as CARD_DECK first; setting the deck flag and calling onSuccess
			// both wait for that save's callback.
			EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.CARD_DECK, 0, delegate()
			{
				EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Deck(1);
				onSuccess();
			}, true);
		});
	}
	public void TryTalkAboutDeck(System.Action onSuccess)
	{
		if (this.TutorialID != Consts.TUTORIAL_ID.CARD_DECK)
		{
			return ;
		}
		// The power-up flag is set right after this talk, so it also marks this deck talk as done.
		if (EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_PowerUp() == 1)
		{
			onSuccess();
			return ;
		}
		
		// Players with cost-over status-down enabled get the alternate deck script.
		string scriptName = CARD_DECK_SCRIPT_NAME;
		if (EL_Singleton<PlayersStatus>.GetInstance().GetIsEnableCostOverStatusDown())
			scriptName = COSTOVER_REPLACE_CARD_DECK_SCRIPT_NAME;
		
		Talk(scriptName, delegate()
		{
			EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.CARD_POWERUP, 0, delegate()
			{
				EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_PowerUp(1);
				onSuccess();
			}, true);
		});
	}
	public bool IsTutorialMix()
	{
		return this.TutorialID == Consts.TUTORIAL_ID.CARD_POWERUP;
	}
	public void TryTalkAboutMix(System.Action onSuccess)
	{
		// This is only a gate: it never talks, and just calls onSuccess during CARD_POWERUP.
		if (this.TutorialID != Consts.TUTORIAL_ID.CARD_POWERUP)
		{
			return ;
		}
		onSuccess();
	}
	public void TalkMixSelectBase(System.Action onFinish)
	{
		// Resetting the step here restarts the mix sequence, so the step check below passes
		// whenever the tutorial ID matches.
		m_mixStep = MixStep.SELECT_BASE;
		if (TutorialID != Consts.TUTORIAL_ID.CARD_POWERUP || m_mixStep != MixStep.SELECT_BASE)
		{
			return;
		}
		EL_Singleton<EditCardTutorialManager>.GetInstance().DestroyFingerPoint();
		Talk("card_powerup_1", delegate
		{
			// Example: SELECT_BASE (0) becomes SELECT_MATERIAL (1), which unlocks
			// TalkMixSelectMaterial.
			m_mixStep ++;
			onFinish();
		});
	}
	
	public void TalkMixSelectMaterial(System.Action onFinish)
	{
		if (TutorialID != Consts.TUTORIAL_ID.CARD_POWERUP || m_mixStep != MixStep.SELECT_MATERIAL)
		{
			return;
		}
		EL_Singleton<EditCardTutorialManager>.GetInstance().DestroyFingerPoint();
		Talk("card_powerup_2", delegate
		{
			m_mixStep ++;
			onFinish();
		});
	}
	
	public void TalkMixExecute(System.Action onFinish)
	{
		if (TutorialID != Consts.TUTORIAL_ID.CARD_POWERUP || m_mixStep != MixStep.EXECUTE)
		{
			return;
		}
		EL_Singleton<EditCardTutorialManager>.GetInstance().DestroyFingerPoint();
		Talk("card_powerup_3", delegate
		{
			m_mixStep ++;
			onFinish();
		});
	}
	
	public void TalkMixDone(System.Action onFinish)
	{
		// Unlike the other mix talks, this one needs CARD_SALE, which
		// TryRequestDoneMixTutorialStep saves, and m_mixStep at DONE, which TalkMixExecute leaves.
		if (TutorialID != Consts.TUTORIAL_ID.CARD_SALE || m_mixStep != MixStep.DONE)
		{
			return;
		}
		EL_Singleton<EditCardTutorialManager>.GetInstance().DestroyFingerPoint();
		Talk("card_powerup_4",delegate
		{
			m_mixStep ++;
			onFinish();
		});
	}
	
	public void TryRequestDoneMixTutorialStep(System.Action onFinish)
	{
		// 合成の完走状態保存はこちらの要求
		if (TutorialID != Consts.TUTORIAL_ID.CARD_POWERUP)
		{
			// Outside the mix tutorial, flow continues at once without saving.
			onFinish();
			return;
		}
		EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.CARD_SALE, 0, delegate()
			{
				onFinish();
			}, true);
	}
	
	public void TryTalkAboutSell(System.Action onSuccess)
	{
		if (TutorialID != Consts.TUTORIAL_ID.CARD_SALE)
		{
			return;
		}
		Talk("card_sale", delegate()
		{
			// Finishing the sale talk moves progress on to FRIEND_OPEN.
			EL_Singleton<PlayersStatus>.GetInstance().SetTutorialProgress(Consts.TUTORIAL_ID.FRIEND_OPEN, 0, delegate()
			{
				onSuccess();
			}, true);
		});
	}

	public void TryTalkAboutEvol(System.Action onSuccess)
	{
		// Only the evolution flag gates this talk, not the tutorial ID.
		if (EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_Evol() == 1)
		{
			return;
		}
		
		string script = "card_evol_1";
		// Relies on TUTORIAL_ID values being ordered, so any ID at or past TUTORIAL_32 picks the
		// second script.
		if (TutorialID >= Consts.TUTORIAL_ID.TUTORIAL_32)//此処には入ってこないが一番大きいチュートリアルは入れとく
		{
			script = "card_evol_2";
		}
		
		Talk(script, delegate()
		{
			EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Evol(1);
			onSuccess();
		});
	}
	
	public void TrySimpleDeckTutorialDialog()
	{
		if (EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_Deck() == 1)
		{
			return;
		}

		string title = GameString.GetString("TUTO_CARD_DIALOG_DECK_TITLE");
		string text = GameString.GetString("TUTO_CARD_DIALOG_DECK_BODY");

		// The dialog prefab is created before DialogManager is configured. The deck flag is set
		// only when the dialog finishes closing, whatever result it reports.
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TAP_TYPE.OK, title, text);
		EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate(delegate(int result)
		{
			OnFinishSimpleDeck(result);
		});
		EL_Singleton<DialogManager>.GetInstance ().SetAutoDestroy(true);
	}
	private void OnFinishSimpleDeck(int result)
	{
		EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Deck(1);
	}

	public void TrySimpleMixTutorialDialog()
	{
		if (EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_PowerUp() == 1)
		{
			return;
		}

		string title = GameString.GetString("TUTO_CARD_DIALOG_POWERUP_TITLE");
		string text = GameString.GetString("TUTO_CARD_DIALOG_POWERUP_BODY");

		// Same pattern as the deck dialog; the power-up flag is set only on close.
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TAP_TYPE.OK, title, text);
		EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate(delegate(int result)
		{
			OnFinishSimpleMix(result);
		});
		EL_Singleton<DialogManager>.GetInstance ().SetAutoDestroy(true);
	}
	private void OnFinishSimpleMix(int result)
	{
		EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_PowerUp(1);
	}

	public void TrySimpleSellTutorialDialog()
	{
		if (EL_Singleton<PlayersStatus>.GetInstance().GetCardTutorialStatus_Sell() == 1)
		{
			return;
		}

		string title = GameString.GetString("TUTO_CARD_DIALOG_SELL_TITLE");
		string text = GameString.GetString("TUTO_CARD_DIALOG_SELL_BODY");

		// Same pattern again; the sell flag is set only on close.
		UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TAP_TYPE.OK, title, text);
		EL_Singleton<DialogManager>.GetInstance ().SetOnCloseCompleteDelegate(delegate(int result)
		{
			OnFinishSimpleSell(result);
		});
		EL_Singleton<DialogManager>.GetInstance ().SetAutoDestroy(true);
	}
	private void OnFinishSimpleSell(int result)
	{
		EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_Sell(1);
	}

	public void DestroyFingerPoint()
	{
		if (m_pointer == null)
		{
			return ;
		}
		Object.Destroy(m_pointer);
		m_pointer = null;
	}

	public void FingerPoint(Transform target,Vector3 relative)
	{
		// An existing pointer is reused and moved to the new target, so these methods keep at most
		// one finger alive.
		if (m_pointer != null)
		{
			m_pointer.transform.parent = target;
			m_pointer.transform.localPosition = relative;
			return ;
		}
		m_pointer = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Tutorial/Finger"));
		m_pointer.transform.parent = target;
		m_pointer.transform.localPosition = relative;
	}

	public void FingerPointToPoint(Transform frm,Vector3 frmRelative,Transform to,Vector3 toRelative)
	{
		FingerPoint(frm,frmRelative);
		// The finger starts at the from target plus a local offset. It then loops a 0.9 s linear
		// tween to the to target's world position, with toRelative added in world space.
		iTween.MoveTo(m_pointer.gameObject,iTween.Hash(new object[]
		                                             {
			"position",
			(to.transform.position + toRelative),
			"time",
			0.9f,
			"easeType",
			iTween.EaseType.linear,
			"looptype",
			iTween.LoopType.loop
		}));
	}
	
	/**
	 * EX覚醒補助装備を初めて開く際のチュートリアル初期化
	 */
	public void ExAwakeSupporterEquipTutorial(EditDeckExAwakeSupporterEquipContainer.TutorialInfo info) {
		if (!EL_Singleton<PlayersStatus>.GetInstance().IsExAwakeSupporterEquipFirstOpen()) {
			return;
		}
		
		// Without both a URL and a title there is nothing to show, and the flag stays unset.
		if (info == null || string.IsNullOrEmpty(info.tutorialURL) || string.IsNullOrEmpty(info.tutorialTitle)) {
			return;
		}
		
		// The flag is saved before the notification opens. The page address is HOST joined with
		// the info's relative URL.
		EL_Singleton<PlayersStatus>.GetInstance().SetCardTutorialStatus_ExAwakeSupporterEquip(1);
		UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Prefabs/System/Notification"));
		EL_Singleton<NotificationManager>.GetInstance().Open(AbstractNetworkAction.HOST + info.tutorialURL, info.tutorialTitle, true);
	}
}
