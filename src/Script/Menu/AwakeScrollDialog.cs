/*
 * Builds a scrolling dialog that lists awake skills grouped into regions, each region with an
 * optional header. Open instantiates the dialog prefab under this object. CreateView then makes a
 * "Regions" root that holds one "Region" child per RegionData, stacked downward. Each region
 * places its header and then one CardAwakeItem per SkillInfo, and every placed piece gets a
 * UIScrollListItem with its size. The root is handed to ScrollViewDialog.Initialize together with
 * the close callback, which is instead called at once when the dialog cannot be created. The
 * AwakeItem prefab is loaded once and cached in a static field shared by all instances.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

/// <summary>
/// 覚醒能力（スキル）のスクロールリスト用ダイアログ
/// </summary>
public class AwakeScrollDialog : MonoBehaviour
{
    //=========================================================================
    // 変数
    //=========================================================================
    /// <summary>
    /// 覚醒能力リストのアイテム高さ
    /// </summary>
    private const float AWAKE_ITEM_HEIGHT = 65.12f;
    
    /// <summary>
    /// 覚醒能力リストのアイテム縮小率
    /// </summary>
    public const float AWAKE_LIST_ITEM_SHRINK_RATIO = 0.88f;

    /// <summary>
    /// ScrollListの要素プレハブ
    /// </summary>
    private static GameObject awakeItemPrefab;

    //=========================================================================
    // 関数
    //=========================================================================

    /// <summary>
    /// プレハブを取得(Runtime時の外積化処理  ScrollListで使用)
    /// </summary>
    /// <returns>プレハブ</returns>
    private static GameObject GetAwakeItemPrefab()
    {
        // A failed load leaves the field null, so the next call tries Resources.Load again.
        if (awakeItemPrefab == null)
        {
            awakeItemPrefab = Resources.Load<GameObject>("Prefabs/Card/AwakeItem");
        }
        return awakeItemPrefab;
    }
    
    //-------------------------------------------------------------------------

    /// <summary>
    /// スクロールリスト付きダイアログを開く
    /// </summary>
    /// <param name="dataList">開くリストのデータ</param>
    /// <param name="onCompleteCloseDelegate">ダイアログを閉じる時に呼ばれるコールバック(データ削除等、後処理に使う)</param>
    public void Open(List<RegionData> dataList, Action onCompleteCloseDelegate)
    {
        var scrollView = this.CreateScrollView(this.transform);
        // The callback still runs on failure so the caller's cleanup happens, because no dialog
        // exists to call it on close.
        if (scrollView == null)
        {
            //失敗した場合は完了デリゲートを呼んどく(呼び出し先で消したりしてるので)
            onCompleteCloseDelegate();
            return;
        }
        //以下、成功した場合
        var scrollViewContents = CreateView(dataList);
        // The close callback is handed to the dialog, which takes over calling it; the empty
        // strings and null are passed as they are.
        scrollView.Initialize(string.Empty, string.Empty, scrollViewContents, onCompleteCloseDelegate, null, true);
        scrollView.Open();
    }

    /// <summary>
    /// スクロールリスト付きダイアログの作成
    /// </summary>
    /// <param name="parent">親</param>
    private ScrollViewDialog CreateScrollView(Transform parent)
    {
        var scrollViewObj = (GameObject)Instantiate(Resources.Load("Prefabs/Area/Event/UHG/AreaAwakeInfoScrollDialog"));
        if (scrollViewObj == null)
        {
            return null;
        }
        scrollViewObj.transform.parent = parent;
        var pos = scrollViewObj.transform.localPosition;
        // Keeps the prefab's local x and y and sets only local z to -40 under the parent.
        pos.z = -40.0f;
        scrollViewObj.transform.localPosition = pos;

        var scrollView = scrollViewObj.GetComponent<ScrollViewDialog>();
        if (scrollView == null)
        {
            // Without a ScrollViewDialog the instance is destroyed, not left in the scene, before
            // null is returned.
            Destroy(scrollViewObj);
            return null;
        }
        scrollView.SetWindowLocalScale(Vector3.one);
        return scrollView;
    }

    /// <summary>
    /// 中身のビュー作成
    /// </summary>
    /// <param name="dataList">リストのデータ</param>
    /// <returns>中身のビュー</returns>
    private static GameObject CreateView(List<RegionData> dataList)
    {
        var viewObj = new GameObject("Regions");
        CreateContents(dataList, viewObj.transform);
        return viewObj;
    }

    /// <summary>
    /// 中身の生成
    /// </summary>
    /// <param name="dataList">中身の元となるデータのリスト</param>
    /// <param name="parent">親</param>
    private static void CreateContents(List<RegionData> dataList, Transform parent)
    {
        // A null list leaves the "Regions" root empty instead of failing.
        if (dataList == null)
        {
            return;
        }
        var height = 0.0f;
        for (int i = 0; i < dataList.Count; i++)
        {
            // CreateRegion returns a negative extent because regions grow downward, so adding it
            // lowers the next region's top. Example with default intervals, a header and two
            // skills: the first region returns -(65.12 + 2 × 67.12) = -199.36, so the second
            // region is placed at y = -199.36.
            height += CreateRegion(dataList[i], height, parent);
        }
    }
    
    /// <summary>
    /// 領域の生成
    /// </summary>
    /// <param name="regionData">領域の元となるデータ</param>
    /// <param name="height">配置する高さ</param>
    /// <param name="parent">親</param>
    /// <returns>生成した領域の長さ（高さ）</returns>
    private static float CreateRegion(RegionData regionData, float height, Transform parent)
    {
        if (regionData == null)
        {
            // A null entry adds no height, so the next region takes its place.
            return 0.0f;
        }
        
        var regionObj = new GameObject("Region");
        regionObj.transform.parent = parent;
        regionObj.transform.localPosition = new Vector3(0f, height, -1);

        //サイズの調整用変数
        var regionY = 0.0f;
        
        var title = CreateRegionTitle(regionData, regionY, regionObj.transform);
        //タイトルが作られた場合、位置をずらす。
        if (title != null)
        {
            // Only a created header reserves titleInterval; without one the first skill starts at
            // y = 0.
            regionY -= regionData.titleInterval;
        }
        
        for (var i = 0; i < regionData.skillInfoList.Count; ++i)
        {
            var skillInfo = regionData.skillInfoList[i];
            // regionY steps down by skillInterval after every entry, including entries that
            // CreateAwakeInfo skips, so a skipped skill still leaves a gap.
            CreateAwakeInfo(skillInfo, regionY, regionObj.transform);
            regionY -= regionData.skillInterval;
        }
        
        // The region's total extent as a negative number, which CreateContents uses as the offset
        // for the next region.
        return regionY;
    }

    /// <summary>
    /// 覚醒能力の生成
    /// </summary>
    /// <param name="skillInfo">覚醒能力のデータ</param>
    /// <param name="height">配置する高さ</param>
    /// <param name="parent">親</param>
    private static void CreateAwakeInfo(RegionData.SkillInfo skillInfo, float height, Transform parent)
    {
        // Entries without SkillData produce no object, but CreateRegion has already reserved their
        // space.
        if (skillInfo == null || skillInfo.skillData == null)
        {
            return;
        }

        //覚醒能力スキルを生成
        var awakeItemPrefab = GetAwakeItemPrefab();
        if (awakeItemPrefab == null)
        {
            return;
        }
        var awakeItemObj = (GameObject)Instantiate(awakeItemPrefab);
        if (awakeItemObj == null)
        {
            return;
        }
        var awake = awakeItemObj.GetComponent<CardAwakeItem>();
        if (awake == null)
        {
            return;
        }
        awake.SetItem(skillInfo.skillData, skillInfo.isOn);
        awake.transform.parent = parent;
        // The item is placed at x = -10 and z = -5 inside the region; the header uses z = -10.
        awake.transform.localPosition = new Vector3(-10f, height, -5f);
        // Items are drawn at 0.88 of the prefab's size.
        awake.transform.localScale = Vector3.one * AWAKE_LIST_ITEM_SHRINK_RATIO;
        Utils.SetLayerChildren(awake.gameObject, "CustomUI");

        var component = awake.gameObject.AddComponent<UIScrollListItem>();
        // The offset is (-width/2, height/2): -347.6/2 = -173.8 and 65.12/2 = 32.56. The spacing
        // between items comes from skillInterval (67.12 by default), not from this height.
        component.Size = new Vector2(347.6f, AWAKE_ITEM_HEIGHT);
        component.Offset = new Vector2(-173.8f, 32.56f);
    }

    /// <summary>
    /// 領域ヘッダの生成
    /// </summary>
    /// <param name="regionData">領域の情報データ</param>
    /// <param name="height">配置する高さ</param>
    /// <param name="parent">親</param>
    /// <returns>生成した領域ヘッダの情報</returns>
    private static AwakeScrollDialogRegionTitle CreateRegionTitle(RegionData regionData, float height, Transform parent)
    {
        var titlePrefab = regionData.titlePrefab;
        // Without a prefab the region gets no header, and CreateRegion then reserves no
        // titleInterval.
        if (titlePrefab == null)
        {
            //作らない
            return null;
        }
        //領域ヘッダを生成
        var titleObj = (GameObject)Instantiate(titlePrefab);
        if (titleObj == null)
        {
            return null;
        }
        var title = titleObj.GetComponent<AwakeScrollDialogRegionTitle>();
        if (title == null)
        {
            return null;
        }
        // This runs right after Instantiate, so the title's Awake has already filled its renderer
        // and text references; the texture is used if set, otherwise the title string.
        title.Initialize(regionData);
        
        title.transform.parent = parent;
        title.transform.localPosition = new Vector3(0.0f, height, -10);
        title.transform.localScale = Vector3.one;
        Utils.SetLayerChildren(title.gameObject, "CustomUI");

        var component = title.gameObject.AddComponent<UIScrollListItem>();
        // The same half-size rule applies: a size of 300 × 60 gives an offset of (-150, 30).
        component.Size = new Vector2(300.0f, 60.0f);
        component.Offset = new Vector2(-150.0f, 30.0f);

        return title;
    }

    //=========================================================================
    // 内部クラス
    //=========================================================================
    /// <summary>
    /// 領域ヘッダデータ/設定に使うデータ
    /// </summary>
    public class RegionData
    {
        /// <summary>
        /// タイトル文字列テキスト
        /// </summary>
        public string title;

        /// <summary>
        /// タイトル文字列テクスチャ
        /// </summary>
        public Texture2D titleTexture;

        /// <summary>
        /// タイトル領域の間隔
        /// </summary>
        public float titleInterval = 65.12f;

        /// <summary>
        /// スキル領域の間隔
        /// </summary>
        public float skillInterval = 67.12f;

        /// <summary>
        /// 覚醒能力情報データ
        /// </summary>
        public List<SkillInfo> skillInfoList;

        /// <summary>
        /// ヘッダで使われるprefab
        /// </summary>
        public GameObject titlePrefab;
        
        /// <summary>
        /// Pairs one skill with its flag; CreateAwakeInfo passes both to CardAwakeItem.SetItem.
        /// </summary>
        public class SkillInfo
        {
            /// <summary>
            /// 覚醒能力のスキル
            /// </summary>
            public SkillData skillData;
            /// <summary>
            /// 有効かどうかのフラグ
            /// </summary>
            public bool isOn;
        }
    }
}
