/*
 * Shows the first card from the last gacha draw and sends the player on from there. Start reads
 * entry 0 of GachaManager's result list. It fills in the name, stats, skills, marks, evolution
 * count and card art, and picks which "one more" buttons to show. It then calls ChangeScene, which
 * may open a warning dialog that calls ChangeScene again when closed, or may switch to the
 * tutorial state. Update waits in TUTORIAL until downloads and the master fade finish, then opens
 * a talk story that returns the screen to MAIN. The button handlers act only in MAIN, and PLAY
 * blocks repeat presses while a draw is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GachaResult : MonoBehaviour
{
	/**  State. */
	private enum STATE
	{
		MAIN = 0,
		PLAY,
		TUTORIAL,
		TUTORIAL_EXEC,
	}

	/**  State. */
	private STATE state;

	[SerializeField]
	private GameObject obj_card;
	[SerializeField]
	private GameObject obj_evolution_mark;
	[SerializeField]
	private GameObject obj_awake_mark;
	[SerializeField]
	private GameObject obj_ExAwake_mark;
	[SerializeField]
	private GameObject obj_exp_mark;
	[SerializeField]
	private GameObject m_obj_card_legend;
	[SerializeField]
	private SysFontText text_name;
	[SerializeField]
	private exSpriteFont text_hp;
	[SerializeField]
	private exSpriteFont text_atk;
	[SerializeField]
	private SysFontText text_skill_s;
	[SerializeField]
	private SysFontText text_skill_a;
	
	[SerializeField]
	private GameObject obj_onemore_mate;
	[SerializeField]
	private GameObject obj_onemore_crystal;
	[SerializeField]
	private GameObject obj_onemore_event;
	[SerializeField]
	private GameObject obj_onemore_eventPoint;
	[SerializeField]
	private GameObject obj_onemore_eventPoint_costImg;

	/// <summary>
	/// Owned by this component: it is destroyed before being replaced and again in OnDestroy.
	/// </summary>
	private Texture2D texture_card;

	[SerializeField]
	private exSpriteFont m_evolFont;

	[SerializeField]
	private EX2D_Button m_ButtonAnswerSkill;
	[SerializeField]
	private EX2D_Button m_ButtonSpecialSkill;

	[SerializeField]
	private exSpriteFont breedText;	

	// Use this for initialization
	private void Start()
	{
		// Only entry 0 is read, so an empty result list makes the ArrayList indexer throw.
		ArrayList res_list = EL_Singleton<GachaManager>.GetInstance().GetResultList();
		GachaUserCardData result = (GachaUserCardData) res_list[0];
		int ChangeStatusHpNum = (int)result.cardData.health;
		int ChangeStatusAtkNum = (int)result.cardData.attack;

		UserCardData cardData = result.cardData;
		// When the card's race is nonzero and the material box status is 3, maxHealth and
		// maxAttack are shown instead of health and attack, which are otherwise cast to int.
		if (result.cardData.race != 0 && EL_Singleton<PlayersStatus>.GetInstance ().getMaterialBoxStatus() == 3) {
			ChangeStatusHpNum = cardData.maxHealth;
			ChangeStatusAtkNum = cardData.maxAttack;
		}

		text_name.Text = result.cardData.name;
		text_hp.text = string.Format(GameString.GetString("GACHA_HP"), ChangeStatusHpNum);
        text_hp.Commit();
		text_atk.text = string.Format(GameString.GetString("GACHA_ATK"), ChangeStatusAtkNum);
        text_atk.Commit();
		text_skill_s.Text = result.cardData.spSkillData != null ? result.cardData.spSkillData.name : GameString.GetString("GACHA_SKILL_NONE");
		text_skill_a.Text = result.cardData.answerSkillData != null ? result.cardData.answerSkillData.name : GameString.GetString("GACHA_SKILL_NONE");
		
		// Skill buttons are disabled when there is no skill, matching the GACHA_SKILL_NONE labels
		// set above.
		m_ButtonSpecialSkill.ButtonEnable = result.cardData.spSkillData != null;
		m_ButtonAnswerSkill.ButtonEnable = result.cardData.answerSkillData != null;

		GachaManager gachaManager = EL_Singleton<GachaManager>.GetInstance();

		Consts.GACHA_ID gachaId = gachaManager.GetExecGachaId();

		// The gacha id turns on at most one of these three buttons. The check below can also turn
		// the event button on for a multi-event gacha that is not a 10-draw one.
		obj_onemore_mate.SetActive(gachaId == Consts.GACHA_ID.FRIEND);
		obj_onemore_crystal.SetActive(gachaId == Consts.GACHA_ID.CRYSTAL);
		obj_onemore_event.SetActive(gachaId == Consts.GACHA_ID.EVENT);
		if (gachaManager.CheckMultiEventGacha(gachaId) == true && gachaManager.isMultiEventGacha10Len(gachaId) == false
			) {
			obj_onemore_event.SetActive (true);
		} 
		// Non-event-point gachas hide this button. For a 10-draw event-point gacha its active
		// state is left as it is. The cost image is shown only when display data with a result
		// cost texture exists.
		if (gachaManager.CheckEventPointGacha(gachaId) == false) {
			obj_onemore_eventPoint.SetActive(false);

		}else{
			if(gachaManager.isEventPointGacha10Len(gachaId) == false){
				obj_onemore_eventPoint.SetActive(true);

				GachaEventDisplayData displayInfo = EL_Singleton<GameManager>.GetInstance().SearchGachaEventDisplayDataByID((int)gachaId);
				if( displayInfo != null && displayInfo.resultCostTexture != null )
				{
					obj_onemore_eventPoint_costImg.renderer.material.mainTexture = displayInfo.resultCostTexture;
					obj_onemore_eventPoint_costImg.SetActive(true);
				}
				else
				{
					obj_onemore_eventPoint_costImg.SetActive(false);
				}
			}
		}

		UserCardData cardDataEvol = result.cardData;

		obj_evolution_mark.SetActive(cardDataEvol.isEvolutionCard());
		obj_awake_mark.SetActive(cardDataEvol.isAwakeCard());
		obj_exp_mark.SetActive(cardDataEvol.isExpCard());
		obj_ExAwake_mark.SetActive(cardDataEvol.isExAwakeCard());
		// The attr value is passed, but createEvol only writes "now/max", for example evoNow 2 and
		// evoMax 4 give "2/4".
		createEvol(result.cardData.attr, result.cardData.evoMax, result.cardData.evoNow);

		// Releases any earlier texture before the new one is assigned.
		Utils.DestroyTexture(ref texture_card);
		texture_card = gachaManager.GetResultTexture(0, GachaManager.IMG_KIND.MIDDLE);
		obj_card.renderer.material.mainTexture = texture_card;

		breedText.text = result.cardData.breedName;
		breedText.Commit();

		// Rarity 11 and above swaps the textures. The card's materials take the legend object's
		// old texture, the legend object shows the card art, and the plain card is hidden.
		if( result.cardData.rarity >= 11 )
		{
			Texture backup = m_obj_card_legend.renderer.material.mainTexture;
			foreach( Material mat in obj_card.renderer.materials )
			{
				mat.mainTexture = backup;
			}
			m_obj_card_legend.renderer.material.mainTexture = texture_card;
			obj_card.SetActive( false );
		}

		// This overrides the choices above for the three one-more buttons; the event-point button
		// is not touched here.
		if(EL_Singleton<GachaManager>.GetInstance().GetNoAgainButton())
		{
			obj_onemore_mate.SetActive(false);
			obj_onemore_crystal.SetActive(false);
			obj_onemore_event.SetActive(false);
		}

		ChangeScene();
		// Main.
		{
			// Replays the BGM settings GachaManager saved if it has any, otherwise falls back to
			// the Main track.
			SoundManager.BgmParam bgmParam = EL_Singleton<GachaManager>.I.GetLastPlayBgmParam();
			if(bgmParam != null)
			{
				EL_Singleton<SoundManager>.GetInstance().PlayBgmWithParam (bgmParam);
			}
			else
			{
				EL_Singleton<SoundManager>.GetInstance().PlayBgm(SoundManager.BGM.Main);
			}

		}
	}

	/// <summary>
	/// Frees the card texture created in Start so it does not outlive the scene.
	/// </summary>
	private void OnDestroy()
	{
		Utils.DestroyTexture(ref texture_card);
	}

	private void createEvol( int type, int evolMax, int evolNum )
	{
		m_evolFont.text = evolNum.ToString() + "/" + evolMax.ToString();
	}

	private void ChangeScene()
	{
		// Resets to MAIN first, so the screen accepts input unless the tutorial branch below
		// changes the state.
		state = STATE.MAIN;
		ArrayList res_list = EL_Singleton<GachaManager>.GetInstance().GetResultList();
		GachaUserCardData result2 = (GachaUserCardData)res_list[0];

		bool isTutorial = EL_Singleton<GachaManager>.GetInstance().IsTutorialResult();
		
		// The present flag is cleared before the dialog opens, so the ChangeScene call made on
		// close takes the else branch and checks the tutorial.
		if(result2.present)
		{
			result2.present = false;
			
			GameObject dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
			EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, null, GameString.GetString("GACHA_WARNING_CARD_NUM"));
			EL_Singleton<DialogManager>.GetInstance().SetAutoDestroy(true);
			EL_Singleton<DialogManager>.GetInstance().SetOnCloseCompleteDelegate((result) =>
			{
				this.ChangeScene();
			});
		}
		else
		{
			if(isTutorial)
			{
				// Clears the tutorial flag so the tutorial talk runs only once for this result.
				EL_Singleton<GachaManager>.GetInstance().SetTutorialResult(false);
				state = STATE.TUTORIAL;
			}
		}
	}

	// Update is called once per frame
	private void Update()
	{
		switch(state)
		{
			case STATE.TUTORIAL:
				{
					// Stays in TUTORIAL, checking every frame, until all downloads and the master
					// fade have finished.
					bool isPlaying = EL_Singleton<ResourceManager>.GetInstance().IsDownloadingAll;
					
					if(isPlaying == false)
					{
						if(EL_Singleton<FaderManager>.GetInstance().isFading(FaderManager.TYPE.MASTER) == false)
						{
							// Moving to TUTORIAL_EXEC before creating the talk story stops later
							// frames from creating another one.
							state = STATE.TUTORIAL_EXEC;
							GameObject talkStory = (GameObject)Instantiate(Resources.Load("Prefabs/TalkStory/TalkStory"));
							// Parenting to this object means Unity destroys the talk story along
							// with this screen.
							talkStory.transform.parent = this.transform;
							talkStory.transform.localPosition = new Vector3(0, 0, -410);

							// Voice files for the current tutorial id and the "gacha_result" key
							// are requested first, and the talk story opens only in the download
							// callback. Its close callback sets MAIN, which turns the buttons back
							// on.
							List<string> bgmList = EL_Singleton<GameManager>.GetInstance().getTutorialBgmList(EL_Singleton<PlayersStatus>.GetInstance().GetTutorialId(), "gacha_result");
							EL_Singleton<SoundManager>.GetInstance().RequestDownloadVOICE(bgmList, SoundManager.VOICE_GROUP.Talk, (result) =>
							{
								EL_Singleton<TalkStoryManager>.GetInstance().Open("gacha_result", this.gameObject, 
									() =>
									{
										state = STATE.MAIN;
									}
								);
							});

						}
					}
				}
				break;
			default:
				break;
		}
	}

	private void OnPressedOnemore(EX2D_Button button)
	{
		if(state != STATE.MAIN)
		{
			return;
		}

		// Setting PLAY before calling Play makes repeated presses do nothing until OnPlayComplete
		// runs.
		state = STATE.PLAY;
		
		// The repeat draw reuses the id and token of the gacha that produced this result.
		var token = EL_Singleton<GachaManager>.GetInstance().GetExecGachaToken();
		EL_Singleton<GachaManager>.GetInstance().Play(EL_Singleton<GachaManager>.GetInstance().GetExecGachaId(), token, false, false, this.OnPlayComplete);
	}

	private void OnPlayComplete(int result)
	{
		// A result of zero or less counts as failure: the state returns to MAIN so the player can
		// press again. A positive result moves GachaManager to its EVENT scene.
		if(result <= 0)
		{
			state = STATE.MAIN;
			return;
		}

		EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.EVENT, false);
	}

	private void OnBackButton(EX2D_Button button)
	{
		if(state != STATE.MAIN)
		{
			return;
		}
		
		// Arriving from the journal or from a login-bonus gacha returns to WORLD. Otherwise, if
		// the reload flag is set, it is cleared and the full GACHA_MAIN scene loads; if not,
		// GachaManager switches to its MENU scene.
		if(EL_Singleton<GameManager>.GetInstance().GetIsJumpFromJournalGacha())
		{
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
			return;
		}
		
		if(EL_Singleton<GameManager>.GetInstance().GetIsJumpFromLoginBonusGacha())
		{
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.WORLD);
			return;
		}
		
		if(EL_Singleton<GachaManager>.GetInstance().GetShouldReloadMenu())
		{
			EL_Singleton<GachaManager>.GetInstance().SetShouldReloadMenu(false);
			EL_Singleton<GameManager>.GetInstance().SetIsFromGachaResult(true);
			EL_Singleton<GameManager>.GetInstance().ChangeScene(GameManager.SceneState.GACHA_MAIN);
		}
		else
		{
			EL_Singleton<GachaManager>.GetInstance().ChangeScene(GachaManager.SCENE.MENU, false);
		}
	}

	private void OnPressedAnswerSkill( EX2D_Button button )
	{
		var ev = EL_Singleton<GachaManager>.GetInstance ();
		var cv = (GachaUserCardData)ev.GetResultList () [0];

		// With no answer skill, both the title and the body show GACHA_SKILL_NONE.
		var name = cv.cardData.answerSkillData != null ? cv.cardData.answerSkillData.name : GameString.GetString("GACHA_SKILL_NONE");
		var text = cv.cardData.answerSkillData != null ? cv.cardData.answerSkillData.text : GameString.GetString("GACHA_SKILL_NONE");
		
		GameObject dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, name, text, true);
	}

	private void OnPressedSpecialSkill( EX2D_Button button )
	{
		var ev = EL_Singleton<GachaManager>.GetInstance ();
		var cv = (GachaUserCardData)ev.GetResultList () [0];

		var timing = cv.cardData.spSkillData != null ? (int)cv.cardData.spSkillData.timing : 0;
		var name = cv.cardData.spSkillData != null ? cv.cardData.spSkillData.name : GameString.GetString("GACHA_SKILL_NONE");
		var text = cv.cardData.spSkillData != null ? cv.cardData.spSkillData.text : GameString.GetString("GACHA_SKILL_NONE");

		// A timing above zero places the text and the timing into CARD_SKILL_DESCRIPTION, for
		// example timing 3 adds 3 to the description. A timing of zero, or no skill at all, shows
		// the text alone.
		var header = timing <= 0 ? text : string.Format( GameString.GetString("CARD_SKILL_DESCRIPTION"), text, timing );

		GameObject dialog = (GameObject)Instantiate(Resources.Load("Prefabs/System/Dialog"));
		EL_Singleton<DialogManager>.GetInstance().SetDialogInfo(DialogManager.TYPE_OK, name, header, true);
	}
}
