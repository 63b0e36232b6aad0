/*
 * Sends a card compose request and turns the reply into one call on the request manager. doAction
 * first runs errorHandling on the secondary result code. A known code, or a negative primary
 * result, sets the shared compose status to 2, fires the error delegate once and stops. On success
 * it reads money, the first composed card, the material card list and the optional level-up,
 * awakening, plus-limit, plus and extra-awakening blocks, using -1 or empty defaults where a block
 * is missing. It then passes them all to recieveCardCompo.
 */
using System.Collections;
using System.Collections.Generic;

public class CardCompoAction : AbstractNetworkAction
{
	/// <summary>
	/// Secondary result codes from the server; errorHandling passes each one unchanged to the error
	/// delegate.
	/// </summary>
	public	const	int	RESULT2_ERROR_COMPO_NOT_EXIST_USERCARDID	= -1;
	public  const	int	RESULT2_ERROR_COMPO_DECK_CONTAINED		= -2;
	public  const	int	RESULT2_ERROR_COMPO_OWNER_DIFFERENT		= -3;
	public	const	int	RESULT2_ERROR_COMPO_LACK_MONEY			= -4;
	public	const int	RESULT2_ERROR_COMPO_INVALID_VERSION			= -9;

	/// <summary>
	/// Extra-awakening outcome: composedNum stays 0 and composedExAwakes stays null unless the
	/// ExtAwake block carries those fields.
	/// </summary>
	public class ComposedExAwakeData
	{
		public int composedNum;
		public SkillData[] composedExAwakes;

		public ComposedExAwakeData()
		{
			composedNum = 0;
			composedExAwakes = null;
		}
	}

	/// <summary>
	/// Called at most once with an error code; every path that invokes it sets it to null
	/// afterwards.
	/// </summary>
	public	NetworkRequestManager.CardCompoErrorDelegate	cardCompoErrorDelegate;

	public CardCompoAction ()
	{
	}

	public void request2Server ()
	{
		url = AbstractNetworkAction.HOST + "/card/compo";

		openConnection ();
	}

    protected override void doAction(JSONObject jsonObject)
	{
		// The secondary code is checked before the primary one, so a known secondary code wins
		// even when RESULTDATA is non-negative.
		bool		errorOccurred = errorHandling (jsonObject);

		if (errorOccurred) {
			// エラーが発生していたら抜ける
			NetworkRequestManager.requestCardCompoStatus = 2;
		} else {
			// データを取得
			int			resultData = (int)jsonObject.GetField (RESULTDATA).n;
			if (resultData < 0) {
				NetworkRequestManager.requestCardCompoStatus = 2;
				if (cardCompoErrorDelegate != null) {
					cardCompoErrorDelegate (resultData);
					cardCompoErrorDelegate = null;
				}
				return;
			}//end if

			// お金
			int			money = (int)jsonObject.GetField ("money").n;

			// 素材利用情報
			ArrayList		ownerCardList = jsonObject.GetField ("CardCompo").list;

			// Only the first CardCompo entry is read; an empty list throws at this index.
			JSONObject	ownerCard = (JSONObject)ownerCardList[0];

			ComposedCardData	composedCard = new ComposedCardData ();
			composedCard.json2UserDeck (ownerCard);

			// 素材カード一覧の取得
			ArrayList	userCardArray = JsonManager.parseJson ("UserCard", jsonObject);

			// 告知用データ
			ArrayList levelUpInfoList = new ArrayList ();
			if (jsonObject.HasField ("LvUp")) {
				ArrayList jsonLevelUpInfoList = jsonObject.GetField ("LvUp").list;

				for (int index = 0; index < jsonLevelUpInfoList.Count; ++index) {
					LevelUpInfoData data = new LevelUpInfoData ();
					data.json2Data ((JSONObject)jsonLevelUpInfoList [index]);

					levelUpInfoList.Add (data);
				}//end for
			}//end if
			// Awakening is flagged only when both lvOld and lvNew exist; otherwise isAwake is
			// false and both levels stay -1.
			bool isAwake = false;
			int awakeLvOld = -1;
			int awakeLvNew = -1;
			if (jsonObject.HasField ("Awake")) {
				JSONObject 	awakeInfo = jsonObject.GetField ("Awake");
				if (awakeInfo.HasField ("lvOld") && awakeInfo.HasField ("lvNew")) {
					isAwake = true;
					awakeLvOld = awakeInfo.GetInt ("lvOld", 0);
					awakeLvNew = awakeInfo.GetInt ("lvNew", 0);
				}//end if
			}//end if
			// Plus limit and plus follow the same pattern: both old and new must be present, or
			// both values stay -1.
			int plusLmtOld = -1;
			int plusLmtNew = -1;
			if (jsonObject.HasField ("PlusLmt")) {
				JSONObject 	plusLmtInfo = jsonObject.GetField ("PlusLmt");
				if (plusLmtInfo.HasField ("old") && plusLmtInfo.HasField ("new")) {
					plusLmtOld = plusLmtInfo.GetInt ("old", 0);
					plusLmtNew = plusLmtInfo.GetInt ("new", 0);
				}//end if
			}//end if
			int plusOld = -1;
			int plusNew = -1;
			if (jsonObject.HasField ("Plus")) {
				JSONObject 	plusInfo = jsonObject.GetField ("Plus");
				if (plusInfo.HasField ("old") && plusInfo.HasField ("new")) {
					plusOld = plusInfo.GetInt ("old", 0);
					plusNew = plusInfo.GetInt ("new", 0);
				}//end if
			}//end if
			ComposedExAwakeData composedExAwakeData = new ComposedExAwakeData ();
			if(jsonObject.HasField("ExtAwake")) {
				JSONObject 	exAwakeInfo = jsonObject.GetField ("ExtAwake");
				// The count is read under the inherited PURCHASE_SHOP_COUNT key, not under a name
				// specific to this block.
				if (exAwakeInfo.HasField (PURCHASE_SHOP_COUNT)) {
					composedExAwakeData.composedNum = exAwakeInfo.GetInt (PURCHASE_SHOP_COUNT, 0);
				}// end if
				if (exAwakeInfo.HasField ("AwakeSkills")) {
					// Each AwakeSkills entry becomes a SkillData in list order; an empty list
					// gives a zero-length array rather than null.
					List<SkillData> awakedSkills = new List<SkillData> ();
					var skillJson = exAwakeInfo.GetField ("AwakeSkills").list;
					foreach(JSONObject awakedSkillJson in skillJson) {
						SkillData skillData = new SkillData ();
						skillData.json2Skill (awakedSkillJson);
						awakedSkills.Add (skillData);
					}
					composedExAwakeData.composedExAwakes = awakedSkills.ToArray ();
				}// end if
			}// end if

			// ネットワーク通信管理に通知
			NetworkRequestManager.GetInstance().recieveCardCompo (
				money,
				composedCard,
				userCardArray,
				levelUpInfoList,
				isAwake,
				awakeLvOld,
				awakeLvNew,
				plusLmtOld,
				plusLmtNew,
				plusOld,
				plusNew,
				composedExAwakeData);
		}//end if
	}

	/// <summary>
	/// Returns true only for the five listed secondary codes, after reporting the code to the
	/// delegate. Any other value, or no secondary field, returns false and leaves the delegate set.
	/// </summary>
	protected bool errorHandling (JSONObject jsonObject)
	{
		if (jsonObject.HasField (SECONDARY_RESULTDATA)) {
			// エラータグを保持
			int			result2 = (int)jsonObject.GetField (SECONDARY_RESULTDATA).n;

			switch (result2) {
			case RESULT2_ERROR_COMPO_NOT_EXIST_USERCARDID:
				if(cardCompoErrorDelegate!=null)
				{
					cardCompoErrorDelegate(RESULT2_ERROR_COMPO_NOT_EXIST_USERCARDID);
					cardCompoErrorDelegate = null;
				}
				return true;

			case RESULT2_ERROR_COMPO_DECK_CONTAINED:
				if(cardCompoErrorDelegate!=null)
				{
					cardCompoErrorDelegate(RESULT2_ERROR_COMPO_DECK_CONTAINED);
					cardCompoErrorDelegate = null;
				}
				return true;

			case RESULT2_ERROR_COMPO_OWNER_DIFFERENT:
				if(cardCompoErrorDelegate!=null)
				{
					cardCompoErrorDelegate(RESULT2_ERROR_COMPO_OWNER_DIFFERENT);
					cardCompoErrorDelegate = null;
				}
				return true;

			case RESULT2_ERROR_COMPO_LACK_MONEY:
				if(cardCompoErrorDelegate!=null)
				{
					cardCompoErrorDelegate(RESULT2_ERROR_COMPO_LACK_MONEY);
					cardCompoErrorDelegate = null;
				}
				return true;
			case RESULT2_ERROR_COMPO_INVALID_VERSION:
				if(cardCompoErrorDelegate!=null)
				{
					cardCompoErrorDelegate(RESULT2_ERROR_COMPO_INVALID_VERSION);
					cardCompoErrorDelegate = null;
				}
				return true;
			}//end switch
		}//end if

		return false;
	}
}
