/*
 * Shows a pooled, scrolling list of evidence cards, corners or tables and writes the tapped entry
 * into a touchable object. Start sizes the box collider to the scroll-view anchors, sets up the
 * scroll bar, hides the list and registers the touch handlers. Each SetupList… method hides the
 * pooled items, reuses or creates one item per data entry, binds a tap callback, refreshes the
 * base layout and opens the list. A tapped item's callback calls OnPressBackButton, which locks
 * further taps, closes with a scale tween, runs the back callback, hides and unlocks. OnTouch maps
 * a touch to viewport coordinates and raycasts through the list camera.
 */
using UnityEngine;

public class KonySketchMapScrollListManager : ScrollListManagerBase
{
    [SerializeField]
    private GameObject m_scrollObjRoot;

    [SerializeField]
    private GameObject m_uiRootObj;

    [SerializeField]
    private BoxCollider m_boxCollider;

    protected System.Action m_onBackPressCallBack;

    /// <summary>
    /// True from the moment a close starts until its tween finishes, so extra taps during the
    /// animation are ignored.
    /// </summary>
    private bool m_buttonTapped;

    /// <summary>
    /// ボタンの操作を許可しないフラグをセットします.
    /// </summary>
    public void SetLock()
    {
        m_buttonTapped = true;
    }

    /// <summary>
    /// ボタンの操作を許可しないフラグをリセットします.
    /// </summary>
    public void ResetLock()
    {
        m_buttonTapped = false;
    }

    /// <summary>
    /// ボタンの操作を許可するかどうか.
    /// </summary>
    public bool IsLocked
    {
        get
        {
            // True means button handling should be refused.
            return m_buttonTapped;
        }
    }

    void Start()
    {
        base.Initialize();
        base.Setup();
        Vector3 min = scrollViewLeftBottomAnchor.transform.localPosition;
        Vector3 max = scrollViewRightTopAnchor.transform.localPosition;

        // Centers the collider between the anchors and spans their rectangle, e.g. min (-100,-200)
        // and max (100,200) give center (0,0,0) and size (200,400,0.2).
        m_boxCollider.center = new Vector3((max.x + min.x) / 2.0f, (max.y + min.y) / 2.0f, 0.0f);
        m_boxCollider.size = new Vector3(max.x - min.x, max.y - min.y, 0.2f);

        // Scroll bar length is 90% of the collider height, e.g. 400 gives 360.
        m_scrollBarRoot.Initialize((float)(m_boxCollider.size.y * 0.9f), -1.0f);

        // 最初は自身を非表示にしておく.
        DisableMe();

        // The handler names must match OnTouch and the swipe handler, which are looked up by these
        // strings.
        m_touchCollision.Initialize(this.gameObject, "OnTouch", "OnSwipe", 16.0f);
    }

    public void SetBackButtonCallback(System.Action _act)
    {
        m_onBackPressCallBack = _act;
    }

    public override void SetupListItemData<T>(T _dataList)
    {
        // The generic entry point does nothing; callers use the typed overloads below.
        return;
    }


    public void SetupListItemData(KonyEventEvidenceData[] _dataList, KonyTouchableObjectBase touchableObj, KonyEvidenceManager.OBJ_TYPE _type)
    {
        // Hides every pooled item first, so items left over from a longer earlier list stay hidden
        // and only the first _dataList.Length items are shown again.
        ResetItemData();

        // ここで落としてきたデータからリストのインスタンス化を行う.
        Object listItemPrefab = Resources.Load("Prefabs/Area/Event/Kony/KonySketchMapScrollItem");
        // Used only inside the tap callbacks to read textures from the area cache; the as-cast
        // yields null if the area manager is another type.
        KonyEventAreaManager konyAreaMgr = EL_Singleton<AreaManager>.GetInstance() as KonyEventAreaManager;
        for (int i = 0; i < _dataList.Length; i++)
        {
            KonySketchMapScrollItem dvl;
            // リスト項目要素の追加数および位置の調整を行う.
            if (m_scrollObjList.Count < (i + 1))
            {
                GameObject listObj = (GameObject)Instantiate(listItemPrefab);
                Transform t = listObj.transform;
                t.parent = m_scrollListRoot.transform;
                // Items stack downward by index; reused items keep the position set at creation,
                // which still fits because the position depends only on the index.
                t.localPosition = new Vector3(0.0f, LIST_TOP_SPACE - (i * (LIST_ITEM_SPACE + LIST_HEIGHT)), -1.0f);
                t.localScale = Vector3.one;

                dvl = listObj.GetComponent<KonySketchMapScrollItem>();
                m_scrollObjList.Add(dvl);
            }
            else
            {
                dvl = (KonySketchMapScrollItem)m_scrollObjList[i];
                dvl.gameObject.SetActive(true);
            }

            // Declared inside the loop, so each tap callback captures its own entry and icon path.
            var eviData = _dataList[i];
            string path = Utils.GetCardIconPath(eviData.smallImg);

            dvl.Initialize(path, eviData.cardName);

            // On tap, copies the entry and its cached texture into the touchable object, clears
            // duplicates when the UI manager exists, then closes the list.
            dvl.SetButtonPressedCallback((itemObj) =>
            {
                touchableObj.SetData(eviData);
                Texture2D tex = null;
                konyAreaMgr.GetTextureFromCache(path, ref tex);
                touchableObj.SetTexture(tex);

                if (EL_Singleton<KonySketchMapUIManager>.IsValid())
                {
                    EL_Singleton<KonySketchMapUIManager>.I.ResetDuplicatedObject(touchableObj);
                }
                OnPressBackButton();
            });
        }

        // Layout and swipe range are recomputed after the visible item count changes, then the
        // list opens over 0.5 seconds.
        base.Setup();

        // スワイプ範囲をセットする.
        base.SetupSwipeRange();

        // リストを開く.
        OpenList(0.5f, () =>
        {
        });
    }

    public void SetupListCornerItemData(KonyCornerObjectData[] _dataList, KonyTouchableObjectBase touchableObj, KonyEvidenceManager.OBJ_TYPE _type)
    {
        ResetItemData();

        // ここで落としてきたデータからリストのインスタンス化を行う.
        Object listItemPrefab = Resources.Load("Prefabs/Area/Event/Kony/KonySketchMapScrollItem");
        for (int i = 0; i < _dataList.Length; i++)
        {
            KonySketchMapScrollItem dvl;
            // リスト項目要素の追加数および位置の調整を行う.
            if (m_scrollObjList.Count < (i + 1))
            {
                GameObject listObj = (GameObject)Instantiate(listItemPrefab);
                Transform t = listObj.transform;
                t.parent = m_scrollListRoot.transform;
                t.localPosition = new Vector3(0.0f, LIST_TOP_SPACE - (i * (LIST_ITEM_SPACE + LIST_HEIGHT)), -1.0f);
                t.localScale = Vector3.one;

                dvl = listObj.GetComponent<KonySketchMapScrollItem>();
                m_scrollObjList.Add(dvl);
            }
            else
            {
                dvl = (KonySketchMapScrollItem)m_scrollObjList[i];
                dvl.gameObject.SetActive(true);
            }

            var cornerData = _dataList[i];

            // Corner and table items show only a name, with no image path.
            dvl.Initialize(null, cornerData.name);

            dvl.SetButtonPressedCallback((itemObj) =>
            {
                ((KonySketchMapTouchableObject)touchableObj).SetCornerData(cornerData);
                if (EL_Singleton<KonySketchMapUIManager>.IsValid())
                {
                    EL_Singleton<KonySketchMapUIManager>.I.ResetDuplicatedObject(touchableObj);
                }
                OnPressBackButton();
            });
        }

        base.Setup();

        // スワイプ範囲をセットする.
        base.SetupSwipeRange();

        // リストを開く.
        OpenList(0.5f, () =>
        {
        });
    }

    public void SetupListTableItemData(KonyTableObjectData[] _dataList, KonyTouchableObjectBase touchableObj, KonyEvidenceManager.OBJ_TYPE _type)
    {
        ResetItemData();

        // ここで落としてきたデータからリストのインスタンス化を行う.
        Object listItemPrefab = Resources.Load("Prefabs/Area/Event/Kony/KonySketchMapScrollItem");
        for (int i = 0; i < _dataList.Length; i++)
        {
            KonySketchMapScrollItem dvl;
            // リスト項目要素の追加数および位置の調整を行う.
            if (m_scrollObjList.Count < (i + 1))
            {
                GameObject listObj = (GameObject)Instantiate(listItemPrefab);
                Transform t = listObj.transform;
                t.parent = m_scrollListRoot.transform;
                t.localPosition = new Vector3(0.0f, LIST_TOP_SPACE - (i * (LIST_ITEM_SPACE + LIST_HEIGHT)), -1.0f);
                t.localScale = Vector3.one;

                dvl = listObj.GetComponent<KonySketchMapScrollItem>();
                m_scrollObjList.Add(dvl);
            }
            else
            {
                dvl = (KonySketchMapScrollItem)m_scrollObjList[i];
                dvl.gameObject.SetActive(true);
            }

            var tblData = _dataList[i];

            dvl.Initialize(null, tblData.name);

            // Table entries recolor the sprite instead of clearing duplicated objects.
            dvl.SetButtonPressedCallback((itemObj) =>
            {
                ((KonySketchMapTouchableObject)touchableObj).SetTableData(tblData);
                ((KonySketchMapTouchableObject)touchableObj).ChangeSpriteColor();
                OnPressBackButton();
            });
        }

        base.Setup();

        // スワイプ範囲をセットする.
        base.SetupSwipeRange();

        // リストを開く.
        OpenList(0.5f, () =>
        {
        });
    }

    /// <summary>
    /// 各ItemListの画像を取ってくる.
    /// </summary>
    void RequestImage()
    {
        // Only active items request images, so hidden pool items beyond the current list don't
        // fetch.
        for (int i = 0; i < m_scrollObjList.Count; i++)
        {
            if (m_scrollObjList[i].gameObject.activeSelf == false)
                continue;
            ((KonySketchMapScrollItem)m_scrollObjList[i]).RequestImage();
        }
    }

    /// <summary>
    /// 持っているItemDataだけを非表示にする.
    /// </summary>
    void ResetItemData()
    {
        // Safe on a null or empty pool; nothing to hide.
        if (m_scrollObjList != null && 0 < m_scrollObjList.Count)
        {
            int num = m_scrollObjList.Count;
            for (int i = 0; i < num; i++)
            {
                m_scrollObjList[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 自身を表示する.
    /// </summary>
    public override void OpenList(float time, System.Action _callback)
    {
        // 自分自身をいるようにする.
        EnableMe();
        // Collapses the y scale to 0, then tweens it to 1; iTween calls onScaleMoveComplete on
        // this object with _callback when done.
        transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);
        iTween.ScaleTo(this.gameObject, iTween.Hash(
            "y", 1.0f,
            "time", time, 
            "islocal", true,
            "oncomplete", "onScaleMoveComplete",
            "oncompleteparams", _callback,
            "oncompletetarget", this.gameObject)
        );
    }

    /// <summary>
    /// Receives the caller's callback through oncompleteparams; a null callback is skipped.
    /// </summary>
    void onScaleMoveComplete(System.Action _act)
    {
        if (_act != null)
        {
            _act();
        }
    }

    /// <summary>
    /// 自身を閉じる.
    /// </summary>
    public override void CloseList(float time, System.Action _callback)
    {
        // Only shrinks the list; hiding is left to the callback, as OnPressBackButton does.
        iTween.ScaleTo(this.gameObject, iTween.Hash(
            "y", 0.0f,
            "time", time,
            "islocal", true,
            "oncomplete", "onScaleMoveComplete",
            "oncompleteparams", _callback,
            "oncompletetarget", this.gameObject)
        );
    }

    /// <summary>
    /// 自分自身をアクティブ化する.
    /// </summary>
    void EnableMe()
    {
        SetMyObjActive(true);
    }


    /// <summary>
    /// 自分自身を非アクティブ化する.
    /// </summary>
    void DisableMe()
    {
        SetMyObjActive(false);
    }

    /// <summary>
    /// Only the scroll root, touch object and UI root are toggled; this manager's own GameObject
    /// stays active, so the tweens targeting it can still run.
    /// </summary>
    void SetMyObjActive(bool _flag)
    {
        m_scrollObjRoot.SetActive(_flag);
        m_touchCollision.gameObject.SetActive(_flag);
        m_uiRootObj.SetActive(_flag);
    }

    /// <summary>
    /// このリストを閉じる.
    /// </summary>
    void OnPressBackButton()
    {
        // A second tap while the close tween runs does nothing.
        if (IsLocked)
        {
            return;
        }

        SetLock();
        // Runs the back callback first, then hides, then unlocks, so no new close can start before
        // the list is hidden.
        System.Action callBack = () =>
        {
            if (m_onBackPressCallBack != null)
            {
                m_onBackPressCallBack();
            }
            DisableMe();
            ResetLock();
        };

        CloseList(0.5f, callBack);
    }

    protected override void OnTouch(TouchCollision.TouchParam param)
    {
        if (!m_pressEnable)
        {
            return;
        }

        Vector3 pos = param.pos;

        // hitCollPos is the hit rectangle's center; "max" is center minus half size and "min"
        // center plus half size, so halfSize actually holds the full width and height.
        Vector3 hitCollPos = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f);
        Vector3 max = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f) - new Vector3(param.hitColl.width / 2.0f, param.hitColl.height / 2.0f, 0.0f);
        Vector3 min = param.hitCollPos + new Vector3(param.hitColl.x, param.hitColl.y, 0.0f) + new Vector3(param.hitColl.width / 2.0f, param.hitColl.height / 2.0f, 0.0f);

        Vector2 halfSize = new Vector2(min.x - max.x, min.y - max.y);
        // Maps the touch into -1..1 across the rectangle, then into 0..1 viewport space, e.g.
        // width 200 centered at x=0 and touch x=50 give 0.5, then 0.75.
        Vector2 in_vec = new Vector2((pos.x - hitCollPos.x) / (halfSize.x / 2.0f), (pos.y - hitCollPos.y) / (halfSize.y / 2.0f));
        in_vec = (in_vec + new Vector2(1, 1)) / 2;

        pos.x = in_vec.x;
        pos.y = in_vec.y;

        pos.z = m_scrollListCamera.transform.position.z - m_scrollListCamera.nearClipPlane;

        // スクリーン座標に変換
        Ray ray = m_scrollListCamera.ViewportPointToRay(pos);
        RaycastHit hit;
        // Only a button named "BgCollider" reacts; scrolling is stopped before its callback so the
        // list doesn't keep drifting.
        if (Physics.Raycast(ray, out hit, 1000.0f))
        {
            EX2D_Button button = hit.collider.GetComponent<EX2D_Button>();
            if (button != null)
            {
                if (button.name == "BgCollider")
                {
                    m_swipeListCtrl.speed = 0.0f;
                    m_swipeListCtrl.State = ScrollListCtrl.STATE.IDLE;
                    button.InvokeCallBack();
                }
            }
        }
    }

}
