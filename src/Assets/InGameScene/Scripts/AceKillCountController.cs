/*
 * Shows a banner for one quest's ace enemy, with its kill count, nickname and name, enemy icon and
 * medal. Initialize hides the frame and labels, gathers the banner image path and each quest's
 * enemy and medal image paths, and downloads them in one request into a texture cache keyed by
 * path. When the download finishes, it applies the banner texture and calls the completion
 * callback. PrepareOpen depends on that cache: it refreshes the banner for a quest id, then either
 * shows the frame at zero height and tweens it open, or tweens it closed. Cached textures are
 * destroyed by ReleaseResource, which runs on destroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AceKillCountController : MonoBehaviour
{
	[SerializeField] private GameObject m_frameRoot = null;

	[SerializeField] private Renderer m_bgRenderer = null;
	[SerializeField] private Renderer m_iconRenderer = null;

	[SerializeField] private GameObject m_killLabel = null;
	[SerializeField] private GameObject m_noKillLabel = null;

	[SerializeField] private exSpriteFont m_killCount = null;

	[SerializeField] private SysFontText m_nickName = null;
	[SerializeField] private SysFontText m_name = null;

	[SerializeField] private Renderer m_medalRenderer = null;

	private AceKillCountData m_aceKillCountData = null;

	/// <summary>
	/// Keyed by image path. DownloadImageRequest fills it, GetTextureFromCache reads it, and
	/// ReleaseResource destroys its textures.
	/// </summary>
	private Dictionary<string, Texture2D> m_textureCache = new Dictionary<string, Texture2D>();

	public void Initialize(AceKillCountData data, Action<bool> cameraSetActiveAction, Action onCompleteDownloadProc)
	{
		m_frameRoot.SetActive( false );

		m_aceKillCountData = data;

		m_killLabel.SetActive(false);
		m_noKillLabel.SetActive(false);
		m_killCount.gameObject.SetActive(false);
		m_nickName.gameObject.SetActive(false);
		m_name.gameObject.SetActive(false);

		List<string> downloadImagePathList = new List<string>();

		// The banner path is optional, and medal paths are added only when set. Each quest's enemy
		// image path is added without a check.
		if( !string.IsNullOrEmpty(m_aceKillCountData.bannerImagePath) ){
			downloadImagePathList.Add(m_aceKillCountData.bannerImagePath);
		}

		for(int i = 0,max = m_aceKillCountData.questInfos.Count; i < max; i++){
			downloadImagePathList.Add(m_aceKillCountData.questInfos[i].rEnemyImg);

			if( !string.IsNullOrEmpty(m_aceKillCountData.questInfos[i].medalImg )){
				downloadImagePathList.Add(m_aceKillCountData.questInfos[i].medalImg);
			}
		}

		// Runs only after every requested image is cached. With an empty list it runs at once, and
		// SetTexture then finds nothing and hides the banner renderer.
		DownloadImageRequest(downloadImagePathList, (Action)delegate(){
			SetTexture( m_aceKillCountData.bannerImagePath, ref m_bgRenderer );

			onCompleteDownloadProc();
		});
	}

	/// <summary>
	/// IDに対応する画像と下の
	/// </summary>
	/// <param name="id">Identifier.</param>
	private void RefreshBanner(int id)
	{
		m_killLabel.SetActive(false);
		m_noKillLabel.SetActive(false);
		m_killCount.gameObject.SetActive(false);
		m_nickName.gameObject.SetActive(false);
		m_name.gameObject.SetActive(false);

		m_iconRenderer.gameObject.SetActive(false);
		m_medalRenderer.gameObject.SetActive(false);

		// Linear search for the first quest info with a matching id. With no match everything
		// stays hidden, icon and medal included.
		AceKillCountData.QuestInfo tmp = null;
		for( int i = 0, max = m_aceKillCountData.questInfos.Count; i < max; i++)
		{
			AceKillCountData.QuestInfo data = m_aceKillCountData.questInfos[i];

			if( data.id == id ){
				tmp = data;
				break;
			}
		}

		if( tmp == null ){
			return;
		}

		// Both are switched on here, but SetTexture hides any renderer whose path is empty or not
		// cached again, such as a quest without a medal image.
		m_iconRenderer.gameObject.SetActive(true);
		m_medalRenderer.gameObject.SetActive(true);
		SetTexture(tmp.rEnemyImg, ref m_iconRenderer);
		SetTexture(tmp.medalImg, ref m_medalRenderer);

		int killNum = tmp.crushNum;
		// A count of zero or below shows the no-kill label and the GameString text in the name
		// slot, with the nickname cleared and hidden. Any positive count shows the count, nickname
		// and name.
		if( killNum <= 0 ){
			m_killLabel.SetActive(false);
			m_noKillLabel.SetActive(true);
			m_killCount.gameObject.SetActive(false);

			m_nickName.Text = string.Empty;
			m_name.Text = GameString.GetString("EVENT_AIRPIRATES_SECRET_NAME");

			m_nickName.gameObject.SetActive(false);
			m_name.gameObject.SetActive(true);
		}else{
			m_killLabel.SetActive(true);
			m_noKillLabel.SetActive(false);
			m_killCount.gameObject.SetActive(true);
			m_killCount.text = killNum.ToString();
			m_killCount.Commit();

			m_nickName.Text = tmp.nickName;
			m_name.Text = tmp.name;

			m_nickName.gameObject.SetActive(true);
			m_name.gameObject.SetActive(true);
		}
	}

	public void PrepareOpen(bool isOpen, int id)
	{
		// バナーのリフレッシュ
		RefreshBanner( id );

		// Restores the root scale before opening or closing, so only the frame's y scale animates.
		gameObject.transform.localScale = Vector3.one;

		if( isOpen ){
			// バナーを開ける
			m_frameRoot.SetActive(isOpen);
			// Starts the frame flattened to y scale 0, so Open grows it to 1 over 0.3 seconds.
			m_frameRoot.transform.localScale = new Vector3(1.0f,0.0f,1.0f);

			// 開ける
			Open();
		}else{
			// バナーを閉じる
			Close ();
		}
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Open()
	{
		// 開くアニメーション
		iTween.ScaleTo(m_frameRoot, 
			iTween.Hash ("y", 1.0f, "islocal", true,
				"easetype", iTween.EaseType.easeInOutQuad, 
				"time", 0.3f));
	}

	/// <summary>
	/// 閉じる.
	/// </summary>
	public void Close()
	{
		// 閉じるアニメーション
		iTween.ScaleTo(m_frameRoot, 
			iTween.Hash ("y", 0.0f, "islocal", true, 
				"easetype", iTween.EaseType.easeInOutQuad,
				"time", 0.3f));
	}

	private void SetTexture(string key, ref Renderer renderer){
		Texture2D texture = null;
		GetTextureFromCache(key, ref texture);
		renderer.material.mainTexture = texture;

		// 初期化時に画像が空の場合は消す
		if( texture == null ){
			// Hidden rather than left showing an empty material. A later RefreshBanner reactivates
			// icon and medal before calling this.
			renderer.gameObject.SetActive(false);
		}
	}

	public void DownloadImageRequest( List<string> pathList, Action onEnd )
	{
		// An empty or null list skips the network and calls onEnd directly.
		if( pathList != null && pathList.Count > 0 ){
			NetworkRequestManager.GetInstance().requestImagesByPath( pathList, delegate( int result, Texture2D[] textures ) {
				// On a negative result or a texture count that differs from the path count, the
				// scene changes to FATAL and onEnd is never called.
				if( result < 0 ){
					// 画像リクエストに失敗した場合はタイトルへ戻す
					GameManager.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
					return;
				}
				if( pathList.Count != textures.Length ){
					// 画像リクエストに失敗した場合はタイトルへ戻す
					GameManager.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
					return;
				}

				// Textures pair with paths by index. A path listed twice keeps the last texture.
				for( int i = 0; i < pathList.Count; i++ ){
					textures[i].wrapMode = TextureWrapMode.Clamp;
					m_textureCache[ pathList[i] ] = textures[i];
				}

				if( onEnd != null ){
					onEnd(); 
				}
			} );
		}else if( onEnd != null ){
			onEnd(); 
		}
	}

	public bool GetTextureFromCache( string _key, ref Texture2D tex )
	{
		// A null or empty key gives a null texture and false, the same as a missing key.
		if( string.IsNullOrEmpty( _key ) ) { tex = null; return false; }

		if( m_textureCache.ContainsKey( _key ) ){
			tex = m_textureCache[ _key ];
			return true;
		}

		tex = null;
		return false;
	}

	public void ReleaseResource()
	{
		// After the textures are destroyed the cache is set to null, so a second call does
		// nothing.
		if( m_textureCache != null && m_textureCache.Count > 0 ){
			Utils.DestroyTexture( ref m_textureCache );
			m_textureCache = null;
		}
	}

	void OnDestroy()
	{
		ReleaseResource();
	}
}
