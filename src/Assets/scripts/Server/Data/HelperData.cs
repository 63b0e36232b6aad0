using UnityEngine;

// ヘルパー情報 クラス(List形式の配列)

public class HelperData
{
	public HelperData()
	{
	}

	//--------------------------
	// server変数
	//--------------------------
	// 絆情報
	public FriendData status;

	/* *
	 * リーダーユーザーのデッキ情報を取得
	 * */
	public UserDeckData leaderCard;

	/* *
	 * パーティリミット
	 * */
	public int expireTime;
}
