/*
 * Plays the area-clear sequence. PreLoad optionally fetches guild-master background and character
 * textures by path and waits for them. Open applies those textures and builds the pages of text,
 * then starts a chain of iTween animations whose completion callbacks trigger each next step until
 * the first page begins typing. The close button finishes typing or moves to the next page, while
 * the get-card button, shown only after the last page, spawns the reward card. Closing the opened
 * card sets the END state and invokes the completion delegate.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 広場クリア演出
/// </summary>
public class AreaClearEvent : MonoBehaviour
{
//	delegate
	
	public delegate void OnCompleteDelegate();
	
	
//	param
	
	public enum STATE
	{
		STANDBY,
		IN,
		TEXT,
		CARD_OPEN,
		CARD_OPENED,
		CARD_CLOSE,
		END,
		PRELOAD,
	}
	
	[SerializeField]
	private GameObject obj_trans;
	[SerializeField]
	private GameObject obj_frame;
	[SerializeField]
	private GameObject obj_bg;
	[SerializeField]
	private GameObject obj_chara;
	[SerializeField]
	private GameObject obj_get_card;
	[SerializeField]
	private GameObject obj_window;
	[SerializeField]
	private SysFontText text_message;
	/// <summary>
	/// Holds the full current page; the shown Text is a growing prefix of it, so comparing their
	/// lengths tells whether typing has finished.
	/// </summary>
	private string text_message_source;
	
	private GameObject card_obj;
	private GameObject card_camera_3d;
	private GameObject card_camera_2d;
	private AreaData area_data;
	public float anim_time = 0.25f;

	/// <summary>
	/// When true, Start opens the event with no area data, so the achievement unlock in Open is
	/// skipped.
	/// </summary>
	public bool isAutoOpen = true;
	
	private OnCompleteDelegate onCompleteDelegate;
	
	private STATE state;
	
	private DifficultyMode m_Mode;
	
	private System.Collections.ArrayList window_text;
	private int window_text_index;
	public float text_speed = 20.0f;
	/// <summary>
	/// The typing sound plays on every Nth character; Mathf.Max in OnTextViewUpdate treats zero or
	/// negative values as 1.
	/// </summary>
	public int textSkipSERange = 2;
	
	private Texture2D m_guildBgTexture;
	private Texture2D m_guildMasterTexture;
	
	/// <summary>
	/// Stays true while PreLoad is still waiting for textures, so callers can poll IsPreLoading
	/// before calling Open.
	/// </summary>
	private bool isPreloading = false;
	
//	proc
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		if(isAutoOpen)
		{
			Open(null);
		}
	}
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy()
	{
		Destroy(card_camera_3d);
		Destroy(card_camera_2d);
		Destroy(card_obj);	
	}
	
	/// <summary>
	/// エリアクリア広場演出のロード処理が終わったかフラグ
	/// </summary>
	public bool IsPreLoading
	{
		get { return isPreloading; }
	}
	
	/// <summary>
	/// プレロード
	/// </summary>
	public IEnumerator PreLoad(AreaData _area_data)
	{
		state = STATE.PRELOAD;
		isPreloading = true;
		EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu();
		
		// Paths are appended in a fixed order and each one's position is recorded, so the callback
		// can pick its texture out of the result array; -1 means that image was not requested. For
		// example, if only guildMasterImg is set, guildMasterIndex is 0 and bgIndex stays -1.
		List<string> pathList = new List<string>();
		int index = 0;
		int bgIndex = -1;
		// 背景画像
		if(string.IsNullOrEmpty(_area_data.guildMasterBgImg) == false)
		{
			pathList.Add(Utils.GetNpcPath(_area_data.guildMasterBgImg));
			bgIndex = index;
			++index;
		}
		int guildMasterIndex = -1;
		// クエストキャラ画像
		if(string.IsNullOrEmpty(_area_data.guildMasterImg) == false)
		{
			pathList.Add(Utils.GetNpcPath(_area_data.guildMasterImg));
			guildMasterIndex = index;
			++index;
		}
		
		// With no image names, no request is made and the coroutine finishes at once, leaving both
		// textures unchanged.
		if(0 < pathList.Count)
		{
			bool isComplete = false;
			NetworkRequestManager.GetInstance().requestImagesByPath(pathList, delegate(int ret, Texture2D[] textures) 
			{
				// The bounds checks let a shorter texture array leave that field untouched instead
				// of throwing.
				if(0 <= bgIndex && bgIndex < textures.Length)
				{
					m_guildBgTexture = textures[bgIndex];
				}
				if(0 <= guildMasterIndex && guildMasterIndex < textures.Length)
				{
					m_guildMasterTexture = textures[guildMasterIndex];
				}
				isComplete = true;
			});

			// 画像取得までまチツ
			while(isComplete != true)
			{
				yield return null;
			}
		}


		isPreloading = false;
	}
	
	/// <summary>
	/// 開く
	/// </summary>
	public void Open(AreaData _area_data, DifficultyMode mode = DifficultyMode.Normal, OnCompleteDelegate handle = null)
	{
		state = STATE.IN;
		//クエスト難易度を格納
		m_Mode = mode;
		onCompleteDelegate = handle;
		area_data = _area_data;
		// Puts the frame and character 500 units to the left and flattens the frame to 0.2 height,
		// which are the start poses for the slide-in chain.
		obj_trans.transform.localPosition = new Vector3(-500, obj_trans.transform.localPosition.y, obj_trans.transform.localPosition.z);
		obj_trans.transform.localScale = new Vector3(1,0.2f,1);
		obj_chara.transform.localPosition = new Vector3(-500, obj_chara.transform.localPosition.y, obj_chara.transform.localPosition.z);

		// The preloaded textures are applied only if PreLoad has already set them; otherwise the
		// scene's existing background stays.
		if(m_guildBgTexture != null && obj_bg != null && obj_bg.renderer != null && obj_bg.renderer.material != null)
		{
			// 背景をセット
			obj_bg.renderer.material.mainTexture = m_guildBgTexture;
		}
		// 文字を戻す
		window_text = new System.Collections.ArrayList();
		if(m_guildMasterTexture != null)
		{
			obj_chara.renderer.material.mainTexture = m_guildMasterTexture;
			// Reward messages are used only when a guild-master texture was loaded, and empty ones
			// are dropped. For example, msg1 "A" with msg2 "" gives one page.
			window_text.AddRange(new string[]{area_data.clearRewardMsg1,area_data.clearRewardMsg2}.Where(str => string.IsNullOrEmpty(str) == false).ToArray());
		}
		// With no pages left, the default NPC texture and two localized strings replace
		// everything, including a loaded guild-master texture whose messages were both empty.
		if(window_text.Count <= 0)
		{
			obj_chara.renderer.material.mainTexture = Resources.Load("Textures/NPC/npc_guild001") as Texture2D;
			window_text.AddRange(new string[] {GameString.GetString("ARCS_01_00"),GameString.GetString("ARCS_01_01")});
		}
		
		text_message.Text = string.Empty;
		obj_window.transform.localScale = new Vector3(0,1,1);
		obj_get_card.SetActive(false);
		// Starts the chain: slide the frame in, grow its height, slide the character in, widen the
		// window, then type the first page. Each step's oncomplete starts the next one.
		iTween.MoveTo(obj_trans,iTween.Hash("x",0,"islocal",true,"time",anim_time,"easetype",iTween.EaseType.linear,"oncomplete","OnTransComplete","oncompletetarget",gameObject));

		if(area_data != null)
		{
			EL_Singleton<AchievementManager>.GetInstance().UnlockAreaAchievement(area_data.id);
		}
	}
	/// <summary>
	/// Raises the trans complete event.
	/// </summary>
	private void OnTransComplete()
	{
		iTween.ScaleTo(obj_trans,iTween.Hash("y",1,"islocal",true,"time",anim_time,"easetype",iTween.EaseType.linear,"oncomplete","OnFrameComplete","oncompletetarget",gameObject));
	}

	/// <summary>
	/// Raises the frame complete event.
	/// </summary>
	private void OnFrameComplete()
	{
		iTween.MoveTo(obj_chara,iTween.Hash("x",0,"islocal",true,"time",anim_time,"easetype",iTween.EaseType.linear,"oncomplete","OnCharaComplete","oncompletetarget",gameObject));
	}

	/// <summary>
	/// Raises the chara complete event.
	/// </summary>
	private void OnCharaComplete()
	{
		iTween.ScaleTo(obj_window,iTween.Hash("x",1,"islocal",true,"time",anim_time,"easetype",iTween.EaseType.linear,"oncomplete","OnWindowComplete","oncompletetarget",gameObject));
	}

	/// <summary>
	/// Raises the window complete event.
	/// </summary>
	private void OnWindowComplete()
	{
		// State becomes TEXT only here, so both buttons do nothing while the intro animations run.
		UpdateWindowText(0);
		state = STATE.TEXT;
	}
	
	/// <summary>
	/// Raises the pressed text window event.
	/// </summary>
	private void OnPressedTextWindow(EX2D_Button button)
	{
		// NOP
	}

	/// <summary>
	/// Updates the window text.
	/// </summary>
	private void UpdateWindowText(int index)
	{
		window_text_index = index;
		text_message.Text = string.Empty;
		text_message_source =  (string)window_text[window_text_index];
		obj_get_card.SetActive(false);
		// Stopping the old tween first keeps a stale onupdate from writing the previous page's
		// prefix over the new one.
		iTween.Stop (text_message.gameObject);
		// Tweens a float from 0 to the page length at text_speed units per second; each update
		// reveals that many characters.
		iTween.ValueTo(text_message.gameObject, iTween.Hash("from", 0, "to", ((string)window_text[window_text_index]).Length, "speed", text_speed, "onupdate", "OnTextViewUpdate", "onupdatetarget", gameObject, "oncomplete", "OnTextViewComplete", "oncompletetarget", gameObject));
	}
	
	private void OnTextViewUpdate(float param)
	{
		int index = (int)param;
		// The sound plays only when the count has moved past the shown length and lands on a
		// multiple of the range. With the range at 2, reaching 1 is silent and reaching 2 plays.
		if(index > text_message.Text.Length && index % Mathf.Max(1, textSkipSERange) == 0)
		{
			// SE鳴らす
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.TextSkip);
		}
		text_message.Text = text_message_source.Substring(0, index);

	}

	/// <summary>
	/// Raises the text view complete event.
	/// </summary>
	private void OnTextViewComplete()
	{
		// The get-card button appears only when the last page has finished typing.
		bool is_next = window_text_index < window_text.Count - 1;
		obj_get_card.SetActive(!is_next);
	}

	/// <summary>
	/// Raises the pressed get card event.
	/// </summary>
	private void OnPressedGetCard(EX2D_Button button)
	{
		if(state != STATE.TEXT)
		{
			return;
		}
		OpenCard();
	}

	/// <summary>
	/// カード表示
	/// </summary>
	private void OpenCard()
	{
		// Any earlier cameras and card are destroyed before new ones are made, so repeated opens
		// don't pile up instances.
		state = STATE.CARD_OPEN;
		Destroy(card_camera_3d);
		card_camera_3d = (GameObject)Instantiate(Resources.Load("Prefabs/Camera/EventCamera3D"));
		Destroy(card_camera_2d);
		card_camera_2d = (GameObject)Instantiate(Resources.Load("Prefabs/Camera/EventCamera2D"));
		Destroy(card_obj);
		card_obj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/AreaClearCard"));
		card_obj.GetComponent<AreaClearCard>().isAutoOpen = false;
		card_obj.GetComponent<AreaClearCard>().Open(area_data, m_Mode, OnCardOpenComplete);
		EL_Singleton<SoundManager>.GetInstance().PlayJingle(SoundManager.JINGLE.AreaClear);

		// The character slides out to the right while the frame and window shrink to nothing, all
		// at once. None of these has a callback; the card's own completion moves the state to
		// CARD_OPENED.
		iTween.MoveTo(obj_chara,iTween.Hash("x",500.0f,"islocal",true,"time",anim_time));
		iTween.ScaleTo(obj_frame, iTween.Hash("x",0,"y",0,"islocal",true,"time",anim_time));
		iTween.ScaleTo(obj_window,iTween.Hash("x",0,"y",0,"islocal",true,"time",anim_time));
	}

	/// <summary>
	/// Raises the card open complete event.
	/// </summary>
	private void OnCardOpenComplete()
	{
		state = STATE.CARD_OPENED;
	}
	
	/// <summary>
	/// Raises the pressed close event.
	/// </summary>
	private void OnPressedClose(EX2D_Button button)
	{
		// In TEXT, a first press finishes typing and a second press moves to the next page. On a
		// fully typed last page it does nothing, so the get-card button must be used. In
		// CARD_OPENED it closes the card, and in every other state it does nothing.
		switch(state)
		{
		case STATE.TEXT:
			if(text_message.Text.Length < text_message_source.Length)
			{
				text_message.Text = text_message_source;
				// The tween is stopped after the full text is set, so no later update can shorten
				// it again.
				iTween.Stop (text_message.gameObject);
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.TextSkip);
				OnTextViewComplete();
				return;
			}
			else if(window_text_index + 1 < window_text.Count)
			{
				EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Set);
				UpdateWindowText(window_text_index + 1);
				return;
			}
			break;
			
		case STATE.CARD_OPENED:
			state = STATE.CARD_CLOSE;
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Decide);
			card_obj.GetComponent<AreaClearCard>().Close(OnCardCloseComplete);
			break;
		}
	}

	/// <summary>
	/// Raises the card close complete event.
	/// </summary>
	private void OnCardCloseComplete()
	{
		// The handle may be null; it runs once the card has finished closing.
		state = STATE.END;
		if(onCompleteDelegate != null)
		{
			onCompleteDelegate();
		}
	}
}
