/*
 * Links the quest event system to the CPC supporter button. EffectTarget and SetButtonEnabled
 * reach the button through the deck manager. After an answer, a correct quiz of the target genre
 * spawns a "+1" score font. When its animation runs its callback, every supporter gains one
 * special-skill turn and has its turn and gauge refreshed.
 */
using UnityEngine;
using System.Collections.Generic;


public class CPCEventController : QuestEventControllerBase, IEffectTarget, ISupporterUI
{
    private const int TARGET_GENRE_ID = 18;

	public GameObject EffectTarget
	{
		get
		{
			// Returns null unless the current supporter UI is a ButtonStartingCPC with a turn
			// font.
			ButtonStartingCPC btn = EL_Singleton< DeckManager >.I.GetSupporterUI() as ButtonStartingCPC;
			if ( btn == null || btn.TurnFont == null )
			{
				return null;
			}
			
			return btn.TurnFont.gameObject;
		}
	}

	public void SetButtonEnabled(bool isEnabled)
	{
		ButtonStartingCPC btn = EL_Singleton<DeckManager>.I.GetSupporterUI() as ButtonStartingCPC;
		if (btn != null)
		{
			btn.SetButtonEnabled( isEnabled );
		}
	}

    protected override void OnFinishAnswer(EventData data)
    {
		// With no supporter UI, an answer has no effect here.
		if( EL_Singleton<DeckManager>.I.GetSupporterUI() == null ) 
        {
			return;
		}

        //解答したクイズを取得
        List<QuizData> correctList = EL_Singleton<QuizManager>.I.GetCorretQuizDataList(true);
        // Only the first correct quiz whose genre matches is used; none gives null and no effect.
        QuizData clearQD = correctList.Find(it => { return it.genreId == TARGET_GENRE_ID; });

        if (clearQD != null)
        {
			GameObject tmpObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/Effect/TimeAttackScoreFont"));
			tmpObj.transform.parent = base.gameObject.transform;
			// Placed at a fixed world position under this controller.
			tmpObj.transform.position = new Vector3(-133.0f, 1743, -30);
			TimeAttackScoreFont tSFont = tmpObj.GetComponent<TimeAttackScoreFont>();
			tSFont.EventType = QuestData.AdditionalEventType.CPC;
			tSFont.PlusApplyEffectDestroyTime = 0;
			tSFont.PlusApplyEffectParent = this.transform;
			tSFont.SetText("+1", true, true);
			tSFont.StartAnim((float val)=>
			{
				//スキル発動！
				var supporterList = EL_Singleton< DeckManager >.I.GetSupporterList();
				// The bonus applies to each supporter in the deck, not only one.
				for(int idx = 0, max = supporterList.Count; idx < max; idx++)
				{
					Supporter supporter = supporterList[ idx ];
					supporter.AddSpSkillTurn(1);
					supporter.SetTurnAndGauge();
				}
			}, 0f);
		}
    }
}
