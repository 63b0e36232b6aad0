/*
 * Drives one facility selection button for area awakening. Awake caches the awake ball root, the
 * button, the normal and selected icons and the starting local position; Setup then hides the
 * button for a negative level, or shows it, bobs it up and down with a SimpleITween and fills its
 * awake balls. SetIconOn marks the selected button by swapping icons and scaling it up, and
 * OnPressed passes the stored facility ID to the delegate from Setup.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// アクエリアエリア覚醒施設選択用のボタンを切り替えるためのスクリプト.
/// </summary>
public class AreaAwakeFacilityInfoButton : MonoBehaviour
{
    /// <summary>
    /// ディフォルトのローカル位置.
    /// </summary>
    private Vector3 m_defaultLocalPosition;

    /// <summary>
    /// 施設ID.
    /// </summary>
    private int m_facilityID;

    /// <summary>
    /// 施設のレベル.
    /// </summary>
    private int m_facilityLevel;

    /// <summary>
    /// ボタンが押された時のデリゲート.
    /// </summary>
    private System.Action<int> m_onPressedDelegate;

    /// <summary>
    /// 覚醒球一覧ルートオブジェクト.
    /// </summary>
    private GameObject m_awakeBallRootObj;

    /// <summary>
    /// 上下に動かすtweenコンポーネント.
    /// </summary>
    private SimpleITween m_tween;

    /// <summary>
    /// アイコンオブジェクト.
    /// </summary>
    private GameObject m_icon;

    /// <summary>
    /// アイコン（ON）オブジェクト.
    /// </summary>
    private GameObject m_iconOn;

    /// <summary>
    /// ボタン.
    /// </summary>
    private EX2D_Button m_button;

    #region プレハブパス名

    /// <summary>
    /// 覚醒球一覧ルート.
    /// </summary>
    private readonly string AWAKE_BALL_ROOT = "AwakeBallRoot";

    /// <summary>
    /// 覚醒球プレハブ.
    /// </summary>
    private readonly string AWAKE_BALL = "AwakeBall";

    /// <summary>
    /// ボタン.
    /// </summary>
    private readonly string BUTTON = "Button";

    /// <summary>
    /// アイコン.
    /// </summary>
    private readonly string ICON = "Icon";

    /// <summary>
    /// アイコン（ON).
    /// </summary>
    private readonly string ICON_ON = "IconOn";

    #endregion

    #region ローカルScale

    /// <summary>
    /// デフォルトローカルスケール.
    /// </summary>
    private readonly Vector3 LOCAL_SCALE_NOT_SELECTED = Vector3.one;

    /// <summary>
    /// 選択状態のローカルスケール.
    /// </summary>
    private readonly Vector3 LOCAL_SCALE_SELECTED = new Vector3(1.2f, 1.2f, 1.2f);

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        this.m_awakeBallRootObj = this.gameObject.FindChildWithAll(this.AWAKE_BALL_ROOT, false);
        GameObject tmpButtonObj = this.gameObject.FindChildWithAll(this.BUTTON, false);

        if (tmpButtonObj != null) {
            this.m_button = tmpButtonObj.GetComponent<EX2D_Button>();
        }

        this.m_icon = this.gameObject.FindChildWithAll(this.ICON, true);
        this.m_iconOn = this.gameObject.FindChildWithAll(this.ICON_ON, true);
        // The position is captured once here and is the anchor each later Setup resets to and bobs
        // around, so moving the button after Awake doesn't move the centre of the bob.
        this.m_defaultLocalPosition = this.transform.localPosition;
    }

    #endregion

    #region public 処理

    /// <summary>
    /// 施設アイコンボタンをセットアップする.
    /// </summary>
    /// <param name="param">Parameter.</param>
    public void Setup(AreaAwakeFacilityInfoButtonSettingParam param)
    {
        this.m_facilityID = param.facilityID;
        this.m_facilityLevel = param.currentLevel;
        this.m_onPressedDelegate = param.onPressed;

        // A negative level hides the button and skips the tween and balls entirely; level 0 still
        // shows it, with no balls lit.
        if (this.m_facilityLevel < 0) {
            this.gameObject.SetActive(false);
        }
        else {
            this.gameObject.SetActive(true);

            // The first Setup adds the tween component; later calls stop the running tween and
            // restore the default position first, so the button restarts from its resting point
            // instead of where the previous bob left it.
            if (this.m_tween == null) {
                this.m_tween = this.gameObject.AddComponent<SimpleITween>();
            }
            else {
                this.m_tween.Stop();
                this.transform.localPosition = this.m_defaultLocalPosition;
            }

            if (this.m_tween != null) {
                // 上下にアニメするコンポーネント
                this.m_tween.type = SimpleITween.TYPE.MOVE_TO;
                this.m_tween.isX = false;
                this.m_tween.isY = true;
                this.m_tween.isZ = false;
                // The target is 10 units above the resting position on Y only, reached over one
                // second and reversed by pingPong; auto play is off, so nothing moves until
                // InvokeTweenPlay calls Play.
                this.m_tween.volume = this.m_defaultLocalPosition + new Vector3(0, 10.0f, 0);
                this.m_tween.isLocal = true;
                this.m_tween.time = 1.0f;
                this.m_tween.speed = 0;
                this.m_tween.delay = 0;
                this.m_tween.easeType = iTween.EaseType.easeInOutQuad;
                this.m_tween.loopType = iTween.LoopType.pingPong;
                this.m_tween.isAutoPlay = false;
                // The coroutine is started by name, so this string must match the InvokeTweenPlay
                // method name; Play runs after a one-frame wait.
                this.StartCoroutine("InvokeTweenPlay");

                this.SetFacilityIcon(param.awakeList, param.currentLevel);
            }
        }
    }

    private IEnumerator InvokeTweenPlay()
    {
        yield return null;

        if (this.m_tween != null) {
            this.m_tween.Play();
        }
    }

    /// <summary>
    /// 設置アイコン.
    /// </summary>
    /// <param name="awakeList">Awake list.</param>
    /// <param name="facilityLevel">Facility level.</param>
    private void SetFacilityIcon(List<SkillData> awakeList, int facilityLevel)
    {
        if (this.m_awakeBallRootObj != null) {
            int currentIndex = 1;
            // Same slot walk as AreaAwakeFacilityInfo.CreateAwakeBalls: children AwakeBall1,
            // AwakeBall2 and onward until a gap or the list ends, slot n lit when the level is at
            // least n, and a ball instantiated only for a slot lacking one.
            Transform checkTr = this.m_awakeBallRootObj.transform.Find(this.AWAKE_BALL + currentIndex.ToString());

            while (checkTr != null) {
                if (awakeList.Count < currentIndex) {
                    break;
                }
                else {
                    CardAwakeBall ball = checkTr.GetComponentInChildren<CardAwakeBall>();

                    if (ball == null) {
                        GameObject objCardAwakeBall = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Card/CardAwakeBall"));
                        objCardAwakeBall.transform.parent = checkTr;
                        objCardAwakeBall.transform.localScale = Vector3.one;
                        objCardAwakeBall.transform.localPosition = Vector3.zero;
                        ball = objCardAwakeBall.GetComponent<CardAwakeBall>();
                    }

                    ball.SetBall(awakeList[currentIndex - 1], facilityLevel >= currentIndex);
                }

                currentIndex++;
                checkTr = this.m_awakeBallRootObj.transform.Find(this.AWAKE_BALL + currentIndex.ToString());
            }
        }
    }

    /// <summary>
    /// このボタンを押下可能にするかどうか.
    /// </summary>
    /// <param name="isEnable">If set to <c>true</c> is enable.</param>
    public void SetEnableButton(bool isEnable)
    {
        if (this.m_button != null) {
            this.m_button.ButtonEnable = isEnable;
        }
    }

    #endregion

    #region コールバック系

    /// <summary>
    /// 押下時.
    /// </summary>
    /// <param name="button">箱ボタン.</param>
    private void OnPressed(EX2D_Button button)
    {
        // Forwards the facility ID stored by Setup; before Setup the ID is 0 and no delegate is
        // set, so nothing is called.
        if (this.m_onPressedDelegate != null) {
            this.m_onPressedDelegate(this.m_facilityID);
        }
    }

    /// <summary>
    /// 施設IDを取得する.
    /// </summary>
    /// <returns>The facility I.</returns>
    public int GetFacilityID()
    {
        return this.m_facilityID;
    }

    /// <summary>
    /// ボタンの選択表示オンオフ.
    /// </summary>
    /// <param name="isOn">If set to <c>true</c> is on.</param>
    public void SetIconOn(bool isOn)
    {
        // Icons swap only when the selected icon exists, while the scale is always set: 1.2 on
        // each axis when selected, 1 otherwise.
        if (this.m_iconOn != null) {
            this.m_iconOn.SetActive(isOn);

            if (this.m_icon != null) {
                this.m_icon.SetActive(!isOn);
            }
        }

        this.transform.localScale = !isOn ? this.LOCAL_SCALE_NOT_SELECTED : this.LOCAL_SCALE_SELECTED;
    }

    #endregion
}

/// <summary>
/// エリア覚醒施設選択用のボタンのセットアップ用構造体.
/// </summary>
public class AreaAwakeFacilityInfoButtonSettingParam
{
    /// <summary>
    /// Identifies the facility and is what the button reports through onPressed.
    /// </summary>
    public int facilityID;

    /// <summary>
    /// A negative value hides the button; otherwise ball n is lit when this is at least n.
    /// </summary>
    public int currentLevel;

    /// <summary>
    /// One entry per ball slot, in slot order; its length limits how many slots are filled.
    /// </summary>
    public List<SkillData> awakeList;

    public System.Action<int> onPressed;
}
