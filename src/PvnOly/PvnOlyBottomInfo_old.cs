/*
 * Drives a bottom info bar with a left team panel and a right personal panel. Initialize records
 * each panel root's current local position as its shown target. It also computes hidden targets
 * off the left and right edges. SetInfo fills the exSpriteFont labels and starts an asynchronous
 * character image load. In and Out slide both roots with iTween, and m_state tracks the result
 * through string-named completion callbacks. Initialize must run before any In, Out or SetInfo
 * call that hides the bar, otherwise every target is still Vector3.zero.
 */
using UnityEngine;

public class PvnOlyBottomInfo_old : MonoBehaviour {

	[System.Serializable]
	private class LeftMenu {
		public GameObject	root		= null;
		public GameObject	team		= null;
		public GameObject	teamRank	= null;
		public GameObject	medal		= null;
	}

	[System.Serializable]
	private class RightMenu {


		public GameObject	root		= null;
		public GameObject	rank		= null;
		public GameObject	point		= null;
		public GameObject	medal		= null;
		public MeshRenderer	charaRenderer = null;
	}

	public class LeftMenuInfo {
		public string		teamName		= null;
		public int			teamRank		= 0;
		/// <summary>
		/// CreateMedalText formats only three-element arrays, shown in order after "G:", "S:" and
		/// "B:".
		/// </summary>
		public uint[]		medalCounts		= new uint[3];
	}
	public class RightMenuInfo {
		public long			rank		= 0;
		public long			point		= 0;
		public string		gmImgName	= null;
		public uint[]		medalCounts	= new uint[3];
	}

	/// <summary>
	/// None is the initial value. Moving is set while tweens run, and In or Out is set only by the
	/// tween-end callbacks or by an immediate move.
	/// </summary>
	public enum State {
		None,
		In,
		Moving,
		Out,
	}
	
	private State m_state;
	
	[SerializeField]
	private LeftMenu m_leftMenu;
	[SerializeField]
	private RightMenu m_rightMenu;

	private ResizeCamera m_resizeCamera;
	
	[SerializeField]
	private float m_inSec = 0.5f;
	[SerializeField]
	private float m_outSec = 0.5f;

	private Vector3 m_inTargetL = Vector3.zero;
	private Vector3 m_inTargetR = Vector3.zero;
	private Vector3 m_outTargetL = Vector3.zero;
	private Vector3 m_outTargetR = Vector3.zero;

	// 初期化
	public void Initialize() {
		// The shown targets are whatever positions the roots hold at this moment, so the panels
		// must be in their shown layout when Initialize runs.
		this.m_inTargetL = this.m_leftMenu.root.transform.localPosition;
		this.m_inTargetR = this.m_rightMenu.root.transform.localPosition;
		
		this.m_outTargetL = this.m_leftMenu.root.transform.localPosition;
		// Only x changes, and y and z are kept. If a ResizeCamera is found, ±Screen.width is
		// replaced by half its width; for example, a width of 1280 gives -640 and 640.
		this.m_outTargetL.x = -Screen.width;
		this.m_outTargetR = this.m_rightMenu.root.transform.localPosition;
		this.m_outTargetR.x = Screen.width;
		
		GameObject cameraObj = GameObject.Find("UICameraDialog");
		if( cameraObj != null ) {
			this.m_resizeCamera = cameraObj.GetComponent<ResizeCamera>();
			if( this.m_resizeCamera != null ) {
				this.m_outTargetL.x = -this.m_resizeCamera.GetWidth()*0.5f;
				this.m_outTargetR.x = this.m_resizeCamera.GetWidth()*0.5f;
			}
		}
	}
	
	/// 情報セットアップ.
	public void SetInfo(LeftMenuInfo leftInfo, RightMenuInfo rightInfo, bool isDefaultOut) {
		this.SetupLeftMenu(leftInfo);
		this.SetupRightMenu(rightInfo);

		// Hides the bar instantly with no tween, after the labels are filled.
		if (isDefaultOut) {
			this.Out(true);
		}
	}

	/// 左メニューセットアップ.
	private void SetupLeftMenu(LeftMenuInfo info) {
		// A null info leaves every left label unchanged. Each missing child object or exSpriteFont
		// is skipped on its own.
		if (info == null) {
			return;
		}

		if (this.m_leftMenu.team != null) {
			exSpriteFont comp = this.m_leftMenu.team.GetComponent<exSpriteFont>();
			if (comp != null) {
				comp.text = info.teamName;
				comp.Commit();
			}
		}
		if (this.m_leftMenu.teamRank != null) {
			exSpriteFont comp = this.m_leftMenu.teamRank.GetComponent<exSpriteFont>();
			if (comp != null) {
				// For example, a teamRank of 3 is shown as "3位".
				comp.text = string.Format("{0}位", info.teamRank);
				comp.Commit();
			}
		}
		if (this.m_leftMenu.medal != null) {
			exSpriteFont comp = this.m_leftMenu.medal.GetComponent<exSpriteFont>();
			if (comp != null) {
				comp.text = CreateMedalText(info.medalCounts);
				comp.Commit();
			}
		}
	}
	/// 右メニューセットアップ.
	private void SetupRightMenu(RightMenuInfo info) {
		if (info == null) {
			return;
		}

		// Unlike the left menu, a missing right root skips every label and the image load.
		if( this.m_rightMenu.root == null ) {
			return;
		}
		
		if (this.m_rightMenu.rank != null) {
			exSpriteFont comp = this.m_rightMenu.rank.GetComponent<exSpriteFont>();
			if (comp != null) {
				comp.text = string.Format("{0}位", info.rank);
				comp.Commit();
			}
		}
		if (this.m_rightMenu.point != null) {
			exSpriteFont comp = this.m_rightMenu.point.GetComponent<exSpriteFont>();
			if (comp != null) {
				comp.text = string.Format("{0}pts", info.point);
				comp.Commit();
			}
		}
		if (this.m_rightMenu.medal != null) {
			exSpriteFont comp = this.m_rightMenu.medal.GetComponent<exSpriteFont>();
			if (comp != null) {
				comp.text = CreateMedalText(info.medalCounts);
				comp.Commit();
			}
		}
		if( this.m_rightMenu.charaRenderer != null ) {
			//画像取得してセットする
			string[] npcImgList = new string[]{
				Utils.GetNpcPath(info.gmImgName)
			};
			// The texture is applied asynchronously, only when the result is non-negative and at
			// least one texture was returned.
			NetworkRequestManager.GetInstance().requestImagesByPath( npcImgList, delegate(int result, Texture2D[] texList) {
				if( result >= 0 ) {	// 画像取得成功
					if( texList.Length > 0 ) {
						this.m_rightMenu.charaRenderer.material.mainTexture = texList[0];
					}
				} });
		}
	}

	private string CreateMedalText(uint[] medalCounts) {
		// For example, {2,1,0} gives "G:2 S:1 B:0", while any other length gives an empty label.
		if (medalCounts.Length != 3) {
			return string.Empty;
		}
		return string.Format("G:{0} S:{1} B:{2}", medalCounts[0], medalCounts[1], medalCounts[2]);
	}

	public void Out(bool isImmediate=false)
	{
		// An immediate move skips the state check and tweens, and sets Out directly.
		if( isImmediate ) {
			this.m_leftMenu.root.transform.localPosition = this.m_outTargetL;
			this.m_rightMenu.root.transform.localPosition = this.m_outTargetR;
			
			this.OnEndOut();
			return;
		}
		
		// Only an already hidden bar is skipped. A call while Moving starts new tweens toward the
		// hidden targets.
		if( this.m_state == State.Out ) {
			//すでに隠れている
			return;
		}
		
		// Each of the two tweens calls OnEndOut on this object when it finishes, and both calls
		// set the same state.
		iTween.MoveTo(this.m_leftMenu.root, iTween.Hash(
			"position", this.m_outTargetL,
			"islocal", true,
			"time",this.m_outSec,
			"easetype",iTween.EaseType.easeOutCirc,
			"oncomplete","OnEndOut",
			"oncompletetarget",gameObject));
		
		iTween.MoveTo(this.m_rightMenu.root, iTween.Hash(
			"position", this.m_outTargetR,
			"islocal", true,
			"time",this.m_outSec,
			"easetype",iTween.EaseType.easeOutCirc,
			"oncomplete","OnEndOut",
			"oncompletetarget",gameObject));
		
		this.m_state = State.Moving;
	}
	
	public void In(bool isImmediate=false)
	{
		if( isImmediate ) {
			this.m_leftMenu.root.transform.localPosition = this.m_inTargetL;
			this.m_rightMenu.root.transform.localPosition = this.m_inTargetR;
			this.OnEndIn();
			return;
		}
		
		if( this.m_state == State.In ) {
			//すでに表示されている
			return;
		}

		// The show tweens use m_inSec with a bounce ease, while hiding uses m_outSec with a
		// circular ease.
		iTween.MoveTo(this.m_leftMenu.root, iTween.Hash(
			"position", this.m_inTargetL,
			"islocal", true,
			"time",this.m_inSec,
			"easetype",iTween.EaseType.easeOutBounce,
			"oncomplete","OnEndIn",
			"oncompletetarget",gameObject));

		iTween.MoveTo(this.m_rightMenu.root, iTween.Hash(
			"position", this.m_inTargetR,
			"islocal", true,
			"time",this.m_inSec,
			"easetype",iTween.EaseType.easeOutBounce,
			"oncomplete","OnEndIn",
			"oncompletetarget",gameObject));

		this.m_state = State.Moving;
	}

	/// <summary>
	/// iTween finds this method by its name string, so renaming it breaks the state update after a
	/// tween.
	/// </summary>
	private void OnEndOut()
	{
		this.m_state = State.Out;
	}
	
	private void OnEndIn()
	{
		this.m_state = State.In;
	}
}
