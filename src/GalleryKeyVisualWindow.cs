/*
 * Shows one gallery image on a renderer, with a frame and fifteen cover pieces that hide the parts
 * not yet opened. Start collects the cover pieces in numeric order and caches the image transform
 * and its parent; the piece and zoom methods use these, so they depend on Start having finished.
 * LoadImage clears the current image, then either completes at once when no piece is open or loads
 * a texture through ResourceManager and assigns it in the callback. UnloadImage detaches the
 * texture, and the zoom methods move the image to another parent and back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class GalleryKeyVisualWindow : MonoBehaviour {

	#region SerializeField

	[SerializeField]
	private Renderer m_imageRenderer;

	private Transform m_imageTrans;
	private Transform m_imageParent;

	[SerializeField]
	private Transform m_notOpenPieceRoot;
	private List<Transform> m_notOpenPieceList = new List<Transform>(15);

	[SerializeField]
	private Renderer m_frameRenderer;

	private bool m_isDefaultTexture = true;

	#endregion SerializeField

	#region UntiySerialized property

	private bool m_isInitiaize;
	public Renderer ImageRenderer { get { return m_imageRenderer; } }
	public bool IsInitialize { get { return m_isInitiaize; } }

	#endregion UntiySerialized property

	#region cache

	private Transform m_cachedTransform;
	public Transform CachedTransform { get { return m_cachedTransform; } }

	#endregion cache

	#region MonoBehaviour method

	void Awake()
	{
		m_cachedTransform = transform;
	}

	void Start()
	{
		// When the piece root does not have exactly fifteen children, the list stays empty and
		// IsInitialize stays false.
		if( m_notOpenPieceRoot.childCount != 15 )
		{
			return;
		}

		for( int i = 0; i < 15; ++i )
		{
			m_notOpenPieceList.Add( m_notOpenPieceRoot.GetChild( i ) );
		}

		//数字に従ってソート
		m_notOpenPieceList.Sort( delegate(Transform left, Transform right)
	       {
			try
			{
				// A name ending in "07" parses to 7, so it sorts before one ending in "12"; a name
				// shorter than two characters or a non-numeric suffix throws, and that pair is
				// treated as equal.
				int l = int.Parse( left.name.Substring( left.name.Length - 2 ) );
				int r = int.Parse( right.name.Substring( right.name.Length - 2 )) ;
				return l < r ? -1 : (l > r ? 1 : 0);
			}
			catch( Exception )
			{
				return 0;
			}
	       } );

		m_imageTrans = m_imageRenderer.transform;
		m_imageParent = m_imageTrans.parent;
		m_isInitiaize = true;
	}

	#endregion MonoBehaviour method

	#region Gallery method

	public bool IsSameTexture( GalleryImageData data, bool isHighQuality )
	{
		//まだロードしてない
		if( null == m_imageRenderer.material.mainTexture ) 
		{
			return false;
		}

		// The file extension is stripped from the texture name before it is compared with the
		// data's image name for the chosen quality.
		string texName = Path.GetFileNameWithoutExtension( m_imageRenderer.material.mainTexture.name );
		string imageName = !isHighQuality ? data.imageName : data.highImageName;
		return texName == imageName;
	}

	public void LoadImage( GalleryImageData data, bool isHighQuality, Action onComplete )
	{
		SetImage( null );

		//開放されたピースがないなら
		if( !data.IsExistOpenPiece() )
		{
			if( null != onComplete )
			{
				onComplete();
			}
		}
		else
		{
			List<string> pathList = new List<string>(){ !isHighQuality ? data.GetImagePath() : data.GetHighImagePath() };
			ResourceManager.LoadTextures(pathList, delegate(int result, Texture2D[] textureArray) 
			{
				SetImage( textureArray[ 0 ] );

				if( null != onComplete )
				{
					onComplete();
				}
			});
		}
	}

	public void UnloadImage()
	{
		if( null != m_imageRenderer.material.mainTexture )
		{
			//最初はコピーをとらないようにする
			if( m_isDefaultTexture )
			{
				m_isDefaultTexture = false;
				m_imageRenderer.material.mainTexture = null;
			}
			else
			{
				Texture2D texture = (Texture2D)m_imageRenderer.material.mainTexture;
				m_imageRenderer.material.mainTexture = null;
				Utils.DestroyTexture( texture );
			}
		}
	}

	public void SetImage( Texture2D texture )
	{
		if( texture != null )
		{
			texture.wrapMode = TextureWrapMode.Clamp;
		}

		m_imageRenderer.material.mainTexture = texture;
	}

	public void SetPiece( int[] pieceFlags )
	{
		// Array index i is the piece number, so more than fifteen flags runs past the end of the
		// list.
		for( int i = 0, num = pieceFlags.Length; i < num; ++i )
		{
			SetPiece( i, pieceFlags[ i ] );
		}
	}

	public void SetPiece( int pieceNo, int state )
	{
		// Only state 2 hides the cover; any other value shows it.
		m_notOpenPieceList[ pieceNo ].gameObject.SetActive( state != 2 );
	}

	public void SetUITexture( Texture2D frameTexture, Texture2D pieceTexture )
	{
		m_frameRenderer.material.mainTexture = frameTexture;
		for( int i = 0, num = m_notOpenPieceList.Count; i < num; ++i )
		{
			m_notOpenPieceList[i].renderer.material.mainTexture = pieceTexture;
		}

	}

	public void SetZoomMode()
	{
		// ResetZoomMode restores the parent cached in Start.
		m_imageTrans.parent = EL_Singleton<GallerySceneManager>.I.CachedTransform;
	}

	public void ResetZoomMode()
	{
		m_imageTrans.parent = m_imageParent;
	}

	public Vector3 GetNotOpendPieceWorldPos( int index )
	{
		// An index past the end gives Vector3.zero instead of throwing.
		if( index >= m_notOpenPieceList.Count )
		{
			return Vector3.zero;
		}

		return m_notOpenPieceList[ index ].position;
	}

	#endregion Gallery method
}
