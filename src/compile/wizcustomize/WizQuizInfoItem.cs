/*
 * Fills one row of a quiz reward list from a Description: it toggles the answer-count badge and
 * divider line, writes a localized label for the reward, and picks the row's icon. When the reward
 * carries a card, it builds a card icon with a rarity and mana-plus overlay under m_iconRoot.
 * Otherwise it shows a sprite from the present icon's atlas. The card image comes from the texture
 * cache of the WizQuizManager singleton, so that cache must already hold the card's small image
 * when Setup runs.
 */
using UnityEngine;

public class WizQuizInfoItem : MonoBehaviour
{
    /// <summary>
    /// Input for one row. reward must not be null, because Setup reads reward.card before anything
    /// else; the badge and the line stay hidden unless their flags are set.
    /// </summary>
    public class Description
    {
        public int correctCount;
        public WizQuizData.Reward reward;
        public bool answerIconEnable = false;
        public bool lineEnable = false;
    }

    [SerializeField]
    private exSprite m_answerCount;
    [SerializeField]
    private GameObject m_iconRoot;
    [SerializeField]
    private exSprite m_presentIcon;
    [SerializeField]
    private SysFontText m_text;
    [SerializeField]
    private exSprite m_answerIcon;
    [SerializeField]
    private exSprite m_line;

    /// <summary>
    /// Each call instantiates a new card icon under m_iconRoot and removes none added before.
    /// </summary>
    public void Setup(Description description)
    {
        var card = description.reward.card;

        if (description.answerIconEnable)
        {
            m_answerIcon.gameObject.SetActive(true);

            // The badge sprite is looked up by name, so a correctCount of 3 selects the atlas
            // entry "text_3".
            m_answerCount.SetSprite(m_answerCount.atlas, m_answerCount.atlas.GetIndexByName("text_" + description.correctCount));
            m_answerCount.Commit();
        }
        else
        {
            m_answerIcon.gameObject.SetActive(false);
        }

        m_line.gameObject.SetActive(description.lineEnable);

        var reward = description.reward;

        // m_text is optional; when it is unassigned, no label is written.
        if (m_text != null)
        {
            // The integer type is cast to the enum. Amount rewards format typeValue into their
            // localized template, CARD uses the card's name, and any other value clears the label.
            switch ((Consts.SUBMISSION_REWARD_TYPE)reward.type)
            {
                case Consts.SUBMISSION_REWARD_TYPE.CRYSTAL:
                    m_text.Text = string.Format(GameString.GetString("SYS_CRYSTAL_UNION"), reward.typeValue);
                    break;

                case Consts.SUBMISSION_REWARD_TYPE.MONEY:
                    m_text.Text = string.Format(GameString.GetString("SYS_MONEY_UNION"), reward.typeValue);
                    break;

                case Consts.SUBMISSION_REWARD_TYPE.MATE:
                    m_text.Text = string.Format(GameString.GetString("SYS_FP_UNION"), reward.typeValue);
                    break;

                case Consts.SUBMISSION_REWARD_TYPE.CARD:
                    m_text.Text = card == null ? string.Empty : card.name;
                    break;

                case Consts.SUBMISSION_REWARD_TYPE.EXP:
                    m_text.Text = string.Format(GameString.GetString("SYS_EXP_UNION"), reward.typeValue);
                    break;

                case Consts.SUBMISSION_REWARD_TYPE.BOX:
                    m_text.Text = string.Format(GameString.GetString("SYS_CARDLIMITUP_UNION"), reward.typeValue);
                    break;

                case Consts.SUBMISSION_REWARD_TYPE.COST:
                    m_text.Text = string.Format(GameString.GetString("SYS_COSTUP_UNION"), reward.typeValue);
                    break;

                default:
                    m_text.Text = string.Empty;
                    break;
            }
        }

        // Whether a card is present, not the reward type, decides which icon branch runs.
        if (card != null)
        {
            m_presentIcon.gameObject.SetActive(false);
            var textures = EL_Singleton<WizQuizManager>.GetInstance().Textures;
            Texture2D t;
            // If the image is missing, t stays null and is passed on as is.
            textures.TryGetValue(card.smallImg, out t);

            var cardIcon = ((GameObject)Instantiate(UnityEngine.Resources.Load("Prefabs/Card/Common/CardIcon"))).GetComponent<CardIconBase>();
            cardIcon.transform.parent = m_iconRoot.transform;
            cardIcon.transform.localPosition = Vector3.zero;
            cardIcon.transform.localScale = Vector3.one;

            SetupInfo info = new SetupInfo(card);
            cardIcon.SetupCardIconParam(info, t, null);

            // The overlay is parented to the card icon and placed at z -1, so it sits in front of
            // the icon.
            var cardAppend = ((GameObject)Instantiate(UnityEngine.Resources.Load("Prefabs/Card/Common/CardIconAppend"))).GetComponent<CardIconAppend>();
            cardAppend.transform.parent = cardIcon.transform;
            cardAppend.transform.localPosition = new Vector3(0f, 0f, -1f);
            cardAppend.transform.localScale = Vector3.one;

            CardIconAppend.OptionParam option = new CardIconAppend.OptionParam();
            option.isRarityIconEnabled = true;
            option.isManaPlusEnabled = true;
            option.manaPlus = card.plusStatus;
            option.manaPlusLimit = card.manaPlusLimit;

            // Rarity and element come from the same SetupInfo that drew the icon.
            cardAppend.SetupOption(option, info.rarity, info.elem);

            // Moves the new icon and overlay onto the Dialog layer.
            Utils.SetLayerChildren(cardIcon.gameObject, "Dialog");
        }
        else
        {
            // load image
            var itemName = Utils.GetSubMissionRewardIconName((Consts.SUBMISSION_REWARD_TYPE)description.reward.type);
            // This branch does not reactivate m_presentIcon, so the sprite keeps whatever active
            // state it already had.
            var index = m_presentIcon.atlas.GetIndexByName(itemName);

            m_presentIcon.SetSprite(m_presentIcon.atlas, index);
            m_presentIcon.Commit();
        }
    }
}
