/*
 * Turns a JSON array of stamp rewards into StampPresentData entries, keeping only those that pass
 * their own validateData, and hands out the list itself. json2Data appends to the list created at
 * construction without clearing it, so parsing twice accumulates entries.
 */
using System.Collections;

/**
 * スタンプ報酬データ.
 */
public class StampItemListData : AbstractData {
	
	private ArrayList stampPresentDataArrayList = new ArrayList();

	/**
	 * JSONObjectからデータをセットする.
	 */
	public override void json2Data( JSONObject jsonObject ) {
		
		ArrayList jsonObjectArray = jsonObject.list;
		for( int i = 0; i < jsonObjectArray.Count; i++ ) {
			StampPresentData stampPresentData = new StampPresentData();
			stampPresentData.json2Data( (JSONObject)jsonObjectArray[i] );
			// Rewards with no friend points, crystals, money or card are dropped here.
			if( stampPresentData.validateData() == true ) {
				stampPresentDataArrayList.Add( stampPresentData );
			}
		}
		
	}

	public ArrayList getStampPresentDataArrayList(){
		return stampPresentDataArrayList;
	}
	
	/**
	 * スタンプ報酬情報をプリント.
	 */
	public void printData() {
		for( int i = 0; i < stampPresentDataArrayList.Count; i++ ) {
			StampPresentData stampPresentData = (StampPresentData) stampPresentDataArrayList[i];
			stampPresentData.printData();
		}
	}
	
	/**
	 * データの検査を行う.
	 */
	public override bool validateData() {
		return true;
	}

} // StampItemListData
