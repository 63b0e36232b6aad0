/*
 * An area manager that swaps the default map background for a prefab from GameManager's area
 * background resource holder, driven through an AreaBundleController, and caches downloaded
 * textures by path. Once the controller exists, it handles effects, background position and the
 * first-view opening animation. With no controller these calls do nothing, and
 * IsEnableFirstViewAnimation returns false. OnDestroy destroys the controller's object and every
 * cached texture.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AssetBundleAreaManager : AreaManager
{
	#region fields
	/// <summary>
	/// Stays null until SetDefaultBackground instantiates the background resource.
	/// </summary>
	protected AreaBundleController m_bundleCtrl;

	/// <summary>
	/// Keyed by request path; ImageDownloadRequest fills it and OnDestroy empties it.
	/// </summary>
	protected Dictionary< string, Texture2D > m_textureCache = new Dictionary< string, Texture2D >();
	#endregion

	#region implements of MonoBehaviour
	protected override void Initialize() {
		base.Initialize();
	}
	#endregion

	#region implements of AreaManager
	public override void Init( AreaData areaData, Action onEndInit ) {
		base.Init( areaData, onEndInit );
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		if( m_bundleCtrl != null ) {
			GameObject.Destroy( m_bundleCtrl.gameObject );
			m_bundleCtrl = null;
		}

		if( ( null != m_textureCache ) && ( 0 < m_textureCache.Count ) ) {
			// Textures are copied to a list for Utils.DestroyTexture before the dictionary is
			// cleared.
			List< Texture2D > removeList = new List< Texture2D >( m_textureCache.Values );

			Utils.DestroyTexture( ref removeList );

			m_textureCache.Clear();
		}
	}

	public override void SetDefaultBackground() {
		var resource = EL_Singleton<GameManager>.GetInstance().GetResourceHolderAreaBG();
		if( resource != null ) {
			// The built-in map is hidden whenever the resource exists, but the prefab is only
			// instantiated when no controller exists, so repeated calls don't stack copies.
			BG_map.SetActive( false );
			if( m_bundleCtrl == null ) {
				var go = Instantiate( resource.Resource ) as GameObject;
				if( go != null ) {
					m_bundleCtrl = go.AddComponent< AreaBundleController >();
					var trans = go.transform;
					trans.parent = BG.transform;
					trans.localPosition = Vector3.zero;
					trans.localScale = Vector3.one;
				}
			}
		} else {
			// In the event that failed to obtain the resource.
			base.SetDefaultBackground();
		}

	}
	
	// Toggle/Disable effects (background, etc.).
	public override void SetEffectEnable( bool enable ) {
		if( m_bundleCtrl == null ) {
			return;
		}
		m_bundleCtrl.SetEffectActive( enable );
		m_bundleCtrl.SetEffectActiveByProgress();
	}

	public override void BundleSetBGLocalPosition() {
		if( m_bundleCtrl == null ) {
			return;
		}
		m_bundleCtrl.SetInitBGPosition();
	}

	public bool TextureIsDownloaded( string _key ) {

		// Null or empty keys count as not downloaded.
		if( string.IsNullOrEmpty( _key ) ) {
			return false;
		}

		return m_textureCache.ContainsKey( _key );
	}

	public bool GetTextureFromCache( string _key, ref Texture2D tex ) {

		if( !string.IsNullOrEmpty( _key ) && ( m_textureCache.ContainsKey( _key ) ) ) {

			tex = m_textureCache[ _key ];
			return true;
		}

		// On a miss, including null or empty keys, tex is set to null.
		tex = null;
		return false;
	}
	
	public void ImageDownloadRequest( List< string > pathList, Action onEnd ) {
		NetworkRequestManager.GetInstance().requestImagesByPath(
			pathList,
			( int result, Texture2D[] textures ) => {

				// A negative result or a count mismatch sends the game to the FATAL scene, and
				// onEnd is never called.
				if( result < 0 ) {
					// Handles the communication error.
					EL_Singleton< GameManager >.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
					return;
				}

				if( pathList.Count != textures.Length ) {
					// Missing get the Texture2D.
					EL_Singleton< GameManager >.GetInstance().ChangeScene( GameManager.SceneState.FATAL );
					return;
				}

				// Textures are matched to paths by position, so pathList[1] gets textures[1]; an
				// existing entry for a path is overwritten.
				for( int i = 0; i < pathList.Count; i++ ) {
					m_textureCache[ pathList[ i ] ] = textures[ i ];
				}
			
				if( onEnd != null ) {
					onEnd();
				}

				return;
			},
			0,
			false
			);
	}

	protected override bool IsEnableFirstViewAnimation() {
		return ( ( m_bundleCtrl != null ) && m_bundleCtrl.HasOpeningAnim );
	}
	
	protected override Animation StartPlayFirstViewAnimation() {
		if( m_bundleCtrl != null ) {

			m_bundleCtrl.PlayOpeningAnim();
			return m_bundleCtrl.OpeningAnim;
		}

		return null;
	}

	protected override void OnEndAreaFirstViewAnimtion() {
		if( m_bundleCtrl != null ) {
			// Resets the bundle background to zero offset before the base handling runs.
			m_bundleCtrl.SetBgLocalPos( Vector2.zero );
		}

		base.OnEndAreaFirstViewAnimtion();
	}

	/// <summary>
	/// Empty and without a base call, so the base swipe adjustment never runs here.
	/// </summary>
	protected override void AdjustSwipe() {
	}

	protected override void SwitchDifficultyMode( DifficultyMode newMode ) {
		base.SwitchDifficultyMode( newMode );
	}
	
	protected override int GetCurrentBGM( out int introBgmId, out float introLength ) {
		return base.GetCurrentBGM( out introBgmId, out introLength );
	}

	protected override int GetCurrentBgmVersion() {
		return base.GetCurrentBgmVersion();
	}

	protected override void OnEventQuestCloseComplete_SELECT_CANCEL() {
		base.OnEventQuestCloseComplete_SELECT_CANCEL();
	}

	protected override void GenerateAreaIcons( Transform iconParent, Vector3 iconScale ) {
		base.GenerateAreaIcons( iconParent, iconScale );
	}
	#endregion
}
