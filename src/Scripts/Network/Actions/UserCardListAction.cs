/*
 * Fetches the user's card list and, from the same response, the plus-status caps, the skill filter
 * on/off flag and the skill filter category names. doAction writes the caps to GameManager and the
 * flag to PlayersStatus, and parses cards only when a UserCard field exists. It then builds one
 * name list per category for the AS and SS kinds, in the order given by the fixed order lists. A
 * negative result reports null for all three lists; on success userCardList is null when UserCard
 * is absent.
 */
using System.Collections.Generic;

/// <summary>
/// ユーザーのカード一覧の情報
/// 
/// [URL]
/// http://ツールで決められたURLアドレス/card/usercardlist
/// 
/// [ヘッダー情報]
/// cookieで、PHPSESSIONの名前で送ります。
/// ログイン時に送った値と同じの値になります。
/// 
/// [POSTデータ]
/// なし
/// </summary>
public class UserCardListAction : AbstractNetworkAction
{
    /// <summary>
    /// Values are the numeric keys looked up under the "as" object; where each list ends up is set
    /// by SKILL_FILTER_LIST_AS_ORDER, not by these values.
    /// </summary>
    public enum SkillFilterASCategory
    {
        AS_ATTACK = 10001,				// 通常攻撃スキル
        AS_ATTACK_ALL = 10002,			// 全体攻撃スキル
        AS_ATK_UP = 10003,				// 攻撃力増幅スキル
        AS_SPECIAL_ATTACK = 10004,	// 特殊攻撃スキル
        AS_COMBO_ATTACK = 10005,		// 連続攻撃スキル
        AS_RECOVERY = 10006			// 回復スキル
    }

    /// <summary>
    /// Values are the numeric keys looked up under the "ss" object, placed in the order of
    /// SKILL_FILTER_LIST_SS_ORDER.
    /// </summary>
    public enum SkillFilterSSCategory
    {
        SS_ATTACK_ALL = 20001,			// 攻撃強化スキル(自分)
        SS_ATTACK = 20002,				// 攻撃強化スキル(敵)
        SS_DEFENCE = 20003,				// 防御強化スキル
        SS_RECOVERY = 20004,			// 回復強化スキル
        SS_SUPPORT = 20005,				// サポートスキル
        SS_PANEL = 20006				// パネル効果強化
    }


    public UserCardListAction()
	{
    }
	
	public void request2Server ()
	{
        url = HOST + "/card/usercardlist";

        openConnection ();
    }
	
	protected override void doAction (JSONObject jsonObject)
	{
		int result = (int)jsonObject.GetField (RESULTDATA).n;
		
		if (result < 0) {
			NetworkRequestManager.GetInstance ().recieveUserCardList (result, null, null, null);
			return;
		}
		
		//カードマスターデータの取得
		int maxPB = jsonObject.GetInt ("mxPB", 200);
		// maxPlus falls back to maxPB, which is 200 when mxPB is missing, so a response with
		// neither field sets both caps to 200.
		int maxPlus = jsonObject.GetInt ("maxPlus", maxPB);
		
		EL_Singleton<GameManager>.GetInstance ().MaxPlusStatusBase = maxPB;
		EL_Singleton<GameManager>.GetInstance ().MaxPlusStatus = maxPlus;

        //ユーザーカードの取得
        List<UserCardData> userCardList = null;

		if (jsonObject.HasField ("UserCard")) {
			userCardList = JsonManager.parseUserCardList (jsonObject.GetField ("UserCard"));
		}

        // スキルフィルタを適用状態にするか
        if (jsonObject.HasField(IS_SKILLFILTER))
        {
            // The reset is skipped when the field is absent, so this code leaves the current
            // filter status as it is.
            int isSkillFilter = jsonObject.GetInt(IS_SKILLFILTER, 0);
            EL_Singleton<PlayersStatus>.GetInstance().ReSetCardSkillFilterStatus(isSkillFilter);
        }

        // スキルフィルタのカテゴリー一覧を取得
        List<List<string>> skillFilterCategoryListAS = new List<List<string>>();
        List<List<string>> skillFilterCategoryListSS = new List<List<string>>();

        if (jsonObject.HasField(SKILL_CATEGORY_LIST_KEY))
        {
            JSONObject currentSkillCategoryListObj = jsonObject.GetField(SKILL_CATEGORY_LIST_KEY);

            if (currentSkillCategoryListObj.HasField(SKILL_KIND_AS_KEY))
            {
                JSONObject currentSkillFilterDataObj = currentSkillCategoryListObj.GetField(SKILL_KIND_AS_KEY);

                // The foreach converts each enum value to int, so AS_ATTACK looks up the key
                // "10001".
                foreach (int val in SKILL_FILTER_LIST_AS_ORDER)
                {
                    parseSkillList(currentSkillFilterDataObj, val, ref skillFilterCategoryListAS);
                }
            }

            if (currentSkillCategoryListObj.HasField(SKILL_KIND_SS_KEY))
            {
                JSONObject currentSkillFilterDataObj = currentSkillCategoryListObj.GetField(SKILL_KIND_SS_KEY);

                foreach (int val in SKILL_FILTER_LIST_SS_ORDER)
                {
                    parseSkillList(currentSkillFilterDataObj, val, ref skillFilterCategoryListSS);
                }
            }
        }

        // 取得できた分だけを通知。
        NetworkRequestManager.GetInstance().recieveUserCardList (result, userCardList, skillFilterCategoryListAS, skillFilterCategoryListSS);
	}

    /// <summary>
    /// Appends exactly one list per call, which is empty when the category key or its name list is
    /// missing. This keeps each index of targetList matched to the same position in the order list;
    /// for example, index 3 of the SS result is always SS_PANEL.
    /// </summary>
    private void parseSkillList(JSONObject currentSkillFilterDataObj, int val, ref List<List<string>> targetList)
    {
        List<string> temp_list = new List<string>();

        if (currentSkillFilterDataObj.HasField(val.ToString()))
        {
            JSONObject currentSkillListObj = currentSkillFilterDataObj.GetField(val.ToString());

            if (currentSkillListObj.HasField(SKILL_CATEGORY_NAME_LIST_KEY))
            {
                JSONObject skillNameListObj = currentSkillListObj.GetField(SKILL_CATEGORY_NAME_LIST_KEY);

                for (int counter = 0; counter < skillNameListObj.list.Count; counter++)
                {
                    temp_list.Add(AbstractData.convertJSONUnicode2UTF8WithoutEncoding(((JSONObject)skillNameListObj.list[counter]).str, false));
                }
            }
        }

        targetList.Add(temp_list);
    }

    private const string SKILL_CATEGORY_LIST_KEY = "skillCategoryList";
    private const string SKILL_CATEGORY_NAME_LIST_KEY = "categoryNameList";
    private const string SKILL_KIND_AS_KEY = "as";
    private const string SKILL_KIND_SS_KEY = "ss";
    private const string IS_SKILLFILTER = "isSkillFilter";

    private readonly List<SkillFilterASCategory> SKILL_FILTER_LIST_AS_ORDER = new List<SkillFilterASCategory>
        {
            SkillFilterASCategory.AS_ATTACK,
            SkillFilterASCategory.AS_ATTACK_ALL,
            SkillFilterASCategory.AS_ATK_UP,
            SkillFilterASCategory.AS_SPECIAL_ATTACK,
            SkillFilterASCategory.AS_COMBO_ATTACK,
            SkillFilterASCategory.AS_RECOVERY
        };

    /// <summary>
    /// Not in numeric order: SS_ATTACK (20002) comes before SS_ATTACK_ALL (20001), and SS_PANEL and
    /// SS_SUPPORT come before SS_RECOVERY, so SS list positions follow this list.
    /// </summary>
    private readonly List<SkillFilterSSCategory> SKILL_FILTER_LIST_SS_ORDER = new List<SkillFilterSSCategory>
        {
            SkillFilterSSCategory.SS_ATTACK,
            SkillFilterSSCategory.SS_ATTACK_ALL,
            SkillFilterSSCategory.SS_DEFENCE,
            SkillFilterSSCategory.SS_PANEL,
            SkillFilterSSCategory.SS_SUPPORT,
            SkillFilterSSCategory.SS_RECOVERY
        };
}
