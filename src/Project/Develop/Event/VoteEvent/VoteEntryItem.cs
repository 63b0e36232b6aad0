/*
 * Fills one vote entry's card from ranking, entry and vote data, and keeps the card hidden until
 * the entry's standing image has downloaded. Pressing the vote button disables it and opens a
 * VoteDialog under VoteManager. The dialog's close callback, OnCloseDialog, decides whether the
 * button comes back and updates the user's vote count. OnMove raises a flag that makes the next
 * vote press be ignored once. Tap voices are rate-limited by a flag that a coroutine restores
 * after one second. The flag starts off when the current contest id is 2.
 */
using UnityEngine;
using System.Collections;

public class VoteEntryItem : MonoBehaviour {
	
	const string ENTRY_NO = "エントリーNo.";
	const string MR_CHROMAG_BG_NAME = "entry_win_mr";
	const string MS_CHROMAG_BG_NAME = "entry_win_mis";

	#region Field

	[SerializeField] GameObject m_RootObject;//アイテムのルートオブジェクト
	
	[SerializeField] GameObject m_CharaObj;//立ち絵のオブジェクト
    [SerializeField] Animation m_CharaTapAnim;//立ち絵キャラが触れられた時のアニメーション
	
	[SerializeField] EX2D_Button m_VoteButton;//「にする」ボタン
	
	[SerializeField] exSprite m_BG_Left;//ランキングの背景（左）
	[SerializeField] exSprite m_BG_Right;//ランキングの背景（右）
	
	[SerializeField] exSpriteFont m_entryId;//エントリーIDのテキスト
	[SerializeField] exSpriteFont m_characterName;//キャラ名のテキスト
	
	[SerializeField] exSpriteFont m_TotalAllUserVotedPoint;//得票数テキスト
	[SerializeField] exSpriteFont m_TotalVotedPoint;//ユーザの得票数テキスト
	[SerializeField] exSpriteFont m_EntryNo;//エントリーNoテキスト
	
	[SerializeField] GameObject m_altButtonTarget;
    #endregion
	
	#region Property
	VoteEvData.RankingInfo m_RankInfo;
	VoteEvData.EntryInfo m_EntryInfo;
	VoteEvData.VoteInfo m_voteInfo;
	
	Texture2D m_tex;
    bool m_IsEnablePlaySound;
    bool m_isMove;

	#endregion

	public void Initialize(VoteEvData.RankingInfo _rank, VoteEvData.EntryInfo _entry, VoteEvData.VoteInfo _voteInfo)
	{
		// The root is revealed only by OnRequestTextureComplete once the image is applied.
		m_RootObject.SetActive(false);
		
		m_RankInfo = _rank;
		m_EntryInfo = _entry;
		m_voteInfo = _voteInfo;
		
		m_characterName.text = _entry.name;
		AdjustNameTextScale();
		
		// D2 pads to at least two digits, so entry 5 shows "05" and entry 123 shows "123".
		m_EntryNo.text = ENTRY_NO + string.Format("{0:D2}", _entry.entryNo);
		
		// With no ranking info, the count texts and backgrounds keep whatever they already show.
		if(m_RankInfo != null)
		{
			m_TotalAllUserVotedPoint.text = _rank.totalVoteCount.ToString();
			m_TotalVotedPoint.text = _rank.userVoteCount.ToString();
			
			// ランキングによって背景を差し替える
			if(_rank.rankingId == 2)
			{
				Utils.ReplaceSpriteByName(m_BG_Left,MR_CHROMAG_BG_NAME,false,true);
				Utils.ReplaceSpriteByName(m_BG_Right,MR_CHROMAG_BG_NAME,false,true);
			}
			else
			{
				Utils.ReplaceSpriteByName(m_BG_Left,MS_CHROMAG_BG_NAME,false,true);
				Utils.ReplaceSpriteByName(m_BG_Right,MS_CHROMAG_BG_NAME,false,true);
			}
		}
		
		// 立ち絵を差し替える
		System.Collections.Generic.List<string> urls = new System.Collections.Generic.List<string>();
		urls.Add(VoteUtils.GetEntryImgPath(m_EntryInfo.entryImg));
		// Requests the single image path; the result arrives in OnRequestTextureComplete.
		NetworkRequestManager.GetInstance().requestImagesByPath(urls.ToArray(),OnRequestTextureComplete,1,false);

        m_IsEnablePlaySound = true;

        // For contest id 2 the flag stays false, so PlayTapSound returns at once for every tap.
        if (EL_Singleton<GameManager>.GetInstance().VoteEvData.contestInfo.id == 2)
        {
            m_IsEnablePlaySound = false;
        }
	}
	
	void OnRequestTextureComplete(int result, Texture2D[] texArray)
	{
        // The result code is not checked. The card is shown only when exactly one texture came
        // back and the character object still exists.
        if (texArray.Length != 1 || m_CharaObj == null)
        {
            return;
        }
		m_tex = texArray[0];
		m_CharaObj.renderer.material.mainTexture = m_tex;
		m_RootObject.SetActive(true);
	}
	
	void OnDestroy(){
		gameObject.SetActive(false);
		// Passes the downloaded texture by reference to Utils.DestroyTexture when the item is
		// destroyed.
		Utils.DestroyTexture (ref m_tex);
	}

	#region イベントハンドリング
	/// <summary>
	/// 「ここにする」がタップされた
	/// </summary>
	private void OnPressedVoteButton(EX2D_Button button)
	{
        // A press that follows an OnMove call is swallowed and clears the flag, so only the next
        // press opens the dialog.
        if (m_isMove)
        {
            m_isMove = false;
            return;
        }
		// The button stays disabled until OnCloseDialog receives -1.
		SwitchActivateVoteButton(false);
        EL_Singleton<SoundManager>.I.PlaySE(SoundManager.SE.Decide, -1, false, false, false, OneShotSE.SE_TYPE.NORMAL);
		GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Event/Vote/VoteDialog"));
		VoteDialog dialog = obj.GetComponent<VoteDialog>();
		Transform t = obj.transform;
		t.parent = EL_Singleton<VoteManager>.GetInstance().transform;
		// Parents the dialog under VoteManager at local z -100.
		t.localPosition = Vector3.back * 100;
		
		System.Action<int> showVotedCountHandler = new System.Action<int>(OnCloseDialog);
		dialog.Initialize(m_RankInfo,m_EntryInfo,m_voteInfo,showVotedCountHandler);
	}

    private void OnMove(Vector3 pos)
    {
        m_isMove = true;
    }

	/// <summary>
	/// ダイアログが閉じられた
	/// </summary>
	/// <param name="pt">テキストに反映する「得票数-1」加算後の数値．tがマイナスだった場合は返事無し(-1)</param>
	private void OnCloseDialog(int pt)
	{
		// -1 re-enables the button and leaves the count text, because UpdateTotalVotedPoint
		// ignores negatives. A value such as 12 keeps the button disabled and shows "12".
		bool enabled = (pt == -1);
		SwitchActivateVoteButton(enabled);
		UpdateTotalVotedPoint(pt);
	}

	#endregion

	private void PlayTapSound()
	{
        if (!m_IsEnablePlaySound)
        {
            return;
        }
        // Acts as a lock: taps arriving before PlayVoice restores the flag one second later are
        // ignored.
        m_IsEnablePlaySound = false;
        StartCoroutine(PlayVoice());
	}

    private IEnumerator PlayVoice()
    {
		EL_Singleton<SoundManager>.GetInstance().StopVoice(SoundManager.VOICE_PRIORITY.UNKNOWN);
		VoteUtils.PlayEntryVoice(m_EntryInfo,VoteConsts.VOICE_KEYS.TAP_01);
		
		// Stop rewinds the tap animation, so each tap replays it from the start.
		m_CharaTapAnim.Stop();
        m_CharaTapAnim.Play();
        yield return new WaitForSeconds(1f);
        m_IsEnablePlaySound = true;
    }
	
	/// <summary>
	/// 「にする」ボタンの無効化／有効化 
	/// </summary>
	/// <param name="_enabled">If set to <c>true</c> enabled.</param>
	public void SwitchActivateVoteButton(bool _enabled)
	{
		m_VoteButton.ButtonEnable = _enabled;
		// The greyed-out half-brightness tint marks the disabled state.
		m_VoteButton.GetComponent<exSprite>().color = _enabled ? Color.white : new Color(0.5f,0.5f,0.5f);
	}
	
	/// <summary>
	/// 代替キャラのにするボタンだけ活性化する
	/// </summary>
	/// <param name="ansCharaId">エントリーID</param>
	public void ActiveAltVoteButton(int ansCharaId)
	{
		// Does nothing without entry data or for ids of 0 or below. Otherwise it hides the normal
		// vote button and shows the alternate target only when the entry id matches.
		if(m_EntryInfo == null)
		{
			return;
		}
		
		if(ansCharaId <= 0)
		{
			return;
		}
		
		if(m_VoteButton.gameObject.activeSelf)
		{
			m_VoteButton.gameObject.SetActive(false);
		}
		
		if(m_EntryInfo.id == ansCharaId)
		{
			m_altButtonTarget.SetActive(true);
		}
	}
	
	/// <summary>
	/// 自身の得票数テキストを更新する
	/// </summary>
	/// <param name="_pt">念の為値が入っているか判定．マイナスだった場合は     何もしない</param>
	public void UpdateTotalVotedPoint(int _pt)
	{
		if(_pt < 0)
		{
			return;
		}
		
		m_TotalVotedPoint.text = _pt.ToString();
	}
	
	/// <summary>
	/// このアイテムに投票済みか判定する
	/// </summary>
	/// <returns>The voted.</returns>
	public bool IsVoted(int voteCharaId)
	{
		// Reads m_EntryInfo.id, so Initialize must have run before this is called.
		bool ret = false;
		if(m_EntryInfo.id == voteCharaId)
		{
			// 同じだったら投票済み
			ret = true;
		}
		return ret;
	}
	
	private void AdjustNameTextScale()
	{
		if(m_characterName == null)
		{
			return;
		}
		
		// A 10-character name is drawn at 0.35 scale; a name of 9 characters or fewer keeps its
		// current scale.
		if(m_characterName.text.Length > 9)
		{
			// 指定文字数以上だったら縮小する
			m_characterName.scale = new Vector2(0.35f,0.35f);
		}
	}
}
