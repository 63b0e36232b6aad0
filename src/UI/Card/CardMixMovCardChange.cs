/*
 * Dresses one card model in the card mix or evolution animation with the right texture and rank
 * icons. Start reads this component's slot number and looks up card info in MixCardScene or
 * EvolCardScene, chosen by EditCardManager's current category. CardChanges then branches on the
 * serialized CardType. Original and material cards draw their own info. Evolution cards draw the
 * result card, fetched through helpers that use EvolCardScene when it exists and fall back to
 * MixCardScene. RaceMarkSet then shows the star icons for the card's race. CardChanges first hides
 * the SS set and the legend effect, so only the branches that re-enable them show them.
 */
using UnityEngine;

/// <summary>
/// カード合成演出用のカードのMeshに対するデリゲートクラス.
/// 3Dオブジェクトのモーションに同期してレンダラーを差し替える
/// </summary>
public class CardMixMovCardChange : MonoBehaviour
{
    /// <summary>
    /// カードが何者であるかを判別するための便宜クラス
    /// 演出のトリガーはレンダラーを差し替える仕組みなので、
    /// 演出素材（モデル）一つのカードに対して、複数タイプの合成演出を行わせたいとき
    /// レンダラーの切り替えでは、差し替わる対象が重複し、区別することが不可能になる。
    /// そのため、モデル自身の識別子を取れるようにする.
    /// </summary>
    protected enum CardType
    {
        UNDEFINED = 0,
        ORIGINAL = 1,            //!< 元カード
        MATERIALS = 2,           //!< 素材カード
        EVOLUTION_ANIMATION = 3, //!< 進化演出用のカード
        EVOLUTION_COMPLETE = 4,  //!< 進化後のカード
        MAX,
    }

    //! 外部から、このデリゲートがどのテクスチャを使用すべきか指示するための番号
    [SerializeField]
    private int m_materialCardId;

    //! 自分が何者であるかを判別するためのID
    [SerializeField]
    private CardType m_cardType;

    // 下位クラスで使用するカード(メッシュが入った３Ｄオブジェクト)
    // 
    public GameObject CardChara;  //!< SR以下のcardchara
    public GameObject CardCharaSS;  //!< SS時のsardchara
    public GameObject CardCharaLegend; //!< レジェ時のcharachara
    public GameObject CardCharaSSObject; //!< SSカード一式を保持するオブジェクト
    public GameObject CardCharaSSBG;    //!< SSの背景
    // 極限、覚醒、器化の星アイコン
    public GameObject EvolMark_Obj;
    public GameObject SSEvolMark_Obj; // SS用
    public GameObject AwakeMark_Obj;
    public GameObject SSAwakeMark_Obj; // SS用
    public GameObject ExpMark_Obj;
    public GameObject SSExpMark_Obj; // SS用

    public GameObject LegendCardEffectRoot;//!< レジェンドカードの背景エフェクトのルート

    //================================
    // EXAWAKE icon 追加用のメンバ
    //================================
    private GameObject m_exAwakeIcon;
    /// <summary>
    /// Local transform for the EX awake icon, applied after it is parented to CardChara.
    /// </summary>
    protected readonly Vector3 ICON_POSITION = new Vector3(-0.1186f, -0.2412f,-0.2412f);
    protected readonly Vector3 ICON_EULAR_ROTATION = new Vector3(0.69f,0f,0f);
    protected readonly Vector3 ICON_SCALE = new Vector3(0.0042f,0.0042f,0.0042f);
    protected const string EX_AWAKE_STAMP_PATH = "Prefabs/Card/_Hoshi/ExAwakeMark3D";

    //! 極限化、覚醒、器化カードで表示される星アイコンを表示するかどうか
    [SerializeField]
    private bool m_isShowMark = true;

    /// <summary>
    /// Applied only to material cards of rarity 11 or more, in CardChangesMaterialCard.
    /// </summary>
    Shader m_MaterialLegendShader = Shader.Find("Unlit/Transparent");

    /// <summary>
    /// Swapped onto the matching mark's material when info.resetType hits the value checked in
    /// RaceMarkSet.
    /// </summary>
    private static readonly string TEXTURE_PATH_DIS_EXP = "Textures/CardStatusView/BigIcons/dis_kyouka_big";
    private static readonly string TEXTURE_PATH_DIS_AWAKE = "Textures/CardStatusView/BigIcons/dis_awake_senzai_big";

    private int GetMaterialCardId
    {
        get { return this.m_materialCardId; }
    }

    private CardType MyCardType
    {
        get { return this.m_cardType; }
    }

    //! カードタイプを判定するための便宜プロパティ
    private bool IsOriginal
    {
        get { return (this.MyCardType == CardType.ORIGINAL); }
    }
    private bool IsMaterials
    {
        get { return (this.MyCardType == CardType.MATERIALS); }
    }
    private bool IsEvolAnimationCard
    {
        get { return (this.MyCardType == CardType.EVOLUTION_ANIMATION); }
    }
    private bool IsEvolutedCard
    {
        get { return (this.MyCardType == CardType.EVOLUTION_COMPLETE); }
    }

    // Use this for initialization
    void Start()
    {
        // A CardChara with an empty name skips all setup and leaves the model as authored.
        string in_name = string.Empty;
        in_name = this.CardChara.name;
        bool isEvolMode = false;

        if (in_name != string.Empty)
        {
            EditCardInfo info = null;
            int totalCardCount = 0;

            if (EL_Singleton<EditCardManager>.GetInstance().CurrentCategory == EditCardManager.Category.MIX)
            {

                MixCardScene mcs = EL_Singleton<MixCardScene>.GetInstance();
                // After evolution, the card count comes from the length of materialBuffForEvol
                // rather than GetMixCount.
                if(mcs.isMixAfterEvol)
                {
                    info = mcs.GetInfoByIndexMixAfter(this.GetMaterialCardId);
                    totalCardCount = mcs.materialBuffForEvol.Length;
                }
                else
                {
                    info = mcs.GetInfoByIndex(this.GetMaterialCardId);
                    totalCardCount = mcs.GetMixCount();
                }
                isEvolMode = false;
            }
            else if (EL_Singleton<EditCardManager>.GetInstance().CurrentCategory == EditCardManager.Category.EVOL)
            {
                info = EL_Singleton<EvolCardScene>.GetInstance().GetInfoByIndex(this.GetMaterialCardId);
                totalCardCount = EL_Singleton<EvolCardScene>.GetInstance().GetTotalCardCount();
                isEvolMode = true;
            }

            // Info stays null when the category is neither MIX nor EVOL, or when the slot lookup
            // returns nothing; either way the whole object is deactivated.
            if (info != null)
            {
                CardChanges(in_name, info, totalCardCount, isEvolMode);

                RaceMarkSet(in_name, info, isEvolMode);
            }
            else
            {
                // バッファ参照を外したので、あり得ない状況。デバック用
                // Debug control. This cannot happen because buffer array has been deleted.
                gameObject.SetActive(false);

            }
        }
    }

    void RaceMarkSet(string in_name, EditCardInfo info, bool isEvolMode)
    {
        // Evolution animation and completed cards, or any card with m_isShowMark off, get the
        // marks deactivated rather than just their renderers hidden.
        if(IsEvolAnimationCard || IsEvolutedCard || (!m_isShowMark) )
        {
            this.DisableMark();
            return;
        }
        // Hides every mark renderer first, so that only the pair chosen by race below stays
        // visible.
        HideMark();

        // マーキング用素材の画像テクスチャーをロードする

        // 極限
        if (info.race == 1)
        {
            this.SetMarkVisible(this.EvolMark_Obj);
            this.SetMarkVisible(this.SSEvolMark_Obj);
        }
        // 覚醒
        else if (info.race == 2)
        {
            this.SetMarkVisible(AwakeMark_Obj);
            this.SetMarkVisible(SSAwakeMark_Obj);

            // Only the non-SS awake mark gets the alternate texture; the SS mark keeps its
            // authored texture.
            if (info.resetType == 2)
            {
                AwakeMark_Obj.renderer.material.mainTexture = (Texture)Resources.Load(TEXTURE_PATH_DIS_AWAKE);
            }
        }
        // 極化
        else if (info.race == 3)
        {
            this.SetMarkVisible(this.ExpMark_Obj);
            this.SetMarkVisible(this.SSExpMark_Obj);

            if (info.resetType == 1)
            {
                ExpMark_Obj.renderer.material.mainTexture = (Texture)Resources.Load(TEXTURE_PATH_DIS_EXP);
            }
        }
        // EX覚醒
        else if( info.race == 4 )
        {
            // exawakeオブジェクトの生成
            if( this.m_exAwakeIcon == null && CardChara != null)
            {
                // The icon is parented under CardChara and placed with the ICON_ constants. It is
                // only created when CardChara is set.
                GameObject exAwakeIcon = Instantiate(Resources.Load(EX_AWAKE_STAMP_PATH)) as GameObject;

                Transform iconTf = exAwakeIcon.transform;
                iconTf.parent = this.CardChara.transform;
                iconTf.localPosition = this.ICON_POSITION;
                iconTf.localRotation = Quaternion.Euler(ICON_EULAR_ROTATION);
                iconTf.localScale = this.ICON_SCALE;
            }
        }

        // 進化カードでは印を付けない

    }

    /// <summary>
    /// 星アイコンを全部隠す
    /// </summary>
    void HideMark()
    {
        // Unlike DisableMark, this also covers m_exAwakeIcon. A null entry is skipped by the check
        // in SwitchRendererEnable.
        this.SetMarkInvisible(this.EvolMark_Obj);
        this.SetMarkInvisible(this.SSEvolMark_Obj);
        this.SetMarkInvisible(this.AwakeMark_Obj);
        this.SetMarkInvisible(this.SSAwakeMark_Obj);
        this.SetMarkInvisible(this.ExpMark_Obj);
        this.SetMarkInvisible(this.SSExpMark_Obj);
        this.SetMarkInvisible(this.m_exAwakeIcon);
    }

    /// <summary>
    /// アタッチされているゲームオブジェクトが、
    /// 覚醒・合成・極化で使用しない状況時の処理
    /// </summary>
    void DisableMark()
    {
        this.SetMarkDisabled(this.EvolMark_Obj);
        this.SetMarkDisabled(this.SSEvolMark_Obj);
        this.SetMarkDisabled(this.AwakeMark_Obj);
        this.SetMarkDisabled(this.SSAwakeMark_Obj);
        this.SetMarkDisabled(this.ExpMark_Obj);
        this.SetMarkDisabled(this.SSExpMark_Obj);
    }


    /// <summary>
    /// アタッチされるオブジェクトのレンダラの有効、無効を切り替える
    /// </summary>
    /// <param name="_obj">_enabled.</param>
    void SwitchRendererEnable(GameObject _obj, bool _enabled){
        // Objects that are missing or have no renderer are skipped, so marks not wired on a model
        // are ignored.
        if ( CheckCanShowMark(_obj) ){
            _obj.renderer.enabled = _enabled;
        }
    }


    /// <summary>登録オブジェクトの表示をOFFにする</summary>
    /// <param name="obj">登録オブジェクト</param>
    void SetMarkInvisible(GameObject obj) { SwitchRendererEnable(obj, false); }
    /// <summary>登録オブジェクトの表示をONにする</summary>
    /// <param name="obj">登録オブジェクト</param>
    void SetMarkVisible(GameObject obj) { SwitchRendererEnable(obj, true); }

    /// <summary>
    /// ゲームオブジェクトに設定されているアクティブを非アクティブにする
    /// </summary>
    /// <param name="_obj"></param>
    void SetMarkDisabled(GameObject _obj){

        if ( CheckCanShowMark(_obj) ){
            _obj.SetActive(false);
        }
    }


    /// <summary>存在チェック</summary>
    /// <param name="target">選ばれたオブジェクト</param>
    /// <returns>存在する場合はtrueを返却する。</returns>
    bool CheckCanShowMark(GameObject target)
    {
        // True only when the object exists and has a renderer. DisableMark also uses this, so an
        // object without a renderer is never deactivated.
        if ( target != null && target.renderer != null )
        {
            return true;
        }

        return false;
    }

    // 下位クラス CardCharaのテクスチャをシーン内で違うカード(進化と素材、合成)に
    // (１０枚の素材カード、裏のカード、進化後のカード等)変えます。
    // 進化しなかった時は下絵のカードは無いです
    // in_name = 流れてくるオブジェクト名
    // info =カードの情報、従ってテクスチャも
    // totalCardCount =　シーンにまんまくた画像を貼らなければならないカードの数
    // 
    void CardChanges(string in_name, EditCardInfo info, int totalCardCount, bool isEvolMode)
    {

        // SS用のレンダラーの非表示
        if (this.CardCharaSSObject != null)
        {
            // Resets the shared SS and legend state before the per-type branch.
            CardCharaSSObject.SetActive(false);
        }

        // レジェの背景アニメーションを非表示
        if (this.LegendCardEffectRoot != null)
        {
            this.LegendCardEffectRoot.SetActive(false);
        }

        switch (this.MyCardType)
        {
            case CardType.ORIGINAL:
                this.SetOriginalCard(info);
                break;

            case CardType.MATERIALS:
                // For example, with totalCardCount 5, slots up to 5 get textures and slot 6 or
                // higher has its renderer turned off.
                if (this.GetMaterialCardId <= totalCardCount)
                {
                    this.CardChangesMaterialCard(info);
                }
                else
                {
                    // 「7枚以上、素材カードを置けて挿す」問題の解決のためにバグチックな見栄えを抑制する
                    CardChara.renderer.enabled = false;
                }
                break;

            // The animation card shows the result card's big texture, with no rarity handling.
            case CardType.EVOLUTION_ANIMATION:
                // 演出用カード
                Texture2D evolTex = this.GetResultCardTexture();
                // 下絵を貼る
                CardChara.renderer.material.mainTexture = evolTex;
                break;

            case CardType.EVOLUTION_COMPLETE:
                // 進化後のカード
                this.SetEvolutionCompletedCard(info);
                break;

            default:
                CardChara.renderer.enabled = false;
                break;
        }
    }

    /// <summary>
    /// 「元カード」を表しているレンダラーの取り扱い変更を行います
    /// </summary>
    /// <param name="info">「元カード」を表すカード情報</param>
    void SetOriginalCard(EditCardInfo info)
    {
        // Rarity 11 or more takes the legend branch and 9 or 10 the SS branch. Both need
        // CardCharaSS set; otherwise even high rarities use the plain CardChara texture.
        if ((CardCharaSS != null) && (info.rarity >= 9))
        {
            if (info.rarity >= 11)
            {
                // レジェの場合反転テクスチャを差し替える
                Texture tmpTex = this.CardCharaLegend.renderer.material.mainTexture;
                // Swaps textures: the legend renderer's current texture moves to CardCharaSS, and
                // the legend renderer takes this card's transparent middle texture.
                CardCharaLegend.renderer.material.mainTexture = info.middleTransTexWithFrame;
                CardCharaSS.renderer.material.mainTexture = tmpTex;

                // regend
                if (CardCharaSSBG != null)
                {
                    int type = info.type;
                    Texture2D legTex = (Texture2D)Resources.Load(Utils.GetLegendCardBackgroundPath(type));
                    CardCharaSSBG.renderer.material.mainTexture = legTex;

                    // Zが合成の進行によって前後するので、強制的に0に
                    Vector3 pos = CardCharaSSBG.transform.localPosition;
                    // Pins the background depth to 0 regardless of where the animation left it.
                    pos.z = 0;
                    CardCharaSSBG.transform.localPosition = pos;
                }

                if (LegendCardEffectRoot != null)
                {
                    LegendCardEffectRoot.SetActive(true);
                }
            }
            else
            {
                // スーパー（LEGEND以下）の場合に反転テクスチャを差し替える
                CardCharaSS.renderer.material.mainTexture = info.middleTransTexWithFrame;


                // SSの背景色を着ける
                if (CardCharaSSBG != null)
                {
                    int type = info.type;
                    Texture2D ssTex = (Texture2D)Resources.Load(Utils.GetSSCardBackgroundPath(type));
                    CardCharaSSBG.renderer.material.mainTexture = ssTex;
                }
            }

            // SS一式を保持しているオブジェクトをアクティブにする
            CardCharaSSObject.SetActive(true);

            // 表示の都合上、SR以下を非表示にしておく
            CardChara.renderer.enabled = false;
        }
        else
        {
            // Cards below rarity 9, or models without an SS renderer, just take the framed middle
            // texture.
            CardChara.renderer.material.mainTexture = info.middleTexWithFrame;
        }
    }

    /// <summary>
    /// 「合成（進化）完了」を表すカードの取り扱い変更を行います
    /// </summary>
    /// <param name="info">「変化後」のカード情報</param>
    void SetEvolutionCompletedCard(EditCardInfo info)
    {
        Texture2D resultMidTex = GetResultCardMiddleTexture();
        EditCardInfo resultInfo = GetResultCardInfo();
        // Rarity comes from the result card when one is available, otherwise from the passed info.
        // The background type below follows the same rule.
        int resultCardRarity = (resultInfo != null) ? resultInfo.rarity : info.rarity;

        if ((CardCharaSS != null) && (resultCardRarity >= 9))
        {
            if (resultCardRarity >= 11)
            {
                // レジェの場合反転テクスチャを差し替える
                Texture tmpTex = this.CardCharaLegend.renderer.material.mainTexture;
                this.CardCharaLegend.renderer.material.mainTexture = resultMidTex;
                CardCharaSS.renderer.material.mainTexture = tmpTex;

                // 背景はバッファ配列の参照を外したので、共通情報は呼ばれた順番で取得できない
                int type = info.type;
                // For example, if info.type is 2 but the result card's type is 5, the legend
                // background for type 5 is loaded.
                EditCardInfo resultCardInfo = GetResultCardInfo();
                if (resultCardInfo != null)
                {
                    type = resultCardInfo.type;
                }
                if (CardCharaSSBG != null)
                {
                    Texture2D legTex = (Texture2D)Resources.Load(Utils.GetLegendCardBackgroundPath(type));
                    CardCharaSSBG.renderer.material.mainTexture = legTex;

                    // Zが合成の進行によって前後するので、強制的に0に
                    Vector3 pos = this.CardCharaSSBG.transform.localPosition;
                    pos.z = 0;
                    this.CardCharaSSBG.transform.localPosition = pos;
                }

                if (LegendCardEffectRoot != null)
                {
                    LegendCardEffectRoot.SetActive(true);
                }
            }
            else
            {
                // スーパー（LEGEND以下）の場合に反転テクスチャを差し替える
                CardCharaSS.renderer.material.mainTexture = resultMidTex;

                if (CardCharaSSBG != null)
                {
                    // 背景はバッファ配列の参照を外したので、共通情報は呼ばれた順番で取得できない
                    int type = info.type;

                    EditCardInfo resultCardInfo = GetResultCardInfo();
                    if (resultCardInfo != null)
                    {
                        type = resultCardInfo.type;
                    }

                    Texture2D ssTex = (Texture2D)Resources.Load(Utils.GetSSCardBackgroundPath(type));
                    CardCharaSSBG.renderer.material.mainTexture = ssTex;
                }
            }

            // SS一式を保持しているオブジェクトをアクティブにする
            CardCharaSSObject.SetActive(true);

            // 表示の都合上、SR以下を非表示にしておく
            CardChara.renderer.enabled = false;
        }
        else
        {
            CardChara.renderer.material.mainTexture = resultMidTex;
        }
    }

    /// <summary>
    /// 「素材カード」を表しているレンダラーの取り扱い変更を行います
    /// </summary>
    /// <param name="info">「素材カード」を表すカード情報</param>
    void CardChangesMaterialCard(EditCardInfo info)
    {
        // Legend materials switch to the transparent unlit shader before the texture is set.
        if (info.rarity >= 11)
        {
            // レジェの場合反転テクスチャを差し替える
            CardChara.renderer.material.shader = m_MaterialLegendShader;
        }

        CardChara.renderer.material.mainTexture = info.middleTexWithFrame;
    }

    // in_name の末尾に対して決められた番号(0～8)を返すメソッド     
    // in_name = 対象となる名前　このような形です"polySurface7 1" "polySurface7 2" "polySurface7 3"
    int GetCardIndex(string in_name)
    {
        int retValue;

        // Maps an object name to a slot: "card_main" gives 0, "polySurface7" gives 1, and
        // "polySurface7 N" gives N+1 for N from 1 to 7. For example, "polySurface7 3" gives 4. Any
        // other name gives 0.
        if (in_name == "card_main")
        {
            retValue = 0;
        }
        else if (in_name == "polySurface7")
        {
            retValue = 1;
        }
        else if (in_name == "polySurface7 1")
        {
            retValue = 2;
        }
        else if (in_name == "polySurface7 2")
        {
            retValue = 3;
        }
        else if (in_name == "polySurface7 3")
        {
            retValue = 4;
        }
        else if (in_name == "polySurface7 4")
        {
            retValue = 5;
        }
        else if (in_name == "polySurface7 5")
        {
            retValue = 6;
        }
        else if (in_name == "polySurface7 6")
        {
            retValue = 7;
        }
        else if (in_name == "polySurface7 7")
        {
            retValue = 8;
        }
        else
        {
            retValue = 0;
        }
        return retValue;
    }


    // 合成後のカードや進化カード中のオブジェクトからも参照されるので、
    // そこで使用している情報を共通化するための処理
    EditCardInfo GetResultCardInfo()
    {
        // null か MixCardSceneのEvolCardInfoを返す
        EvolCardScene evolScene = EL_Singleton<EvolCardScene>.GetInstance();
        // Uses EvolCardScene when its instance is non-null, otherwise MixCardScene's evolCardInfo.
        // The two texture helpers below choose their source the same way.
        if (evolScene != null)
        {
            return evolScene.GetResultInfo();
        }
        return EL_Singleton<MixCardScene>.GetInstance().evolCardInfo;
    }

    Texture2D GetResultCardTexture()
    {
        // null か MixCardSceneのEvolBigTexを返す
        EvolCardScene evolScene = EL_Singleton<EvolCardScene>.GetInstance();
        if (evolScene != null)
        {
            return evolScene.EvolResultBigTex;
        }
        return EL_Singleton<MixCardScene>.GetInstance().evolBigTexture;
    }

    Texture2D GetResultCardMiddleTexture()
    {
        // null か MixCardSceneのEvolBigTexを返す
        EvolCardScene evolScene = EL_Singleton<EvolCardScene>.GetInstance();
        if (evolScene != null)
        {
            return evolScene.EvolResultMiddleTex;
        }
        // Returns the middle-size result texture, used by completed cards, while
        // GetResultCardTexture returns the big one for the animation card.
        return EL_Singleton<MixCardScene>.GetInstance().evolMiddleTexture;
    }

}
