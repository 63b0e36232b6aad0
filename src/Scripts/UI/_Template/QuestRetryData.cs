/// <summary>
/// クエストのリトライ(もう一度)用のデータ
/// </summary>
public class QuestRetryData
{
	/// <summary>
	/// もう一度を出す場面 (parcialLimitType のビット)
	/// </summary>
	public enum AGAIN_TYPE
	{
		QUEST		= 1 << 0,	// クエスト選択
		GAMEOVER	= 1 << 1,	// ゲームオーバー
		RETRY		= 1 << 2,	// リトライダイアログ
		RESULT		= 1 << 3,	// リザルト
	}

	private const int QUEST_TYPE_DUNGEON = 2;

	private const int HELPER_STATUS_NO_FRIEND = 0;
	private const int HELPER_STATUS_FRIEND = 1;
	private const int HELPER_STATUS_FOLLOW_UP = 2;
	private const int HELPER_STATUS_FOLLOW_DOWN = 3;

	public int questType;				// 1:通常クエスト 2:イベントダンジョン
	public int stageId;
	public int dungeonId;
	public int questIndex;
	public string stageName = string.Empty;
	public string mrRoomID = string.Empty;
	public int exMode;
	public int helperId;
	public int helperStatus;
	public bool canAgain;				// もう一度が出来るか
	public int parcialLimitType;		// もう一度を出さない場面 (AGAIN_TYPEのビット)

	/// <summary>
	/// その場面でもう一度を出せるか
	/// </summary>
	/// <param name="againType">場面 (AGAIN_TYPEのビット)</param>
	/// <param name="overwriteLimitType">0以上なら parcialLimitType の代わりに使う</param>
	public bool CanAgainLimitType(int againType = -1, int overwriteLimitType = -1)
	{
		int limitType = (overwriteLimitType >= 0) ? overwriteLimitType : parcialLimitType;
		return (limitType & againType) == 0;
	}

	/// <summary>
	/// イベントダンジョンのもう一度
	/// </summary>
	public void SetupForEventDungeon(int dungeonId, int questIndex, string stageName, string mrRoomID, QuestStepResultData resultData, int overwriteLimitType)
	{
		this.questType = QUEST_TYPE_DUNGEON;
		this.dungeonId = dungeonId;
		this.questIndex = questIndex;
		this.stageName = stageName;
		this.mrRoomID = mrRoomID;

		if (resultData.helpUserStatusData != null)
		{
			this.helperId = resultData.helpUserStatusData.userId;
			if (resultData.isHelperFollow && resultData.isHelperFollower)
			{
				this.helperStatus = HELPER_STATUS_FRIEND;
			}
			else if (resultData.isHelperFollow)
			{
				this.helperStatus = HELPER_STATUS_FOLLOW_UP;
			}
			else if (resultData.isHelperFollower)
			{
				this.helperStatus = HELPER_STATUS_FOLLOW_DOWN;
			}
			else
			{
				this.helperStatus = HELPER_STATUS_NO_FRIEND;
			}
		}

		this.canAgain = resultData.againFlag;
		this.parcialLimitType = (overwriteLimitType >= 0) ? overwriteLimitType : resultData.retryParcialLimitType;
	}
}
