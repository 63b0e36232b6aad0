/*
 * A touchable object on the sketch map that shows one of three kinds of content: a member drawn
 * from a card icon texture, a corner drawn as a named sprite, or a table drawn as a tinted sprite.
 * Initialize handles the member case, while InitializeCornerObj and InitializeTableObj give the
 * base class an empty evidence record and keep their own corner or table data instead. The member
 * icon is read from the area manager's texture cache; when it is not cached yet, a download is
 * requested and its callback reads the cache again and calls SetTexture. ResetDefault clears all
 * three data sets and redraws according to the type set during initialization.
 */
using UnityEngine;
using System.Collections.Generic;

public class KonySketchMapTouchableObject : KonyTouchableObjectBase
{
    // 画像はリソースにアップしているものとする.
    public const string SPRITE_NAME_CORNER_OBJ_UNDEFINED = "btn_quiz_deco00";
    public const string SPRITE_NAME_CORNER_OBJ_STAGE = "txt_quiz_stage";
    public const string SPRITE_NAME_CORNER_OBJ_FOOD = "txt_quiz_food";
    public const string SPRITE_NAME_CORNER_OBJ_MC = "txt_quiz_toastmaster";
    public const string SPRITE_NAME_CORNER_OBJ_TREE = "txt_quiz_tree";
    public const string SPRITE_NAME_CORNER_OBJ_BAR = "txt_quiz_bar";

    public const string SPRITE_NAME_MEMBER_OBJ_UNDEFINED = "btn_quiz_chara00";
    public const string SPRITE_NAME_MEMBER_OBJ_FIXED = "frame_face";

    public const string SPRITE_NAME_TABLE_OBJ_UNDEFINED = "btn_quiz_table00";
    public const string SPRITE_NAME_TABLE_OBJ_FIXED = "btn_quiz_table01";

    /// <summary>
    /// Channels are written as 0–255 values and divided by 255 to give the 0–1 floats that Color
    /// expects; for example 66 / 255 is about 0.259.
    /// </summary>
    public static readonly Color TABLE_COLOR_RED    = new Color(255.0f / 255.0f, 66.0f  / 255.0f, 102.0f / 255.0f, 1.0f);
    public static readonly Color TABLE_COLOR_BLUE   = new Color(83.0f  / 255.0f, 158.0f / 255.0f, 242.0f / 255.0f, 1.0f);
    public static readonly Color TABLE_COLOR_YELLOW = new Color(255.0f / 255.0f, 240.0f / 255.0f, 75.0f  / 255.0f, 1.0f);

    public static readonly Vector3 CORNER_COLLIDER_SIZE = new Vector3(100.0f, 100.0f, 0.2f);
    public static readonly Vector3 TABLE_COLLIDER_SIZE = new Vector3(67.0f, 67.0f, 0.2f);
    public static readonly Vector3 MEMBER_COLLIDER_SIZE = new Vector3(100.0f, 100.0f, 0.2f);

    [SerializeField]
    private exSprite m_spriteObj;

    [SerializeField]
    private exSpriteBorder m_memberSpriteCover;

    [SerializeField]
    private GameObject m_cornerFixedCover;

    [SerializeField]
    private BoxCollider m_BoxCollider;

    private KonyCornerObjectData m_cornerData;

    /// <summary>
    /// Stays null until SetCornerData or ResetDefault assigns it, and SetCornerObject reads its id,
    /// so corner data must be set before that call.
    /// </summary>
    public KonyCornerObjectData CornerData
    {
        get
        {
            return m_cornerData;
        }
    }

    public void SetCornerData(KonyCornerObjectData _d)
    {
        m_cornerData = _d;
    }

    private KonyTableObjectData m_tblData;

    public KonyTableObjectData TableData
    {
        get
        {
            return m_tblData;
        }
    }

    public void SetTableData(KonyTableObjectData _d)
    {
        m_tblData = _d;
    }

    public override void Initialize(int _id, KonyEvidenceManager.OBJ_TYPE _type, KonyEventEvidenceData _data, System.Action<KonyTouchableObjectBase> _pressedCallback)
    {
        // The corner cover is hidden before the validity check, so a member object never shows it
        // even when initialization stops early.
        m_cornerFixedCover.SetActive(false);
        // まずは基底クラスの初期化を行う.
        base.Initialize(_id, _type, _data, _pressedCallback);
        // When the area manager is not valid, only the base initialization has run and the sprites
        // and texture keep their current state.
        if (!AreaManager.IsValid())
        {
            return;
        }
        // The area manager must be a KonyEventAreaManager here, because the cast yields null
        // otherwise and the cache calls below use it.
        KonyEventAreaManager konyAreaMgr = EL_Singleton<AreaManager>.GetInstance() as KonyEventAreaManager;
        // 明記するのは面倒なので、scaleの1.0:100.0を比率とする.
        Vector3 texScale = m_texture.transform.localScale;
        // The cover is sized from the texture's scale, with one scale unit equal to 100; for
        // example a localScale of (0.8, 0.8) gives an 80 by 80 cover.
        m_memberSpriteCover.width = 100.0f * texScale.x;
        m_memberSpriteCover.height = 100.0f * texScale.y;

        Texture2D tex = null;

        // The list carries the single icon path, in the form the download request takes.
        var urlFileNames = new List<string>();
        var path = Utils.GetCardIconPath(MyData.smallImg);
        urlFileNames.Add(path);

        // Both the built path and the source image name must be non-empty; otherwise the object
        // falls back to the placeholder member sprite with no texture.
        if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(MyData.smallImg))
        {
            if (konyAreaMgr.GetTextureFromCache(path, ref tex))
            {
                SetTexture(tex);
            }
            else
            {
                // Runs after the download and reads the cache again; if the texture is still
                // absent, SetTexture is not called.
                System.Action callBack = () =>
                {
                    if (konyAreaMgr.GetTextureFromCache(path, ref tex))
                    {
                        SetTexture(tex);
                    }
                };

                konyAreaMgr.ImageDownloadRequest(urlFileNames, callBack);
            }

            // These are set at once, even while a download is pending, so the texture and its
            // cover replace the sprite before the image arrives.
            m_memberSpriteCover.gameObject.SetActive(true);
            m_spriteObj.gameObject.SetActive(false);
            m_texture.SetActive(true);
        }
        else
        {
            Utils.ReplaceSpriteByName(m_spriteObj, SPRITE_NAME_MEMBER_OBJ_UNDEFINED);
            m_memberSpriteCover.gameObject.SetActive(false);
            m_texture.SetActive(false);
        }

        // The collider takes the sprite's width and height with a depth of 0.2; in the texture
        // branch the sprite is hidden but its size still sets the hit area.
        m_BoxCollider.size = new Vector3(m_spriteObj.width, m_spriteObj.height, 0.2f);
    }

    /// <summary>
    /// If _type is not CORNER, only the member cover is hidden and the method returns without base
    /// initialization.
    /// </summary>
    public void InitializeCornerObj(int _id, KonyEvidenceManager.OBJ_TYPE _type, KonyCornerObjectData _data, System.Action<KonyTouchableObjectBase> _pressedCallback)
    {
        m_memberSpriteCover.gameObject.SetActive(false);
        if (_type != KonyEvidenceManager.OBJ_TYPE.CORNER)
        {
            return;
        }

        // まずは基底クラスの初期化を行う.
        base.Initialize(_id, KonyEvidenceManager.OBJ_TYPE.CORNER, new KonyEventEvidenceData(), _pressedCallback);
        // The corner data is stored before the validity check, so it remains readable through
        // CornerData even when the sprite is not drawn.
        SetCornerData(_data);

        if (!AreaManager.IsValid())
        {
            return;
        }

        SetCornerObject();
        m_BoxCollider.size = new Vector3(m_spriteObj.width, m_spriteObj.height, 0.2f);
    }

    /// <summary>
    /// The covers are hidden and the collider is sized from the current sprite before the type
    /// check, so these steps run for any type. The collider is sized before ChangeSpriteColor swaps
    /// the sprite.
    /// </summary>
    public void InitializeTableObj(int _id, KonyEvidenceManager.OBJ_TYPE _type, KonyTableObjectData _data, System.Action<KonyTouchableObjectBase> _pressedCallback)
    {
        m_memberSpriteCover.gameObject.SetActive(false);
        m_cornerFixedCover.SetActive(false);
        m_BoxCollider.size = new Vector3(m_spriteObj.width, m_spriteObj.height, 0.2f);

        if (_type != KonyEvidenceManager.OBJ_TYPE.TABLE)
        {
            return;
        }

        // まずは基底クラスの初期化を行う.
        base.Initialize(_id, KonyEvidenceManager.OBJ_TYPE.TABLE, new KonyEventEvidenceData(), _pressedCallback);
        SetTableData(_data);
        m_texture.SetActive(false);
        ChangeSpriteColor();
    }

    /// <summary>
    /// ボタンを押したときに呼ばれる.
    /// </summary>
    protected override void OnButtonPressed()
    {
        // The lock stops repeated presses from firing the callback twice; nothing in this method
        // clears it.
        if (IsLocked)
        {
            return;
        }

        SetLock();

        if (m_OnPressedCallback != null)
        {
            m_OnPressedCallback(this);
        }
    }

    /// <summary>
    /// After the base class applies the texture, the cover is shown and resized with the same 100
    /// to 1 scale rule as Initialize. It is used by the download callback and by the scroll list
    /// when a member is picked.
    /// </summary>
    public override void SetTexture(Texture2D _tex)
    {
        base.SetTexture(_tex);
        m_memberSpriteCover.gameObject.SetActive(true);
        Vector3 texScale = m_texture.transform.localScale;
        m_memberSpriteCover.width = 100.0f * texScale.x;
        m_memberSpriteCover.height = 100.0f * texScale.y;
    }

    public void ChangeSpriteColor()
    {
        // TableData must be set. Its id is cast to the color enum: RED, BLUE and YELLOW use the
        // fixed table sprite with their tint, and any other value gets the undefined sprite in
        // white.
        switch ((KonyTableObjectData.COLOR_ID)TableData.id)
        {
            case KonyTableObjectData.COLOR_ID.RED:
                Utils.ReplaceSpriteByName(m_spriteObj, SPRITE_NAME_TABLE_OBJ_FIXED);
                m_spriteObj.color = TABLE_COLOR_RED;
                break;
            case KonyTableObjectData.COLOR_ID.BLUE:
                Utils.ReplaceSpriteByName(m_spriteObj, SPRITE_NAME_TABLE_OBJ_FIXED);
                m_spriteObj.color = TABLE_COLOR_BLUE;
                break;
            case KonyTableObjectData.COLOR_ID.YELLOW:
                Utils.ReplaceSpriteByName(m_spriteObj, SPRITE_NAME_TABLE_OBJ_FIXED);
                m_spriteObj.color = TABLE_COLOR_YELLOW;
                break;
            default:
                Utils.ReplaceSpriteByName(m_spriteObj, SPRITE_NAME_TABLE_OBJ_UNDEFINED);
                m_spriteObj.color = Color.white;
                break;
        }
    }

    public void SetCornerObject()
    {
        // The cover is shown first and hidden only in the default branch, so the five named corner
        // ids show it and any other id shows the undefined sprite without it.
        m_cornerFixedCover.SetActive(true);
        switch ((KonyCornerObjectData.ID)CornerData.id)
        {
            case KonyCornerObjectData.ID.FOOD:
                Utils.ReplaceSpriteByName(m_spriteObj, SPRITE_NAME_CORNER_OBJ_FOOD);
                break;
            case KonyCornerObjectData.ID.MC:
                Utils.ReplaceSpriteByName(m_spriteObj, SPRITE_NAME_CORNER_OBJ_MC);
                break;
            case KonyCornerObjectData.ID.BAR:
                Utils.ReplaceSpriteByName(m_spriteObj, SPRITE_NAME_CORNER_OBJ_BAR);
                break;
            case KonyCornerObjectData.ID.TREE:
                Utils.ReplaceSpriteByName(m_spriteObj, SPRITE_NAME_CORNER_OBJ_TREE);
                break;
            case KonyCornerObjectData.ID.STAGE:
                Utils.ReplaceSpriteByName(m_spriteObj, SPRITE_NAME_CORNER_OBJ_STAGE);
                break;
            default:
                Utils.ReplaceSpriteByName(m_spriteObj, SPRITE_NAME_CORNER_OBJ_UNDEFINED);
                m_cornerFixedCover.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// デフォルトの状態で初期化する.
    /// </summary>
    public override void ResetDefault()
    {
        // Fresh data objects get id -1 and an empty name, and the redraw below uses that cleared
        // id.
        SetData(new KonyEventEvidenceData());
        m_cornerData = new KonyCornerObjectData();
        CornerData.id = -1;
        CornerData.name = string.Empty;

        m_tblData = new KonyTableObjectData();
        TableData.id = -1;
        TableData.name = string.Empty;

        m_texture.SetActive(false);
        
        // TYPE comes from the last base initialization; any type other than TABLE or CORNER is
        // treated as a member and returns to the visible placeholder sprite.
        if (TYPE == KonyEvidenceManager.OBJ_TYPE.TABLE)
        {
            ChangeSpriteColor();
        }
        else if (TYPE == KonyEvidenceManager.OBJ_TYPE.CORNER)
        {
            SetCornerObject();
        }
        else
        {
            Utils.ReplaceSpriteByName(m_spriteObj, SPRITE_NAME_MEMBER_OBJ_UNDEFINED);
            m_memberSpriteCover.gameObject.SetActive(false);
            m_spriteObj.gameObject.SetActive(true);
        }
    }

}
