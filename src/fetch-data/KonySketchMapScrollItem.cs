/*
 * A scroll-list row that shows a text label and, when an icon path is given, an icon texture.
 * Initialization hides the row, sets its text and path, then RequestImage either applies a cached
 * texture at once or asks the area manager to download it. The row is made visible again only
 * inside RequestImage's callback. Presses are forwarded to a registered callback together with the
 * row itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


public class KonySketchMapScrollItem : ScrollListItem
{
    /// <summary>
    /// Label position used when an icon path is set; without one the label moves to x = 0.
    /// </summary>
    private static readonly Vector3 TEXT_DEFAULT_POS = new Vector3(42f, 0f, -3f);
    private static readonly Vector3 TEXT_NO_TEXTURE_POS = new Vector3(0f, 0f, -3f);

    [SerializeField]
    protected GameObject m_rootObj;
    [SerializeField]
    protected SysFontText m_sysFontText;
    [SerializeField]
    protected GameObject m_itemImg;

    protected System.Action<KonySketchMapScrollItem> m_ButtonPressCallback;

    protected string m_iconPath;
    protected int m_id;

    public string IconPath
    {
        get
        {
            return m_iconPath;
        }
    }
    public int ID
    {
        get
        {
            return m_id;
        }
    }

    public void Initialize(string _iconPath, string _text)
    {
        // The row stays hidden until RequestImage's callback runs.
        SetMeDeactive();

        m_sysFontText.Text = _text;
        m_iconPath = _iconPath;

        RequestImage();
    }

    public void InitializeTableItem(string _text)
    {
        m_sysFontText.Text = _text;
        SetMeDeactive();

        // An empty path makes RequestImage hide the image and show the row immediately, with no
        // download.
        m_iconPath = String.Empty;
        RequestImage();
    }

    public void SetTextColor(Color _color)
    {
        m_sysFontText.FontColor = _color;
    }

    public void SetButtonPressedCallback(Action<KonySketchMapScrollItem> _act)
    {
        m_ButtonPressCallback = _act;
    }

    public void RequestImage()
    {
        // Returning here skips the callback, so a row hidden by Initialize stays hidden.
        if (!AreaManager.IsValid()) return;

        List<string> requestCache = new List<string>();
        Texture2D tex = null;

        KonyEventAreaManager konyAreaMgr = AreaManager.GetInstance() as KonyEventAreaManager;
        if (!string.IsNullOrEmpty(m_iconPath))
        {
            if (konyAreaMgr.GetTextureFromCache(m_iconPath, ref tex))
            {
                SetTexture(tex);
            }
            else
            {
                // Only a cache miss is queued, so the list holds at most this one path.
                requestCache.Add(m_iconPath);
            }
            m_sysFontText.transform.localPosition = TEXT_DEFAULT_POS;
        }
        else
        {
            m_sysFontText.transform.localPosition = TEXT_NO_TEXTURE_POS;
            m_itemImg.SetActive(false);
        }

        // Runs either immediately or after the download, and checks the cache again to pick up a
        // fetched texture. If the texture is still missing, the row is shown without a new
        // texture.
        Action callback = () =>
        {
            if (konyAreaMgr.GetTextureFromCache(m_iconPath, ref tex))
            {
                SetTexture(tex);
            }

            SetMeActive();
        };

        if (0 < requestCache.Count)
        {
            konyAreaMgr.ImageDownloadRequest(requestCache, callback);
        }
        else
        {
            callback();
        }
    }

    void SetTexture(Texture2D _tex)
    {
        m_itemImg.renderer.material.mainTexture = _tex;
        
        // Re-enables an image that an earlier empty-path request had hidden.
        m_itemImg.SetActive(true);
    }

    public Texture2D GetIconImage()
    {
        return (Texture2D)m_itemImg.renderer.material.mainTexture;
    }

    protected void SetMeActive()
    {
        SetMyActive(true);
    }

    protected void SetMeDeactive()
    {
        SetMyActive(false);
    }

    protected void SetMyActive(bool _flag)
    {
        m_rootObj.SetActive(_flag);
    }

    /// <summary>
    /// Passing this row lets the handler tell which item was pressed. Nothing happens if no
    /// callback is registered.
    /// </summary>
    protected virtual void OnPressedButton()
    {
        if (m_ButtonPressCallback != null)
        {
            m_ButtonPressCallback(this);
        }
    }
}
