/*
 * Shows a popup that lists the condition cards a stage needs, can play an unlock animation, and
 * then closes itself. Initialize reads the stage's condition cards and asks the area manager to
 * download any small icons that are not yet available. It then lays out one item per card in a
 * four-column grid centered on the item root. Open scales the window in and turns swiping off. If
 * an unlock effect was set, the lock is hidden and the effect plays to its end before Close runs.
 * Closing turns swiping back on, runs the unlock callback and destroys the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EVENecessities : MonoBehaviour {
    private const float ICON_SPACE = 106f;
    /// <summary>
    /// Kept as a float so that i % ICON_HON_COUNT and i / ICON_HON_COUNT give float results, which
    /// makes the column i mod 4 and the row floor(i / 4).
    /// </summary>
    private const float ICON_HON_COUNT = 4.0f;

    [SerializeField] GameObject m_Window;
	[SerializeField] SysFontText m_Header;
    [SerializeField] SysFontText m_Title;
    [SerializeField] SysFontText m_Text;
    [SerializeField] GameObject m_LockObj;
    [SerializeField] GameObject m_RootItem;
    [SerializeField] GameObject m_RootEffect;
    [SerializeField] GameObject m_CardTouchCover;
    System.Action m_onUnlocked;
    Object m_unlockEffectRes;
    EVEEventStageData m_EVEEventStageData;
    EVEEventAreaManager m_areaMgr;
    /// <summary>
    /// Stays null until Initialize finds stage data, and IsCollectedAllItems reads it.
    /// </summary>
    EVEEventConditionCardData[] m_conditionArray;

    public void Initialize (StageData stageData) {
        m_areaMgr = EL_Singleton<AreaManager>.GetInstance() as EVEEventAreaManager;

        if (!string.IsNullOrEmpty(stageData.name)) {
            m_Header.GetComponent<SysFontText>().Text = stageData.name;
        }

        m_EVEEventStageData = stageData.eveEventStageData;
        if ( m_EVEEventStageData != null ) {
            m_conditionArray = m_EVEEventStageData.conditionArray;
            // With an empty condition array, no icons are created.
            if ( m_conditionArray.Length > 0 ) {

                List<string> imgList = new List<string>();
                for (int i=0; i < m_conditionArray.Length; i++ ) {
                    // 設定用アイコン
                    string iconPath = m_conditionArray[i].smallImg;
                    if ( !m_areaMgr.TextureIsDownloaded( iconPath ) ) {
                        imgList.Add(iconPath);
                    }
                }

                if ( imgList.Count > 0 ) {
                    // Icon creation waits for the download callback, so it runs only once every
                    // missing texture has been requested and delivered.
                    m_areaMgr.ImageDownloadRequest(imgList, createNecessitiesIcons);
                } else {
                    createNecessitiesIcons();
                }
            }
        }
    }

    void createNecessitiesIcons() {
        float maxX = 0f;

        for (int i=0; i < m_conditionArray.Length; i++) {

            GameObject itemObj = (GameObject)Object.Instantiate(Resources.Load("Prefabs/Event/EVE/EVEItemWithHintDialog"));
            string iconPath = m_conditionArray[i].smallImg;
            Texture2D tex2d = null;
            m_areaMgr.GetTextureFromCache( iconPath , ref tex2d );
            itemObj.GetComponent<EVEItemWithHintDialog>().Initialize( m_conditionArray[i] , tex2d );
            itemObj.transform.parent = m_RootItem.transform;
            itemObj.transform.localScale = Vector3.one;
            // For example, with i = 5: x = 1 * 106 = 106 and y = floor(5 / 4) * 106 = 106, so the
            // sixth item sits at (106, -106), in column 1 of row 1.
            float x = i % ICON_HON_COUNT * ICON_SPACE;
            if ( x > maxX ) {
                maxX = x;
            }
            float y = (int)System.Math.Floor(i / ICON_HON_COUNT) * ICON_SPACE;
            itemObj.transform.localPosition = new Vector3( x , -y , -1);
        }

        Vector3 pos = m_RootItem.transform.localPosition;
        // Moves the root left by half of the widest x offset. With four or more items, maxX is
        // 318, so the grid shifts left by 159 and is centered.
        m_RootItem.transform.localPosition = new Vector3( pos.x - maxX / 2 , pos.y , pos.z );
    }

    public void SetUnlockEffectRes( Object effect ) {
        m_unlockEffectRes = effect;
    }

    public void SetOnUnlocked( System.Action onUnlocked ) {
        m_onUnlocked = onUnlocked;
    }

	public void Open () {
		iTween.ScaleTo (m_Window, iTween.Hash (
			"y", 1.0f,
			"islocal", true,
			"easetype", iTween.EaseType.easeInOutQuad,
			"time", 0.3f,
            "oncomplete", "OnOpenComplete",
            "oncompletetarget" , gameObject
		));

		EL_Singleton<EX2D_SwipeController>.GetInstance ().SetEnable (false, gameObject);
	}

    void OnOpenComplete() {
        // With no effect resource, the window stays open until it is closed some other way.
        if ( m_unlockEffectRes == null ) return;

        if ( m_CardTouchCover != null )  m_CardTouchCover.SetActive( true );
        m_LockObj.SetActive( false );

        StartCoroutine( DoUnlock() );
    }

    IEnumerator DoUnlock() {
        GameObject unlockEffect = Instantiate(m_unlockEffectRes) as GameObject;
        unlockEffect.transform.parent = m_RootEffect.transform;
        unlockEffect.transform.localPosition = Vector3.back * 100f;
        unlockEffect.transform.localScale = Vector3.one;
        unlockEffect.AddComponent<VoteResultEffAudioCtrl>();

        bool isEnd = false;
        AnimationBundleController ctrl = unlockEffect.AddComponent<AnimationBundleController>();
        ctrl.Play( () => { 
            isEnd = true;
        });
        // Yields one frame at a time until the completion callback of Play sets isEnd.
        while ( !isEnd ) {
            yield return 0;
        }
        Destroy(unlockEffect);

        Close();
    }

    public void Close () {
        iTween.ScaleTo (m_Window, iTween.Hash (
            "scale", Vector3.zero,
            "time", 0.2f,
            "oncomplete", "OnCloseComplete",
            "oncompletetarget" , gameObject
        ));
    }
    void OnCloseComplete () {
        EL_Singleton<EX2D_SwipeController>.GetInstance ().SetEnable (true, gameObject);
        // Runs on every close, including a close from the button, not only after the unlock
        // effect.
        if (m_onUnlocked != null) m_onUnlocked();

        Destroy(gameObject);
    }

	void OnPressedCloseButton()
	{
		Close ();
	}

    /// <summary>
    /// Returns true for an empty array. If Initialize never assigned m_conditionArray, the foreach
    /// over null throws.
    /// </summary>
    public bool IsCollectedAllItems() {
        bool ret = true;

        foreach ( EVEEventConditionCardData data in m_conditionArray ) {
            if ( !data.isCollect ) {
                ret = false;
                break;
            }
        }

        return ret;
    }
}
