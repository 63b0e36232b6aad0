/*
 * A quiz answer button that tracks whether it is selected and plays its press feedback through
 * iTween. PressButton shrinks the button to 0.7, and the setButtonColor callback then settles it
 * at 0.8. Selecting shows the glow cover, spawns a marker prefab as a child, and fades the border
 * from strong to faint orange, after which OnCompleteInSelectMark pulses that fade forever.
 * Deselecting destroys the marker and fades the border to transparent.
 */
using UnityEngine;

public class QSMultiAnswersItem : MonoBehaviour {
	[SerializeField]
	GameObject m_correctButtonCover;
	/// <summary>
	/// 正解かどうか
	/// </summary>
	[HideInInspector]
	public bool	isCorrect;
	/// <summary>
	/// 選択しているかどうか
	/// </summary>
	[HideInInspector]
	public bool isSelected;
	/// <summary>
	/// ID
	/// </summary>
	[HideInInspector]
	public int id;
	/// <summary>
	/// 選択している時に表示する光Obj
	/// </summary>
	[SerializeField]
	GameObject m_selectCover;
	/// <summary>
	/// ○×をいれるパネル
	/// </summary>
	GameObject mark;
	/// <summary>
	/// 枠
	/// </summary>
	[SerializeField]
	exSpriteBorder border;
	/// <summary>
	/// ボタンの色_Orange(from)
	/// </summary>
	public readonly Color COLOR_ORANGE_FROM = new Color(1.0f, 0.309f, 0.0f, 0.753f);
	/// <summary>
	/// ボタンの色_Orange(to)
	/// </summary>
	public readonly Color COLOR_ORANGE_TO = new Color(1.0f, 0.309f, 0.0f, 0.235f);
	/// <summary>
	/// ボタンの色_透明
	/// </summary>
	public readonly Color COLOR_INVISIBLE = new Color(0.0f, 0.0f, 0.0f, 0.0f);

	[HideInInspector]
	public bool isActive = true;

	/// <summary>
	/// One flag drives both covers, so they are always shown or hidden together.
	/// </summary>
	public void SetButtonCover(bool active){
		//○は最後に表示とのことなのではじめは非表示に。
		m_correctButtonCover.SetActive(active);
		//選択の光はデフォルト表示OFF
		m_selectCover.SetActive(active);
	}

	/// <summary>
	/// ボタンを押した時の挙動(押した時と押してない時で絵柄を少し変える)
	/// </summary>
	/// <param name="isSelect">If set to <c>true</c> is select.</param>
	public void PressButton(bool isSelect){
		//もし光Objが動いてたらとめとく
		iTween.Stop(m_selectCover);
		//押されたことを示すためのアニメーション
		iTween.ScaleTo(this.gameObject,iTween.Hash("x",0.7f,"y",0.7f,"time",0.05f,"easetype",iTween.EaseType.easeOutCubic,"oncomplete","setButtonColor","oncompletetarget",this.gameObject));
		// Setting the scale back to 1 undoes any scale left on the cover by an earlier tween.
		if(isSelect){
			//押した要素を目立たせる
			m_selectCover.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
			m_selectCover.SetActive(true);
			CreateMark();
			//チワワっぽいアニメーションを書かせる(T_T)
			iTween.ValueTo(m_selectCover,iTween.Hash("from",COLOR_ORANGE_FROM,"to",COLOR_ORANGE_TO,"time",0.05f,"easetype",iTween.EaseType.easeOutElastic,
			                "onupdate","UpdateButtonColor","onupdatetarget",this.gameObject,"oncomplete","OnCompleteInSelectMark","oncompletetarget",this.gameObject));
		}else{
			//選択した要素が非選択になったら光Objは消す
			GameObject.Destroy(mark);
			// The fade always starts from strong orange, whatever colour the border shows at that
			// moment.
			iTween.ValueTo(m_selectCover,iTween.Hash("from",COLOR_ORANGE_FROM,"to",COLOR_INVISIBLE,"time",0.05f,"easetype",iTween.EaseType.linear,
			                 "onupdate","UpdateButtonColor","onupdatetarget",this.gameObject));
		}
	}

	/// <summary>
	/// iTween calls this by its name string as the oncomplete of the 0.7 shrink, so renaming it
	/// breaks the callback. It only scales the button and sets no colour.
	/// </summary>
	void setButtonColor(){
		iTween.ScaleTo(this.gameObject,iTween.Hash("x",0.8f,"y",0.8f,"time",0.05f,"easetype",iTween.EaseType.easeOutCubic));
	}

	/// <summary>
	/// 押したときに発光アニメーションは用意できていないので、チワワっぽい表示にする。(T_T)
	/// </summary>
	void OnCompleteInSelectMark(){
		// No time is given, so iTween's default duration applies, and the ping-pong loop runs
		// until iTween.Stop in PressButton halts it.
		iTween.ValueTo(m_selectCover,iTween.Hash("from",COLOR_ORANGE_FROM,"to",COLOR_ORANGE_TO,"looptype",iTween.LoopType.pingPong,
		                "onupdate","UpdateButtonColor","onupdatetarget",this.gameObject,"ignoretimescale",true));
	}
	/// <summary>
	/// リセットボタン(ボタンを初期状態に戻す)
	/// </summary>
	public void ResetButton(){
		GameObject.Destroy(mark);
		m_selectCover.SetActive(false);
	}
	/// <summary>
	/// 枠の色の帰る
	/// </summary>
	/// <param name="color">Color.</param>
	private void UpdateButtonColor(Color color){
		// The tween runs on m_selectCover, but every value it produces is written to the border's
		// colour.
		border.color = color;
	}

	void CreateMark(){
		// Clearing the old marker first keeps repeated selections from stacking markers.
		if(mark != null){
			GameObject.Destroy(mark);
		}
		mark = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Quest/Quiz_LineMatch/QuizLine_Marker"));
		Transform trans = mark.transform;
		trans.parent = this.gameObject.transform;
		// Vector3.back moves the marker one unit along local negative z from the button's origin.
		trans.localPosition = Vector3.back;
	}
}
