
/**
 * スタンプ報酬データクラス.
 */
public class StampPresentData : AbstractData {
	
	public int friendPoint;
	public int crystal;
	public int money;
	public CardData cardMaster = null;
	
	/**
	 * JSONObjectからデータをセットする.
	 */
	public override void json2Data( JSONObject jsonObject ) {
		friendPoint			= getJsonIntField(			jsonObject,		"friendPoint", 	0 );
		crystal				= getJsonIntField(			jsonObject,		"crystal",			0 );
		money				= getJsonIntField(			jsonObject,		"money",			0 );

		// Reset before the check so a reparse without "cardMaster" clears a card left from an
		// earlier call.
		cardMaster = null;
		if( jsonObject.HasField( "cardMaster" ) ) {
			cardMaster = new CardData();
			cardMaster.json2CardDataWithId( jsonObject.GetField( "cardMaster" ) );
		}
	}

	/**
	 * 報酬カード情報をプリント.
	 */
	public void printData() {
		if(cardMaster != null){
			cardMaster.printCardData();
		}
	}
	
	/**
	 * データの検査を行う.
	 */
	public override bool validateData() {
		// A reward counts as empty only when all three amounts are exactly zero and no card was
		// parsed; crystal = 5 with everything else zero is valid, and negative amounts also count
		// as present.
		if( friendPoint == 0 && crystal == 0 && money == 0 && cardMaster == null){
			return false;
		}else {
			return true;
		}
		
	}
	
} // StampPresentData
