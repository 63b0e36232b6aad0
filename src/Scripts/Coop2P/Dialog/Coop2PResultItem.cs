/*
 * Fills one row of a two-player co-op result list from a Coop2PMemberData. SetData creates a card
 * icon under the leader card slot on its first call, sets the icon's rarity and attribute from the
 * member's first card, and requests that card's image by path. LoadCardImgCompleted then puts the
 * returned texture on the icon and keeps it for GetIconTexture. SetData also picks a numbered
 * player badge, greys out logged-out members, fills the name, level, comment and rate text, and
 * swaps the background for the local player. GetMemberId and OnPressedMember read the data and
 * callback that SetData stores, so SetData must run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class Coop2PResultItem : MonoBehaviour {

    [SerializeField] private exSprite m_icon;
    [SerializeField] private exSprite m_iconArrow;
    [SerializeField] private SysFontText m_name;
    [SerializeField] private SysFontText m_lv;
    [SerializeField] private GameObject m_bg;
    [SerializeField] private GameObject m_myBG;
    [SerializeField] private SysFontText m_coment;
    [SerializeField] private exSpriteFont m_accuracyRate;
    [SerializeField] private GameObject m_deadCover;
    [SerializeField] private GameObject m_LeaderCard;
    
        private CardIconBase m_CharaIcon;

    [SerializeField] private GameObject m_shoutRoot;
    [SerializeField] private GameObject m_stampRoot;
    private Texture2D m_iconTex;
    private Coop2PMemberData m_memberData;
    public  const float MEDAL_DISPLAY_INTERVAL_TIME = 0.2f;	// 表記間隔
    /// <summary>
    /// Gets the member's status userID and the texture currently shown on the card icon.
    /// </summary>
    private System.Action<long,Texture2D> m_onPressed;


    public Texture2D GetIconTexture()
    {
        return m_iconTex;
    }

    public void Awake()
    {

    }

    public void SetData(Coop2PMemberData memberData ,System.Action<long,Texture2D> onPressed)
    {
        m_memberData = memberData;
        m_onPressed = onPressed;

        // The icon is built only once, so calling SetData again for another member reuses the same
        // instance under the leader card.
        if(m_CharaIcon == null)
        {
            m_CharaIcon = ((GameObject)Instantiate( Resources.Load( "Prefabs/Card/Common/CardIcon" ) ) ).GetComponent<CardIconBase>();
            m_CharaIcon.transform.parent = m_LeaderCard.transform;
            m_CharaIcon.transform.localPosition = new Vector3(-110f, 0, -5f);
            m_CharaIcon.transform.localScale = Vector3.one;
        }
        
        SetupInfo setupInfo = new SetupInfo();
        setupInfo.rarity = memberData.userInfo.Cards[0].cardRare;
        setupInfo.elem = memberData.userInfo.Cards[0].cardAttr;
        setupInfo.subElem = memberData.userInfo.Cards[0].cardSubAttr;
        // The picture starts empty here; LoadCardImgCompleted supplies it after the image request
        // returns.
        Texture2D texture = null;
        
        
        m_CharaIcon.SetupCardIconParam( setupInfo, texture, null );
        
        if(memberData.card.flashIconType == 1){
            m_CharaIcon.SetPresentIcon();
        }     
        
        List< string > _cardIconPathList = new List< string >();    
        _cardIconPathList.Add( Utils.GetCardIconPath( memberData.userInfo.Cards[0].cardName ) );

        NetworkRequestManager.GetInstance().requestImagesByPath( _cardIconPathList.ToArray(),
                LoadCardImgCompleted, 0, false );
        
        // The manager's player number is raised by one to build the sprite name, so 0 selects
        // gd_icon_1.
        int idx = Coop2PManager.GetInstance().GetPlayerNoFromMemberID(memberData.memberID);
        idx = idx +1;
        exAtlas atlas = m_icon.atlas;
        m_icon.SetSprite(atlas, atlas.GetIndexByName("gd_icon_"+idx), false );
        m_icon.Commit();
        
        if(memberData.syncData.isLogOut == false){
            m_deadCover.SetActive(false);
        } else {
          m_deadCover.SetActive(true);
          // The offset is added to the current position, so each SetData call for a logged-out
          // member moves the cover another 24 units.
          m_deadCover.transform.localPosition += Vector3.right* 24;
          
          // アイコンをグレーアウトさせる
          m_icon.color = Color.gray;
          m_iconArrow.color = Color.gray;
        }

        m_name.Text = memberData.status.name;
        m_lv.Text = "Lv." + memberData.status.level;
        m_coment.Text = memberData.status.comment;

        // Checks run in order: logged out gives "---", zero correct gives "0", a positive answer
        // count gives a rounded percentage (7 of 9 is 77.8, shown as 78), and an answer count of
        // -1 or 0 falls back to "---".
        if(memberData.syncData.isLogOut == true)
        {
            m_accuracyRate.text = "---";
        } else if(memberData.syncData.totalCorrectCnt == 0){
            m_accuracyRate.text = "0";
        } else if (memberData.syncData.totalAnswerCnt != -1 && memberData.syncData.totalAnswerCnt != 0)
        {
            int danketsuritsu = Mathf.RoundToInt((memberData.syncData.totalCorrectCnt / (float)memberData.syncData.totalAnswerCnt) *100);

            m_accuracyRate.text = danketsuritsu.ToString();
        } else {
            m_accuracyRate.text = "---";
        }

        if(Coop2PManager.GetInstance().MyID == memberData.memberID) //自分は別の背景色に
        {
            m_bg.SetActive(false);
            m_myBG.SetActive(true);
        } else {
            m_bg.SetActive(true);
            m_myBG.SetActive(false);
        }
    }

    private void LoadCardImgCompleted(int result, Texture2D[] tex)
    {
        // An empty array leaves both the icon and m_iconTex unchanged. Only the first texture is
        // used.
        if(tex.Length > 0) {
          if(m_CharaIcon != null)
          {
              m_CharaIcon.RefreshChara( tex[0]);
          }            
          m_iconTex = tex[0];
        }
    }

    public long GetMemberId()
    {
        return m_memberData.memberID;
    }

    private void OnPressedMember(EX2D_Button btn)
    {
        if(m_onPressed != null)
        {
            // Reads the texture from the icon's renderer material instead of m_iconTex, so it
            // sends whatever the icon shows at the moment of the press.
            Texture2D tex = (Texture2D)m_CharaIcon.GetCharaObject().GetComponent<Renderer>().material.mainTexture;
            m_onPressed(m_memberData.status.userID,tex);
        }
    }

    /// <summary>
    /// Returns the anchor transforms, so other code can place shout and stamp effects on this
    /// member's row.
    /// </summary>
    public Transform GetShoutRoot()
    {
        return m_shoutRoot.transform;
    }

    public Transform GetStampRoot()
    {
        return m_stampRoot.transform;
    }
}
