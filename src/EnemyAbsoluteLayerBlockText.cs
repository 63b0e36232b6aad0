/*
 * Shows a number label that follows an enemy on screen. Each LateUpdate it takes a point 0.6 units
 * below the parent transform, projects it through the battle camera into viewport space, and maps
 * it back out through the UI camera. When the battle camera's object is inactive, an external or
 * legend camera is used instead. SetNum writes the number and moves the font onto the layer the
 * current UI camera renders. SetFadeAnim fades the label in, holds it, then fades it out.
 * Initialize has to supply the parent first; without it every computed position is the zero
 * vector.
 */
using UnityEngine;
using System.Collections;

public class EnemyAbsoluteLayerBlockText : MonoBehaviour
{
	/// <summary>
	/// Offset subtracted from the parent's world y before projecting, so the number sits just below
	/// the enemy.
	/// </summary>
	private const float TEXT_DOWN_POS = 0.6f;


	[SerializeField] exSpriteFont	m_font;
	private Transform				m_parentTransform;
	private Coroutine				m_updateAlpha;

	/// <summary>
	/// Call before the label is positioned; while the parent is null, GetUIPosition returns the
	/// zero vector.
	/// </summary>
	public void Initialize(Transform parent)
	{
		m_parentTransform = parent;
	}

	public void SetNum(int num)
	{
		if( m_font == null ) return;
		m_font.text = num.ToString();
		// Puts the whole font hierarchy on the external-UI layer when an external UI camera
		// exists, otherwise on QuizUI. The layer check skips walking the children when the layer
		// is already right.
		if (DeckManager.I.ExternalUICamera != null) {
			if(m_font.gameObject.layer != LayerMask.NameToLayer(Consts.LAYNER_NAME_EXTERNAL_UI_CAERA)){
				Utils.SetLayerChildren( m_font.gameObject, Consts.LAYNER_NAME_EXTERNAL_UI_CAERA );
			}
		}else{
			if(m_font.gameObject.layer != LayerMask.NameToLayer("QuizUI")){
				Utils.SetLayerChildren( m_font.gameObject, "QuizUI" );
			}
		}
	}

	// Use this for initialization
	void Start ()
	{
		Camera activeCamera = GameManager.GetInstance().BattleCamera;
		
		// Start writes localPosition, while LateUpdate writes world position; scale is reset to
		// one.
		gameObject.transform.localPosition = GetUIPosition(activeCamera);
		gameObject.transform.localScale = Vector3.one;
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
		Camera activeCamera = GameManager.GetInstance().BattleCamera;
		
		if(activeCamera != null)
		{
			if(activeCamera.gameObject.activeSelf)
			{
				gameObject.transform.position = GetUIPosition(activeCamera);
			}
			else
			{
				// If no external or legend camera is found, the camera is null and GetUIPosition
				// returns the zero vector.
				Camera camera = SetActiveSpSkillCamera();
				gameObject.transform.position = GetUIPosition(camera);
			}
		}
	}

	public void SetAlpha( float alpha )
	{
		if(m_font != null)
		{
			Color color;
			
			color = m_font.topColor;
			color.a  = alpha;
			m_font.topColor = color;
			
			color = m_font.botColor;
			color.a  = alpha;
			m_font.botColor = color;
			
			m_font.Commit();
		}
	}

	public void SetFadeAnim()
	{
		if( m_updateAlpha != null ){
			StopCoroutine( m_updateAlpha );
			m_updateAlpha = null;
		}
		// Stops any earlier fade first so two coroutines never write alpha at the same time.
		m_updateAlpha = StartCoroutine( _SetFadeAnim() );
	}

	private IEnumerator _SetFadeAnim()
	{
		if( m_font == null )
		{
			yield break;
		}
		float ChangeTime = 0.15f;
		float timer = 0f;
		float startAlpha = m_font.topColor.a;
		float endAlpha = 1f;		
		// Starting the timer at ChangeTime times the current alpha shortens the fade-in: at alpha
		// 0.5 it starts at 0.075 of 0.15 s, so only about half the time remains.
		timer = ChangeTime * startAlpha;
		while( timer <= ChangeTime )
		{
			ChangeAlpha( timer, ChangeTime, startAlpha, endAlpha );
			timer += Time.deltaTime ;
			yield return null;
		}
	
		SetAlpha( endAlpha );
		yield return new WaitForSeconds(0.4f);
		
		timer = 0f;
		startAlpha = m_font.topColor.a;
		endAlpha = 0f;
		while( timer <= ChangeTime )
		{
			ChangeAlpha( timer, ChangeTime, startAlpha, endAlpha );
			// Dividing by 5 makes the fade-out last about 0.75 s, five times the fade-in.
			timer +=  (Time.deltaTime / 5f);
			yield return null;
		}
		
		SetAlpha( endAlpha );
	}
	
	private void ChangeAlpha( float timer, float ChangeTime, float startAlpha, float endAlpha )		
	{
		if(ChangeTime == 0) { return; }			//０除算処理
		float param = timer / ChangeTime;
		SetAlpha(Mathf.Lerp( startAlpha, endAlpha, param ));
	}
	
	private Camera SetActiveSpSkillCamera()
	{
		Camera camera = DeckManager.I.ExternalCamera;
		if( camera ){ return camera; }
		
		GameObject legendCamera = DeckManager.I.GetLegendCamera();
		if( legendCamera )
		{
			Camera cameraComponent = legendCamera.GetComponent<Camera>();
			camera = cameraComponent;
			return camera;
		}
		
		return null;
	}

	/// <summary>
	/// Converts through viewport space so the world-camera position lines up with the UI camera's
	/// world space. The external UI camera takes priority over the game's UI camera, and a missing
	/// camera gives the zero vector.
	/// </summary>
	private Vector3 GetUIPosition(Camera activeCamera)
	{
		if (m_parentTransform == null)
		{
			return new Vector3();
		}

		var ui_camera = GameManager.GetInstance().UICamera;

		if (DeckManager.I.ExternalUICamera != null)
		{
			ui_camera = DeckManager.I.ExternalUICamera;
		}

		if (activeCamera != null && ui_camera != null)
		{
			var worldPos = m_parentTransform.position;
			worldPos.y -= TEXT_DOWN_POS;

			var point = activeCamera.WorldToViewportPoint(worldPos);
			return ui_camera.ViewportToWorldPoint(point);
		}

		return new Vector3();
	}
}
