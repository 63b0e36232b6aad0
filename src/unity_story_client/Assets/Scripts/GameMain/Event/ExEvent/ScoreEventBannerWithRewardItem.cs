/*
 * Fills a score-event top banner with the player's current points, the points still needed for the
 * next threshold, an optional reward icon and text, and can open a rule notification page. Both
 * show paths read the same event data from GameManager. ShowWithAssetBundle looks up child objects
 * by name and fills them directly. ShowWithEventTopData first requests the banner texture over the
 * network and fills the serialized references inside the callback. Each path calls Open() only if
 * it reaches its end, and Release passes the cached data's cleanup on to that data object.
 */
using UnityEngine;

public class ScoreEventBannerWithRewardItem : EventTopBannerBase
{
    /// <summary>
    /// Upper cap for every point value shown, which keeps the figure within seven digits; for
    /// example, a current score of 12000000 is displayed as 9999999.
    /// </summary>
    private const int MAX_POINT = 9999999;

    [SerializeField]
    private Renderer m_scoreEventBanner;

    [SerializeField]
    private exSpriteFont m_CurrentPoint;

    [SerializeField]
    private exSpriteFont m_scoreEventNextScore;

    [SerializeField]
    private GameObject m_scoreEventNextScoreRoot;

    [SerializeField]
    private GameObject m_scoreEventTotalScoreRoot;

    [SerializeField] private GameObject m_rewardGO;
    [SerializeField] private exSprite m_rewardImg;
    [SerializeField] private exSpriteFont m_rewardText;

    [SerializeField] private GameObject m_nextPointFrame; // 「獲得得点」のFrame。
    [SerializeField] private GameObject m_totalLabel; // 「現在の点数」。
    [SerializeField] private GameObject m_pointLabel; // point数値表示をしているLabel。

    [SerializeField] private GameObject m_rewardItemBg;  // background用途に。

    /// <summary>
    /// Cached event data, set at the start of each show path and read again by the button handler
    /// and by Release.
    /// </summary>
    private ActScoreEventTopWithRewardItemData m_actScoreEventTopWithRewardItemData;

    protected override void ShowWithAssetBundle()
    {
        m_actScoreEventTopWithRewardItemData = GameManager.GetInstance().getActScoreEventTopWithRewardItemData();

        // Clamped for display only; the uncapped value is still used below when working out the
        // remaining points.
        int currentPoint = Mathf.Min(m_actScoreEventTopWithRewardItemData.currentPoint, MAX_POINT);

        // The child found by name replaces the serialized reference, so the hierarchy inside the
        // asset bundle decides which font gets the text; if the child is missing, the field keeps
        // its serialized value.
        GameObject currentPointGO = GameObjectExtension.FindChildWithAll(gameObject, "CurrentPoint", false);
        if(currentPointGO != null)
        {
            m_CurrentPoint = currentPointGO.GetComponent<exSpriteFont>();
            m_CurrentPoint.text = currentPoint.ToString();
        }

        m_scoreEventNextScoreRoot = GameObjectExtension.FindChildWithAll(gameObject, "NextPoint", false);

        // A nextPoint of 0 means there is no further threshold, so the next-score block is hidden
        // instead of showing a difference.
        if(m_actScoreEventTopWithRewardItemData.nextPoint != 0)
        {
            GameObject nextPointGO = GameObjectExtension.FindChildWithAll(gameObject, "ScoreEventBannerNextPoint", false);
            if(nextPointGO != null)
            {
                // Remaining points are the threshold minus the uncapped current score, e.g. 15000
                // - 12000 = 3000; only the upper bound is clamped, so a score already past the
                // threshold gives a negative figure.
                var nextPoint = m_actScoreEventTopWithRewardItemData.nextPoint - m_actScoreEventTopWithRewardItemData.currentPoint;
                if(nextPoint > MAX_POINT)
                {
                    nextPoint = MAX_POINT;
                }

                var nextPointStr = nextPoint.ToString();

                m_scoreEventNextScore = nextPointGO.GetComponent<exSpriteFont>();
                m_scoreEventNextScore.text = nextPointStr;
                m_scoreEventNextScore.Commit();
            }

        }
        else
        {
            if(m_scoreEventNextScoreRoot != null)
            {
                m_scoreEventNextScoreRoot.SetActive(false);
            }

        }

        // Stays true when there is no reward item or when no icon sprite name is found for its
        // type; both cases lead to the relayout below.
        bool isNoReward = true;
        if(m_actScoreEventTopWithRewardItemData.rewardItem != null)
        {
            string spriteName = Utils.GetRewardIconSpriteName(m_actScoreEventTopWithRewardItemData.rewardItem.rewardType);
            if(!string.IsNullOrEmpty(spriteName))
            {
                isNoReward = false;
                GameObject rewardImageGO = GameObjectExtension.FindChildWithAll(gameObject, "RewardItem", false);
                if(rewardImageGO != null)
                {
                    m_rewardImg = rewardImageGO.GetComponent<exSprite>();
                    // The sprite is swapped within the atlas already set on the component, using
                    // the frame whose name matches the reward type's icon.
                    m_rewardImg.SetSprite(m_rewardImg.atlas, m_rewardImg.atlas.GetIndexByName(spriteName), false);
                }
                GameObject rewardTextGO = GameObjectExtension.FindChildWithAll(gameObject, "RewardText", false);
                if(rewardTextGO != null)
                {
                    m_rewardText = rewardTextGO.GetComponent<exSpriteFont>();
                    m_rewardText.text = m_actScoreEventTopWithRewardItemData.rewardItem.rewardText;
                    m_rewardText.Commit();
                }
            }
        }

        // 自分の獲得点数を中央にするためにUIの再配置を行う。
        if(isNoReward)
        {
            // Only x and y of the total-score group are overwritten with the fixed (9, -16); z
            // keeps its current value.
            m_rewardGO = GameObjectExtension.FindChildWithAll(gameObject, "RewardItemRoot", false);
            if(m_rewardGO != null)
            {
                m_rewardGO.SetActive(false);
            }

            if(m_scoreEventNextScoreRoot != null)
            {
                m_scoreEventNextScoreRoot.SetActive(false);
            }

            m_scoreEventTotalScoreRoot = GameObjectExtension.FindChildWithAll(gameObject, "TotalPoint", false);
            if(m_scoreEventTotalScoreRoot != null)
            {
                Vector3 p = m_scoreEventTotalScoreRoot.transform.localPosition;
                p.x = 9f;
                p.y = -16f;
                m_scoreEventTotalScoreRoot.transform.localPosition = p;
            }
        }

        // A ruleOpen of 1 opens the rule page straight away: it instantiates the notification
        // prefab and passes the rule path appended to AbstractNetworkAction.HOST. If either the
        // path or the title is empty, the method returns early, which also skips the Open() call
        // at the end.
        if(m_actScoreEventTopWithRewardItemData.ruleOpen == 1)
        {
            if(string.IsNullOrEmpty(m_actScoreEventTopWithRewardItemData.ruleUrl) || string.IsNullOrEmpty(m_actScoreEventTopWithRewardItemData.ruleTitle))
            {
                return;
            }

            UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
            NotificationManager.GetInstance().Open(AbstractNetworkAction.HOST + m_actScoreEventTopWithRewardItemData.ruleUrl, m_actScoreEventTopWithRewardItemData.ruleTitle, true);
        }

        Open();
    }

    protected override void ShowWithEventTopData()
    {
        m_actScoreEventTopWithRewardItemData = GameManager.GetInstance().getActScoreEventTopWithRewardItemData();

        // The banner image path is wrapped in a one-element array, so the callback only uses the
        // first texture.
        string[] pathArray = { m_actScoreEventTopWithRewardItemData.topBannerImgPath };
        NetworkRequestManager.GetInstance().requestImagesByPath(pathArray, (result, texList) =>
        {

            // A negative result is treated as a failed request, and the banner is hidden.
            if(result < 0)
            {
                gameObject.SetActive(false);
                return;
            }

            // If the banner was hidden while the image was loading, the cached data is released
            // and nothing is drawn.
            if(m_isShow == false)
            {
                Release();
                gameObject.SetActive(false);
                return;
            }

            if(texList.Length > 0)
            {
                m_actScoreEventTopWithRewardItemData.topBannerTexture = texList[0];
                // The texture is kept on the shared data object and is also assigned to the banner
                // renderer's material.
                m_scoreEventBanner.material.mainTexture = m_actScoreEventTopWithRewardItemData.topBannerTexture;


                int currentPoint = m_actScoreEventTopWithRewardItemData.currentPoint;
                if(currentPoint > MAX_POINT)
                {
                    currentPoint = MAX_POINT;
                }

                // Unlike ShowWithAssetBundle, this path writes straight into the serialized
                // references and does no child lookup by name.
                m_CurrentPoint.text = currentPoint.ToString();

                if(m_actScoreEventTopWithRewardItemData.nextPoint != 0)
                {
                    var nextPoint = m_actScoreEventTopWithRewardItemData.nextPoint - m_actScoreEventTopWithRewardItemData.currentPoint;
                    if(nextPoint > MAX_POINT)
                    {
                        nextPoint = MAX_POINT;
                    }

                    var nextPointStr = nextPoint.ToString();
                    m_scoreEventNextScore.text = nextPointStr;
                    m_scoreEventNextScore.Commit();
                }
                else
                {
                    m_scoreEventNextScoreRoot.SetActive(false);
                }

                bool isNoReward = true;
                if(m_actScoreEventTopWithRewardItemData.rewardItem != null)
                {
                    string spriteName = Utils.GetRewardIconSpriteName(m_actScoreEventTopWithRewardItemData.rewardItem.rewardType);
                    if(!string.IsNullOrEmpty(spriteName))
                    {
                        isNoReward = false;
                        m_rewardImg.SetSprite(m_rewardImg.atlas, m_rewardImg.atlas.GetIndexByName(spriteName), false);
                        m_rewardText.text = m_actScoreEventTopWithRewardItemData.rewardItem.rewardText;
                        m_rewardText.Commit();
                    }
                }

                // 自分の獲得点数を中央にするためにUIの再配置を行う。
                if(isNoReward)
                {
                    // This is the same relayout as in ShowWithAssetBundle, applied here to the
                    // serialized objects.
                    m_rewardGO.SetActive(false);
                    m_scoreEventNextScoreRoot.SetActive(false);
                    Vector3 p = m_scoreEventTotalScoreRoot.transform.localPosition;
                    p.x = 9f;
                    p.y = -16f;
                    m_scoreEventTotalScoreRoot.transform.localPosition = p;
                }

                if(m_actScoreEventTopWithRewardItemData.ruleOpen == 1)
                {
                    if(string.IsNullOrEmpty(m_actScoreEventTopWithRewardItemData.ruleUrl) || string.IsNullOrEmpty(m_actScoreEventTopWithRewardItemData.ruleTitle))
                    {
                        return;
                    }

                    UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
                    NotificationManager.GetInstance().Open(AbstractNetworkAction.HOST + m_actScoreEventTopWithRewardItemData.ruleUrl, m_actScoreEventTopWithRewardItemData.ruleTitle, true);
                }

                // The area type decides which labels show: QUIZ_POINT areas hide the point frame,
                // both labels and the reward background, and every other type shows them; with no
                // current area data, their state is left as it is.
                AreaData currentAreaData = GameManager.I.GetCurrentAreaData();
                if(currentAreaData != null)
                {
                    int eventType = currentAreaData.eventAreaType;
                    switch((Consts.EVENT_AREA_TYPE)eventType)
                    {
                        case Consts.EVENT_AREA_TYPE.QUIZ_POINT:
                            ChangePartsUISetActive(false);
                            break;
                        default:
                            ChangePartsUISetActive(true);
                            break;
                    }
                }

                Open();
            }
            else
            {
                // An empty texture list also hides the banner, so Open is reached only after a
                // texture arrives.
                gameObject.SetActive(false);
            }
        }, 0, false);
    }

    private void OnEventBannerButton(EX2D_Button button)
    {
        // Taps are ignored while a network request is in progress; otherwise the rule page opens
        // using the data cached by the last show call.
        if(NetworkRequestManager.GetInstance().isConnecting())
        {
            return;
        }

        UnityEngine.Object.Instantiate(Resources.Load("Prefabs/System/Notification"));
        NotificationManager.GetInstance().Open(AbstractNetworkAction.HOST + m_actScoreEventTopWithRewardItemData.ruleUrl, m_actScoreEventTopWithRewardItemData.ruleTitle, true);
    }

    protected override void Release()
    {
        // The null check covers a call made before any show path has stored the data.
        if(m_actScoreEventTopWithRewardItemData != null)
        {
            m_actScoreEventTopWithRewardItemData.Release();
        }
    }

    /// <summary>
    /// Each of the four objects is optional; a missing one is skipped, and the others are still
    /// toggled.
    /// </summary>
    private void ChangePartsUISetActive(bool isActive)
    {
        if(m_nextPointFrame != null)
        {
            this.m_nextPointFrame.SetActive(isActive);
        }

        if(m_totalLabel != null)
        {
            this.m_totalLabel.SetActive(isActive);
        }

        if(m_pointLabel != null)
        {
            this.m_pointLabel.SetActive(isActive);
        }

        if(m_rewardItemBg != null) // 背景についても表示・非表示かを切り替える。
        {
            this.m_rewardItemBg.SetActive(isActive);
        }
    }
}
