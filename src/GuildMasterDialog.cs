/*
 * Shows an animated guild master dialog for a team. Setup parks the content offscreen and starts
 * downloading two images plus an optional daily effect bundle. Update waits until both downloads
 * report done, then applies the textures. It plays the bundle effect first when one loaded,
 * otherwise it goes straight to StartLeaderAction, which slides title, character and logo in and
 * grows the fractal background. The exit path runs OnOKButtonPressed, OnOutComplete and then
 * OnFractalOutComplete, linked by iTween "oncomplete" method-name strings, so renaming those
 * methods breaks the chain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GuildMasterDialog : MonoBehaviour
{
	/// <summary>
	/// Values are indices into m_downloadTextures and must follow the order of the paths array
	/// built in Setup.
	/// </summary>
	enum DownloadTex
	{
		GuildMaster,
		TeamLogo,
	}

	enum State
	{
		WaitDownload,
		Main
	}

	[SerializeField] private GameObject root;
	[SerializeField] private Renderer charaRenderer;
	[SerializeField] private Renderer logoRenderer;
	[SerializeField] private Renderer fractalBG;
	[SerializeField] private SysFontText titleText;
	[SerializeField] private SysFontText messageText;

	/// <summary>
	/// The from and to transforms supply start and end local positions; time, delay and ease go
	/// straight to iTween.MoveTo.
	/// </summary>
	[System.Serializable]
	private class TweenTrans
	{
		public Transform from;
		public Transform to;
		public float time;
		public float delay;
		public iTween.EaseType ease = iTween.EaseType.linear;
	}
	[SerializeField] private TweenTrans charaTween;
	[SerializeField] private TweenTrans logoTween;
	[SerializeField] private TweenTrans titleTween;

	[SerializeField] private exSprite teamLabelSprite;
	[SerializeField] private exSprite okButtonSprite;

	/// <summary>
	/// Seconds to wait after the daily bundle effect starts before the leader slides in.
	/// </summary>
	[SerializeField] private float dailyActOffset = 1.0f;

	[SerializeField] private ParticleSystem psAura;
	[SerializeField] private ParticleSystem psCross;
	[SerializeField] private ParticleSystem psStar;
	[SerializeField] private LayerMask effectLayer;

	// 内部
	State m_state = State.WaitDownload;
	/// <summary>
	/// Update leaves WaitDownload only when both flags are true; the bundle flag is also set when
	/// there is no bundle or it fails to load.
	/// </summary>
	bool m_isEndDownloadTex = false;
	bool m_isEndDownloadBundle = false;
	Vector3 m_fractalOrgScale;

	Texture2D[]		 m_downloadTextures = null;
	ResourceHolder	 m_downloadBundle;
	Object			 m_bundleRes;
	GameObject		 m_bundleObj;

	string			m_playVoice;

	System.Action m_onEnd;
	PvnOlyEvData.TeamInfo m_teamInfo;
	//--------------------------------------------
	public void Setup( System.Action onEnd )
	{
		PvnOlyEvData evData = GameManager.GetInstance().GetPvnOlyEvData();
		// With no event data, the flags stay false, so Update never leaves WaitDownload and
		// nothing is shown.
		if( evData == null )
			return;
		m_teamInfo = evData.teamInfo;

		if( messageText != null )
		{
			messageText.Text = evData.msg1;
		}

		if( okButtonSprite != null )
		{
			okButtonSprite.color = new Color(1,1,1,0);
		}
		if( root != null )
		{
			// Parks the content at x=2000 so it stays hidden until StartLeaderAction moves it back
			// to zero.
			root.transform.localPosition = new Vector3( 2000,0,0);
		}
		m_onEnd = onEnd;

		//Fractal.
		if( fractalBG != null && fractalBG.material != null )
		{
			Material mat = fractalBG.material;
			// Team color comes as integer channels; the dark color keeps the same RGB at alpha
			// 0.7.
			Color col1 = Utils.MakeColorByInt( m_teamInfo.color[0],m_teamInfo.color[1],m_teamInfo.color[2],255 );
			Color col2 = new Color( col1.r,col1.g,col1.b, 0.7f);
			mat.SetColor( "_Color", UnityEngine.Color.white );
			mat.SetColor( "_DarkColor", col2 );
			mat.SetFloat( "_TimeScale", 1.0f );
			m_fractalOrgScale = fractalBG.gameObject.transform.localScale;
			// The original scale is saved first so StartLeaderAction can grow the background back
			// to it from zero.
			fractalBG.gameObject.transform.localScale = UnityEngine.Vector3.zero;
		}


		m_isEndDownloadTex = false;
		// テクスチャDL.
		string[] paths = new string[] { PvnOlyUtils.GetGMPath(m_teamInfo.gmImg),
										PvnOlyUtils.GetTeamLogoPath(m_teamInfo.logoImg) };

		// The result code is ignored; texList is stored as returned and read by DownloadTex index
		// in Update.
		NetworkRequestManager.GetInstance().requestImagesByPath( paths, (int result, Texture2D[] texList) =>
		{
			m_downloadTextures = texList;
			m_isEndDownloadTex = true;
		}, 0, false );

		// デイリー.
		if( ! string.IsNullOrEmpty(evData.dailyEntryActAssetName) )
		{
			Dictionary<string, int> bundleMap = new Dictionary<string, int>();
			bundleMap.Add( evData.dailyEntryActAssetName, evData.dailyEntryActAssetVer );
			// The bundle map is keyed by the plain asset name, while the loaded list is looked up
			// under the "eact_" prefixed name.
			PvnOlyUtils.StartDownloadEffectActAssetBundle( bundleMap, new ResourceManager.DelegateComplete( (Dictionary<string, ResourceHolder> loadedResourceList) =>
			{
				string name = "eact_" + evData.dailyEntryActAssetName;
				try
				{
					// On a throw, m_bundleRes stays null, so Update takes the path without the
					// daily effect.
					PvnOlyUtils.ValidateAssetBundleWithException( name, loadedResourceList );
					// バンドル成功.
					m_downloadBundle = loadedResourceList[ name ];
					m_bundleRes = m_downloadBundle.Resource;
				}catch( System.Exception )
				{
					// バンドル失敗.
				}finally
				{
					// エラーでも続行.
					m_isEndDownloadBundle = true;
				}
			}));
		}else
		{
			m_isEndDownloadBundle = true;
		}


		// Particles are frozen at speed 0 until StartLeaderAction sets them to 1.
		SetParticleSpeed( 0.0f );

		m_state = State.WaitDownload;
	}


	//--------------------------------------------
	void Update()
	{
		switch( m_state )
		{
			case State.WaitDownload:
			{
				if( ! m_isEndDownloadTex)  return;
				if( ! m_isEndDownloadBundle) return;

				if( charaRenderer != null )
				{
					charaRenderer.gameObject.SetActive( true );
					// Assumes texList holds both textures in path order.
					charaRenderer.material.mainTexture = m_downloadTextures[(int)DownloadTex.GuildMaster];
				}
				if( logoRenderer != null )
				{
					logoRenderer.gameObject.SetActive( true );
					logoRenderer.material.mainTexture = m_downloadTextures[(int)DownloadTex.TeamLogo];
				}

				if( m_bundleRes != null )
				{
					StartCoroutine( StartDailyAction() );
				}else
				{
					StartLeaderAction();
				}

				m_state = State.Main;
			}
			break;
			case State.Main:
			{

			}
			break;
		}
	}

	//--------------------------------------------
	/// <summary>
	/// デイリー演出.バンドルぽん
	/// </summary>
	IEnumerator StartDailyAction()
	{
		// The effect is parented to this object at z -50, with render queue 4000 and effectLayer
		// applied recursively to its children.
		m_bundleObj = (GameObject)Object.Instantiate( m_bundleRes );
		Transform trans = m_bundleObj.transform;
		trans.parent = this.gameObject.transform;
		trans.localPosition = new Vector3( 0,0,-50.0f );
		OverrideRenderQueue renderQueueCtrl = m_bundleObj.AddComponent<OverrideRenderQueue>();
		renderQueueCtrl.IsRecursive = true;
		renderQueueCtrl.RenderQueue = 4000;

		OverrideLayer layerCtrl = m_bundleObj.AddComponent<OverrideLayer>();
		layerCtrl.IsRecursive = true;
		layerCtrl.Layer = effectLayer;

		AnimationBundleController ctrl = m_bundleObj.AddComponent<AnimationBundleController>();
		ctrl.Play(delegate () {
		});

		// 良い位置のときにゲームマスターだす.
		yield return new WaitForSeconds(dailyActOffset);

		// Runs after dailyActOffset seconds, so the leader appears while the effect is still
		// playing.
		StartLeaderAction();
	}

	//--------------------------------------------
	void StartLeaderAction()
	{
		if( root != null )
		{
			root.transform.localPosition = Vector3.zero;
		}

		SetParticleSpeed( 1.0f );
		if( teamLabelSprite != null )
		{
			teamLabelSprite.gameObject.transform.localPosition = titleTween.from.localPosition;
			iTween.MoveTo( teamLabelSprite.gameObject, iTween.Hash( "islocal",true, "position",titleTween.to.localPosition, "time",titleTween.time, "delay",titleTween.delay, "easetype",titleTween.ease ) );
		}


		if( charaRenderer != null )
		{
			charaRenderer.gameObject.transform.localPosition = charaTween.from.localPosition;
			iTween.MoveTo( charaRenderer.gameObject, iTween.Hash( "islocal",true, "position",charaTween.to.localPosition, "time",charaTween.time, "delay",charaTween.delay, "easetype",charaTween.ease ) );
		}

		if( logoRenderer != null )
		{
			logoRenderer.gameObject.transform.localPosition = logoTween.from.localPosition;
			// Only the logo tween has an oncomplete, so OnEndDialogIn runs once, after the logo
			// lands; without a logoRenderer it never runs.
			iTween.MoveTo( logoRenderer.gameObject, iTween.Hash( "islocal",true, "position",logoTween.to.localPosition, "time",logoTween.time, "delay",logoTween.delay, "easetype",logoTween.ease, "oncompletetarget",this.gameObject, "oncomplete","OnEndDialogIn" ) );
		}


		if( fractalBG != null )
		{
			// Stops any running tweens on the background so the new scale tweens start from the
			// reset scale.
			iTween.Stop( fractalBG.gameObject );
			fractalBG.gameObject.transform.localScale = new Vector3( 0,0,1 );
			// First 0.2s: widen to the original x at a thin 0.1 height; then, after a 0.2s delay,
			// open y to the original over 0.3s, 0.5s in total.
			iTween.ScaleTo( fractalBG.gameObject, iTween.Hash( "islocal",true, "x",m_fractalOrgScale.x, "y",0.1f, "time",0.2f, "easetype",iTween.EaseType.linear ) );
			iTween.ScaleTo( fractalBG.gameObject, iTween.Hash( "islocal",true, "y",m_fractalOrgScale.y, "time",0.3f, "delay",0.2f, "easetype",iTween.EaseType.easeOutQuad ) );
		}
	}

	//--------------------------------------------
	void OnDestroy()
	{

	}

	//--------------------------------------------
	void OnEndDialogIn()
	{
		PvnOlyUtils.PlayGuildMasterVoice( m_teamInfo, PvnOlyConsts.VOICE_KEYS.START);
		// Fades the OK button from the alpha 0 set in Setup to opaque over 0.5s.
		iTween.ColorTo( okButtonSprite.gameObject, Color.white, 0.5f );
	}

	//--------------------------------------------
	void OnOKButtonPressed()
	{
		// バンドル削除.
		if( m_bundleObj != null )
		{
			// Reparents the effect under root so it slides out with the rest of the dialog.
			m_bundleObj.transform.parent = root.transform;
		}

		// Root slides to x=-1000 in 0.4s, then OnOutComplete runs.
		iTween.MoveTo( root, iTween.Hash( "position",new Vector3(-1000,0,0), "islocal",true, "time",0.4f, "easetype",iTween.EaseType.easeInCirc, "oncompletetarget",this.gameObject, "oncomplete","OnOutComplete" ) );

		Color endCol = new Color(1,1,1,0);
		iTween.ColorTo( okButtonSprite.gameObject, endCol, 0.3f );
	}

	//--------------------------------------------
	void OnOutComplete()
	{
		if( fractalBG != null )
		{
			iTween.Stop( fractalBG.gameObject );
			// Collapses the background height to 0; without a background the teardown is called
			// directly so it still happens.
			iTween.ScaleTo( fractalBG.gameObject, iTween.Hash( "islocal",true, "y",0.0f, "time",0.3f, "easetype",iTween.EaseType.easeOutQuart ,"oncompletetarget",this.gameObject, "oncomplete","OnFractalOutComplete"  ) );
		}else
		{
			OnFractalOutComplete();
		}
	}
	void OnFractalOutComplete()
	{
		// 画像DLキャンセル.
		NetworkRequestManager.GetInstance().cancelImageByPathSuccessively();

		Utils.DestroyTexture( ref m_downloadTextures ); 
		// Unity destroys the object at the end of the frame, so the cleanup and callback below
		// still run.
		Destroy( this.gameObject );

		// バンドル参照削除.
		m_bundleRes = null;
		if( m_downloadBundle != null )
		{
			m_downloadBundle.Dispose();
			m_downloadBundle = null;
		}

		if (m_onEnd != null)
		{
			// Invoked last, after textures and bundle are released.
			m_onEnd();
		}
	}

	//--------------------------------------------
	void SetParticleSpeed( float speed )
	{
		if( psAura != null )
		{
			psAura.playbackSpeed = speed;
		}
		if( psCross != null )
		{
			psCross.playbackSpeed = speed;
		}
		if( psStar != null )
		{
			psStar.playbackSpeed = speed;
		}
	}

}
