/*
 * Plays a stage-clear popup. It fades a masking menu out, widens the explanation panel, types out
 * the stage text, scales in the bonus body with a jingle, and then enables the button. Pressing
 * the button shrinks both panels, fades back in, reactivates the area mode button, calls the
 * completion handler and destroys the object. The steps are chained through iTween oncomplete
 * callbacks that name methods by string, so renaming any of these methods breaks the chain.
 */
using UnityEngine;


public class StageClearEvent : MonoBehaviour
{
	public delegate void OnCompleteDelegate();

	[SerializeField]
	private SysFontText text_exlain;
	[SerializeField]
	private exSpriteFont text_bogy_u;
	[SerializeField]
	private exSpriteFont text_bogy_l;
	[SerializeField]
	private GameObject obj_exlain;
	[SerializeField]
	private GameObject obj_chara;
	[SerializeField]
	private GameObject obj_body;
	[SerializeField]
	private EX2D_Button obj_button;

	private OnCompleteDelegate onCompleteDelegate = null;
	
	private int stage_index = 0;

	private Vector3 chara_default_pos;

	/// <summary>
	/// Stage text with "@@" replaced by newlines; it is revealed into text_exlain one character at
	/// a time.
	/// </summary>
	private string text_exlain_source;
	
	public float exlain_open_time;
	public float chara_open_time;
	public float body_open_time;
	public float close_time;
	/// <summary>
	/// Passed to iTween as the speed of a count from 0 to the text length, so longer texts take
	/// longer to type.
	/// </summary>
	public float text_speed;
	public bool isAutoOpen = true;
	
	void Start ()
	{
		// Auto-open shows stage 0 with no NPC texture, a reward of 1 and no completion handler.
		if (isAutoOpen)
			Open(0,null,1);
	}

	void Update()
	{
	}


	public void Open( int _stage_index, Texture2D[] npc_texture, int crystal_num, OnCompleteDelegate handle = null)
	{
		stage_index = _stage_index;
		onCompleteDelegate = handle;
		
		// Both panels start collapsed, and the button stays disabled until the body has finished
		// scaling in.
		obj_exlain.transform.localScale = new Vector3(0, 1, 1);
		obj_body.transform.localScale = new Vector3(0, 0, 1);

		obj_button.ButtonEnable = false;

		StageData[] stageData = GameManager.GetInstance().GetStageDataList();
		// stage_index indexes the stage list directly.
		text_exlain_source = stageData[stage_index].text.Replace("@@","\n");
		text_exlain.Text = string.Empty;

		text_bogy_u.text = GameString.GetString("STAGE_CLEAR_BONUS_NEW");
		text_bogy_u.Commit();

		// "#,0" adds digit grouping, so 12345 prints as "12,345" in a culture that uses commas.
		text_bogy_l.text = string.Format(GameString.GetString("STAGE_CLEAR_BONUS_REWARD"), crystal_num.ToString("#,0"));
		text_bogy_l.Commit();
		
		// Only the first texture is used.
		if ( npc_texture != null ) obj_chara.renderer.material.mainTexture = npc_texture[ 0 ];

		FaderManager.GetInstance().FadeOut_MaskingMenu ( OnFadeOutComplete );
	}
	
	private void OnFadeOutComplete()
	{
		iTween.ScaleTo(obj_exlain, iTween.Hash("x", 1f, "islocal", true, "time", exlain_open_time, "easetype", iTween.EaseType.linear,
		                                     "oncomplete", "OnExlainOpenComplete", "oncompletetarget", gameObject));
	}
	
	private void OnExlainOpenComplete()
	{
		OnCharaOpenComplete ();
	}
	
	private void OnCharaOpenComplete()
	{
		iTween.ValueTo(text_exlain.gameObject, iTween.Hash("from", 0, "to", text_exlain_source.Length, "speed", text_speed, "onupdate", "OnTextViewUpdate",
		                                                 "onupdatetarget", gameObject, "oncomplete", "OnTextViewComplete", "oncompletetarget", gameObject));
	}
	
	private void OnTextViewUpdate(float param)
	{
		// The cast truncates, so a value of 7.9 shows the first 7 characters.
		text_exlain.Text = text_exlain_source.Substring(0, (int)param);
	}
	
	private void OnTextViewComplete()
	{
		iTween.ScaleTo(obj_body, iTween.Hash("x", 1f, "y", 1f, "islocal", true, "time", body_open_time, "easetype", iTween.EaseType.linear,
		                                     "oncomplete", "OnBodyOpenComplete", "oncompletetarget", gameObject));

		// サウンド制御
		SoundManager.GetInstance().PlayJingle(SoundManager.JINGLE.StageClear, false);
	}
	
	private void OnBodyOpenComplete()
	{
		obj_button.ButtonEnable = true;
	}

	private void OnCloseComplete()
	{
		FaderManager.GetInstance().FadeIn_MaskingMenu ( OnFadeInComplete );

		AreaManager area = AreaManager.GetInstance ();
		if ( area != null ) area.SetAreaModeButtonActive ( true );

	}

	private void OnFadeInComplete()
	{
		if ( this.onCompleteDelegate != null ) onCompleteDelegate ();
		Destroy( this.gameObject );

	}

	private void OnPressedButton(EX2D_Button button)
	{
		obj_button.ButtonEnable = false;
		iTween.ScaleTo(obj_exlain, iTween.Hash("x", 0, "islocal", true, "time", close_time, "easetype", iTween.EaseType.linear));
		// Only the body tween carries the completion callback; both panels use close_time, so they
		// finish together.
		iTween.ScaleTo(obj_body, iTween.Hash("x", 0, "y", 0, "islocal", true, "time", close_time, "easetype", iTween.EaseType.linear,
		                                     "oncomplete", "OnCloseComplete", "oncompletetarget", gameObject));
	}

	private void OnPressedButtonSkip(EX2D_Button button)
	{
		// While typing is still running, this shows the whole text, stops the tween and runs the
		// completion step itself; once the text is complete it does nothing.
		if (text_exlain.Text.Length < text_exlain_source.Length)
		{
			text_exlain.Text = text_exlain_source;
			iTween.Stop(text_exlain.gameObject);
			OnTextViewComplete();
		}
	}
}
