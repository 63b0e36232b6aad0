/*
 * Builds and animates the wish-piece quest UI from an instantiated asset: a sprite-font counter,
 * piece effects handled by a PieceOfWishEffectController, score-up and incorrect effect objects,
 * and copies of a piece template laid out under quiz panels. Initialize finds the child objects
 * and creates the panel dictionary that the other calls use. SetCurrentPieceCount only stores the
 * count; it is drawn when the correct-answer fly animation calls back into PlayPieceScoreUpEffect,
 * which also triggers the score-up effect and a pulse of the counter. Panel pieces are kept per
 * panel index so PlayPanelPieceSwingAnim can swing them one after another.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollectPieceOfWishUIController : MonoBehaviour
{
	// Name
	protected static readonly string PIECE				= "Piece";
	private static readonly string PANEL_PIECE_ROOT		= "PanelPieceRoot";
	private static readonly string PANEL_PIECE			= "PanelPiece";
	private static readonly string COUNT_FONT			= "CountFont";
	private static readonly string ABSORBED				= "absorbed";
	private static readonly string ABSORBED_MAX			= "absorbedMax";
	private static readonly string PIECE_INCORRECT_SE	= "PieceDeadSE";

	// Var
	private static readonly float PIECE_WIDTH = 25.0f;
	private static readonly float SCALE_FONT_ANIM_TIME = 0.4f;
	private static readonly float SCALE_FONT_VALUE = 1.3f;
	private static readonly float PANEL_PIECE_SWING_TIME = 0.12f;
	private static readonly float PANEL_PIECE_SWING_MAX_ANGLE = 12.0f;
	private static readonly float PANEL_PIECE_POS_Y = -44.0f;
	/// <summary>
	/// Start x of the first panel piece for one to five pieces, indexed by count minus one;
	/// GetPanelPiecePosX adds a step for each further piece.
	/// </summary>
	private static readonly float[] PANEL_PIECE_START_POS_X_ARRAY = new float[] {42.0f, 17.0f, 4.5f, -3.0f, -8.0f};


	/// <summary>
	/// Last count received; the counter text shows it only after SetCurrentPieceFont runs.
	/// </summary>
	protected int m_currentCount = 0;
	protected exSpriteFont m_countFont = null;
	
	protected GameObject m_panelPieceObj = null;
    /// <summary>
    /// Cloned panel pieces per panel index; a panel's entry is replaced whenever it gets new
    /// pieces.
    /// </summary>
    protected Dictionary<int, List<GameObject>> m_panelPieceObjDic = null;
    
    private GameObject m_addScoreEffectObj = null;
	private GameObject m_addMaxScoreEffectObj = null;
	private GameObject m_pieceIncorrectSEObj = null;

	private PieceOfWishEffectController m_pieceEffectCtrl = null;

	/// <summary>
	/// A single 0.02 s wait object reused between swings by every swing coroutine.
	/// </summary>
	private readonly WaitForSeconds m_pieceSwingWait = new WaitForSeconds( 0.02f );

	public void Initialize( int currentCount ) 
	{
		// Must be set before SetupCountFont, which writes this value to the counter.
		this.m_currentCount = currentCount;
		
		SetupCountFont();
		SetupPieceObjects();
		
		this.m_panelPieceObj	= base.gameObject.FindChildWithAll( PANEL_PIECE_ROOT, true );
		this.m_addScoreEffectObj = base.gameObject.FindChildWithAll( ABSORBED, true );
		this.m_addMaxScoreEffectObj = base.gameObject.FindChildWithAll( ABSORBED_MAX, true );
		this.m_pieceIncorrectSEObj   = base.gameObject.FindChildWithAll( PIECE_INCORRECT_SE, true );
		this.m_panelPieceObjDic = new Dictionary<int, List<GameObject>>();
	}

	/// <summary>
	/// The counter is left unset when the asset has no CountFont child.
	/// </summary>
	private void SetupCountFont()
	{
		GameObject countFontObj = base.gameObject.FindChildWithAll( COUNT_FONT, true );
		if( countFontObj == null ) {
			return;
		}

		this.m_countFont = countFontObj.GetComponent<exSpriteFont>();

		// Set Font.
		SetCurrentPieceFont();
	}

	/// <summary>
	/// Creates an empty PieceRoot child that holds the effect controller and gives it the asset's
	/// Piece child.
	/// </summary>
	protected virtual void SetupPieceObjects()
	{
		GameObject pieceRootObj = new GameObject( "PieceRoot" );
		pieceRootObj.transform.parent = base.transform;
		Utils.InitTransform( pieceRootObj.transform );	

		this.m_pieceEffectCtrl = pieceRootObj.AddComponent<PieceOfWishEffectController>();
		if( this.m_pieceEffectCtrl != null ) {
			GameObject pieceObjRoot = base.gameObject.FindChildWithAll( PIECE, true );
			this.m_pieceEffectCtrl.Initialize( pieceObjRoot );
		}
	}

	public virtual void SetCurrentPieceCount( int currentCount )
	{
		// Returns before clamping when the value is unchanged; the stored count is not drawn here.
		if (this.m_currentCount == currentCount) {
			return;
		}

		currentCount = Mathf.Clamp(currentCount, 0, 999);

		this.m_currentCount = currentCount;
	}

	protected void SetCurrentPieceFont()
	{
		if( this.m_countFont == null ) {
			return;
		}

		this.m_countFont.text = this.m_currentCount.ToString();
		this.m_countFont.Commit();
	}

	public void DisplayPieceObject( int pieceNum )
	{
        if( this.m_pieceEffectCtrl == null ) {
            return;
        }

       	this.m_pieceEffectCtrl.DisplayPieceObject( pieceNum );
    }
	
    
	public virtual void PlayPieceEffect( PieceOfWishEffectController.EFFECT_TYPE effectType, int pieceNum )
	{
        if( this.m_pieceEffectCtrl == null ) {
            return;
        }

		this.m_pieceEffectCtrl.PlayPieceEffect( effectType, pieceNum );
	}
	

	/// <summary>
	/// Sends the pieces toward a point 5 units above the centre of the counter's renderer, passing
	/// PlayPieceScoreUpEffect as the callback.
	/// </summary>
	public void PlayPieceCorrectMoveAnim( int pieceNum )
	{
        if( this.m_pieceEffectCtrl == null || m_countFont == null ) {
            return;
        }

		Renderer jamObjRenderer = m_countFont.gameObject.GetComponent<Renderer>();
		if( jamObjRenderer != null ) {
			Vector3 targetPos = jamObjRenderer.bounds.center;
			targetPos.y += 5;
	
			this.m_pieceEffectCtrl.PlayPieceCorrectMoveAnim( targetPos, pieceNum, (param) => { PlayPieceScoreUpEffect(param); });
		}
	}

	public void PlayPieceScoreUpEffect( int pieceNum )
	{
		// Counts of zero or less leave the counter and effects untouched.
		if( pieceNum <= 0 ) {
			return;
		}
		
		SetCurrentPieceFont();
		
		ActivateAddScoreEffect( pieceNum );
			
		PlayScaleScoreFontAnim();
	}

	/// <summary>
	/// Grows the counter to 1.3 times its size over 0.4 s; a second tween, delayed by 0.4 s,
	/// shrinks it back to 1 over another 0.4 s, 0.8 s in all.
	/// </summary>
	protected void PlayScaleScoreFontAnim()
	{
		if( m_countFont == null ) {
			return;
		}

		iTween.ScaleTo( m_countFont.gameObject, iTween.Hash( "x", SCALE_FONT_VALUE,
															 "y", SCALE_FONT_VALUE,
															 "easetype", iTween.EaseType.easeOutQuint,
															 "time", SCALE_FONT_ANIM_TIME ) );

		iTween.ScaleTo( m_countFont.gameObject, iTween.Hash( "x", 1.0f,
															 "y", 1.0f, 
															 "delay", SCALE_FONT_ANIM_TIME,
															 "easetype", iTween.EaseType.easeInQuint,
															 "time", SCALE_FONT_ANIM_TIME ) );
	}

	protected void ActivateAddScoreEffect( int pieceNum )
	{
		// A count equal to PieceOfWishEffectController.PIECE_MAX_NUM uses the max-score effect;
		// any other count uses the normal one.
		bool isMaxPiece = pieceNum == PieceOfWishEffectController.PIECE_MAX_NUM;
		GameObject effectObj = !isMaxPiece ? this.m_addScoreEffectObj : m_addMaxScoreEffectObj;
		if( effectObj == null ) {
			return;
		}

		// Turning the object off and on again restarts it even while it is still active from a
		// previous answer.
		effectObj.SetActive( false );
		effectObj.SetActive( true );
	}
	
	public void ActivatePieceIncorrectSE()
	{
		if( this.m_pieceIncorrectSEObj == null ) {
			return;
		}
		
		// The same off-then-on toggle restarts the sound object on every wrong answer.
		this.m_pieceIncorrectSEObj.SetActive( false );
		this.m_pieceIncorrectSEObj.SetActive( true );
	}

	
	public virtual void DeactivateUnnecessaryPieceEffect( int pieceNum )
	{
        if( this.m_pieceEffectCtrl == null ) {
            return;
        }

		this.m_pieceEffectCtrl.DeactivateUnnecessaryPieceEffect( pieceNum );
	}
	
	/// <summary>
	/// Makes pieceNum active copies of the panel piece template under pieceRoot, placed in a row at
	/// y -44 and z -1 with unit scale, and records them for panelIndex.
	/// </summary>
	public void CreatePanelPieceObject( GameObject pieceRoot, int pieceNum, int panelIndex )
	{
        if( this.m_panelPieceObj == null ) {
            return;
        }

        List<GameObject> panelPieceObjList = new List<GameObject>();

		for( int i = 0; i < pieceNum; i++) {
			GameObject newPanelPieceObj = (GameObject)Instantiate( this.m_panelPieceObj );
			newPanelPieceObj.transform.parent = pieceRoot.transform;		
			
			float posX = GetPanelPiecePosX( i, pieceNum );
			newPanelPieceObj.transform.localPosition = new Vector3( posX, PANEL_PIECE_POS_Y, -1.0f );
			newPanelPieceObj.transform.localScale = Vector3.one;
			newPanelPieceObj.transform.localRotation = Quaternion.identity;
			newPanelPieceObj.SetActive( true );
			
			exSprite sprite = newPanelPieceObj.GetComponent<exSprite>();
			if( sprite != null ) {
				sprite.scale = Vector2.one;
			}
			
			panelPieceObjList.Add( newPanelPieceObj );
		}

        // Remove followed by Add replaces any list already stored for this panel; Remove does
        // nothing when no list exists.
        this.m_panelPieceObjDic.Remove( panelIndex );
        this.m_panelPieceObjDic.Add( panelIndex, panelPieceObjList );
	}

	/// <summary>
	/// Works for pieceNum 1 to 5, the length of the start table, and the step between pieces
	/// depends on the count. With 3 pieces the start is 4.5 and the step 37.5, giving 4.5, 42 and
	/// 79.5. Two pieces give 17 and 67, four give -3, 26, 55 and 84, and five run from -8 to 92 in
	/// steps of 25.
	/// </summary>
	protected float GetPanelPiecePosX( int index, int pieceNum )
	{
		float posX = 0.0f;
		float startPosX = GetPanelPieceStartPosX( pieceNum - 1 );

		switch( pieceNum ) {
		case 1:
			posX = startPosX;
			break;
		case 2:
			posX = startPosX + PIECE_WIDTH * 2 * index;
			break;
		case 3:
			posX = startPosX + ( PIECE_WIDTH + PIECE_WIDTH/2 ) * index;
			break;
		case 4:
			posX = startPosX + ( PIECE_WIDTH + 4 ) * index;
			break;
		case 5:
			posX = startPosX + PIECE_WIDTH * index;
			break;
		}

		return posX;
	}

	protected virtual float GetPanelPieceStartPosX( int index )
	{
		return PANEL_PIECE_START_POS_X_ARRAY[index];
	}

	/// <summary>
	/// The coroutine runs on this component, so it stops if this object is deactivated or
	/// destroyed.
	/// </summary>
	public void PlayPanelPieceSwingAnim( int panelIndex )
	{
        StartCoroutine( _PlayPanelPieceSwingAnim( panelIndex ) );
	}

    private IEnumerator _PlayPanelPieceSwingAnim( int panelIndex )
    {
        if( this.m_panelPieceObjDic == null || this.m_panelPieceObjDic.Count <= 0 ) {
            yield break;
        }

        List<GameObject> panelPieceObjList = this.m_panelPieceObjDic[panelIndex];
		if( panelPieceObjList == null || panelPieceObjList.Count <= 0 ) {
			yield break;
		}

		// Panels 0 and 2 swing at a positive angle and start from the last piece; other panels
		// swing at a negative angle and start from the first.
		bool isPanelEntryLeft = ( panelIndex == 0 || panelIndex == 2 );
		int rotateDirection = isPanelEntryLeft ? 1 : -1;
		float rotateAngle = PANEL_PIECE_SWING_MAX_ANGLE * rotateDirection;

        int listCount = panelPieceObjList.Count;
		int maxIndex = listCount - 1;
		for( int i = 0; i < listCount; i++ ) {
			GameObject panelPieceRoot = ( isPanelEntryLeft ) ? panelPieceObjList[maxIndex - i] : panelPieceObjList[i];
			if( panelPieceRoot == null ) {
				continue;
			}
	
			GameObject panelPiece = panelPieceRoot.FindChildWithAll( PANEL_PIECE, false );
			if( panelPiece != null ) {
            	ExecutePanelPieceSwingAnim( panelPiece, rotateAngle );

                // The short wait between pieces makes the swing travel along the row.
                yield return m_pieceSwingWait;
			}
        }
    }
	
	/// <summary>
	/// Stops running tweens on the piece, then chains three local z rotations. It turns to the
	/// angle in 0.12 s, then to minus the angle divided by 1.3 in 0.168 s starting at 0.12 s, then
	/// back to 0 in 0.08 s starting at 0.288 s. With 12 degrees the piece goes to 12, then about
	/// -9.2, then 0, finishing near 0.37 s.
	/// </summary>
	protected void ExecutePanelPieceSwingAnim( GameObject panelPiece, float rotateAngle )
	{
		iTween.Stop( panelPiece );

		iTween.RotateTo( panelPiece, iTween.Hash( "z", rotateAngle,
												  "time", PANEL_PIECE_SWING_TIME,
												  "easetype", iTween.EaseType.easeOutQuint,
												  "islocal", true ) );

		iTween.RotateTo( panelPiece, iTween.Hash( "z", -rotateAngle / 1.3f,
												  "time", PANEL_PIECE_SWING_TIME * 1.4f,
												  "delay", PANEL_PIECE_SWING_TIME,
												  "easetype", iTween.EaseType.easeOutCubic,
												  "islocal", true ) );

		iTween.RotateTo( panelPiece, iTween.Hash( "z", 0.0f,
											      "time", PANEL_PIECE_SWING_TIME/1.5,
											      "delay", PANEL_PIECE_SWING_TIME + PANEL_PIECE_SWING_TIME * 1.4f,
											      "easetype", iTween.EaseType.easeOutQuad,
												  "oncomplete", "OnCompPlayPieceSwingAnim",
												  "oncompletetarget", base.gameObject,
												  "oncompleteparams", panelPiece,
											      "absolutecomplete", true,
											      "islocal", true ) );
	}

	/// <summary>
	/// Snaps the piece to zero rotation so no leftover tween offset remains.
	/// </summary>
	protected virtual void OnCompPlayPieceSwingAnim( GameObject panelPiece )
	{
		panelPiece.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Hides the score-up, max score-up and incorrect objects, then asks the effect controller to
	/// hide its piece objects.
	/// </summary>
	public virtual void ResetObjectSetActive()
	{
		if( this.m_addScoreEffectObj != null ) {
			this.m_addScoreEffectObj.SetActive( false );
		}
		
		if( this.m_addMaxScoreEffectObj != null ) {
			this.m_addMaxScoreEffectObj.SetActive( false );
		}
		
		if( this.m_pieceIncorrectSEObj != null ) {
			this.m_pieceIncorrectSEObj.SetActive( false );
		}
	
		SetInactivateAllPieceObjects();
	}

	protected virtual void SetInactivateAllPieceObjects()
	{
		if( this.m_pieceEffectCtrl == null ) {
			return;
		}

		this.m_pieceEffectCtrl.SetInactivateAllPieceObjects();
	}
}
