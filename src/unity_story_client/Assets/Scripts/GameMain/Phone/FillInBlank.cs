/*
 * Controls the top and bottom images of an area: moves them in y and z, toggles them and restores
 * their defaults. Awake records the starting z of this object and of both images, plus this
 * object's layer. ResetZPosition and ResetLayer return to those values, so both images must be
 * assigned before Awake runs.
 */
using UnityEngine;

// 復不幸のエリアに表示されている上下のガワ。
public class FillInBlank : MonoBehaviour
{
    [SerializeField]
    private GameObject m_topImage;
    [SerializeField]
    private GameObject m_bottomImage;

    private float m_defaultZPos;
    private float m_defaultZPosTopImage;
    private float m_defaultZPosBottomImage;
    private int m_defaultLayer;
	// EFFECT_CONTAINER_BACK_より奥はLow、UI_より手前はHigh
	// デフォルトのZ差分は大よそ90強。
	private readonly float	IN_FRONT_Z_POS_HIGH		= -196;
	private readonly float	IN_FRONT_Z_POS_LOW		= -106;
    private readonly float DEFAULT_IMAGE_Y = 430f;
    private readonly float ADJUST_IMAGE_Y = 28f;
	private readonly float	IN_FRONT_Z_POS_WORLD_EFFECT	= -500f;
	
	/// <summary>
	/// Assigning a new image after Awake keeps the recorded default z of the old image, and
	/// ResetZPosition then applies that value to the new one.
	/// </summary>
	public GameObject topImage{
        set {
            this.m_topImage = value;
        }

		get {
			return this.m_topImage;
		} 
	}

	public GameObject bottomImage{
        set {
            this.m_bottomImage = value;
        }
		
		get {
			return this.m_bottomImage;
		} 
	}

    void Awake()
    {
        m_defaultZPos = transform.localPosition.z;
        m_defaultZPosTopImage = m_topImage.transform.localPosition.z;
        m_defaultZPosBottomImage = m_bottomImage.transform.localPosition.z;
        m_defaultLayer = gameObject.layer;
    }

    public void SetActiveAll(bool isActive)
    {
        m_topImage.SetActive(isActive);
        m_bottomImage.SetActive(isActive);
        gameObject.SetActive(isActive);
    }

    public void ResetImageYPosition()
    {
        SetPosY(m_topImage.transform, DEFAULT_IMAGE_Y);
        SetPosY(m_bottomImage.transform, -DEFAULT_IMAGE_Y);
    }

    /// <summary>
    /// Moves both images 28 toward the centre: top goes from 430 to 402 and bottom from -430 to
    /// -402. ResetImageYPosition restores 430 and -430.
    /// </summary>
    public void ChangeImageYPosition()
    {
        SetPosY(m_topImage.transform, DEFAULT_IMAGE_Y - ADJUST_IMAGE_Y);
        SetPosY(m_bottomImage.transform, -DEFAULT_IMAGE_Y + ADJUST_IMAGE_Y);
    }

	public void SetInFrontZPositionForWorldEffect(){
		SetPosZ( transform, IN_FRONT_Z_POS_WORLD_EFFECT );
	}

    public void ResetZPosition()
    {
        SetPosZ(transform, m_defaultZPos);
        SetPosZ(m_topImage.transform, m_defaultZPosTopImage );
        SetPosZ(m_bottomImage.transform, m_defaultZPosBottomImage );
    }

    /// <summary>
    /// Only the bottom image changes z: to -106 when isLow is set and to -196 otherwise.
    /// isForceLowPosY also puts its y back at -430.
    /// </summary>
    public void SetInFrontZPositionForShout( bool isLow = false, bool isForceLowPosY = false )
    {
        if(isLow)
        {
            SetPosZ(m_bottomImage.transform, IN_FRONT_Z_POS_LOW );
        }
        else
        {
            SetPosZ(m_bottomImage.transform, IN_FRONT_Z_POS_HIGH );
        }

        if(isForceLowPosY)
        {
            SetPosY(m_bottomImage.transform, -DEFAULT_IMAGE_Y);
        }
    }

    public void ResetLayer()
    {
        gameObject.layer = m_defaultLayer;
        m_topImage.layer = m_defaultLayer;
        m_bottomImage.layer = m_defaultLayer;
    }

    /// <summary>
    /// 下画像の高さ分を返す.
    /// </summary>
    /// <returns></returns>
    public float GetBottomImageHeight()
    {
        // Traced: with an orthographic size of 480 and the bottom image at y -430, this returns
        // 50, or 78 after ChangeImageYPosition moves the image to -402.
        var c = GameManager.GetInstance().UICamera;
        var s = c.orthographicSize;
        return s - Mathf.Abs( m_bottomImage.transform.localPosition.y );
    }

    private void SetPosZ(Transform target, float posZ)
    {
        // localPosition returns a Vector3 copy, so the change is made on the copy and written
        // back; assigning the property's z directly would not compile.
        Vector3 p = target.localPosition;
        p.z = posZ;
        target.localPosition = p;
    }

    private void SetPosY(Transform target, float posY)
    {
        Vector3 p = target.localPosition;
        p.y = posY;
        target.localPosition = p;
    }
}
