/*
 * Tallies quest drops as they arrive and mirrors the totals into on-screen sprite-font counters
 * and into PlayersStatus. Init must run first: it zeroes the counts, creates cardList and may swap
 * the event icon texture. Each SetDropItem call updates one count by type, animates the money or
 * event-point label upward through iTween callbacks, then pushes the totals to PlayersStatus
 * through SetData. GetDropInfoByPlayersStatus reloads the counts from PlayersStatus and redraws
 * the labels.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropManager : EL_Singleton<DropManager> {

	/// <summary>
	/// Duration in seconds of the iTween count-up for the money and event-point labels.
	/// </summary>
	const float COUNT_SPEED = 2;
	public GameObject card;
	public GameObject money;
	public exSpriteFont strCard;
	public exSpriteFont strMoney;
	public GameObject EventPointIcon;
	public exSpriteFont strEventPoint;

	int currentType;
	int currentVal;

	public int moneyNum;
	public int cardNum;
	public int EventPointNum;
	public List<int> cardList;

	protected override void Initialize()
	{
	}
	
	public void Init(){
		moneyNum = 0;
		cardNum = 0;
		EventPointNum = 0;
		cardList = new List<int>();
		cardList.Clear();

		var gameManager = EL_Singleton<GameManager>.GetInstance();
		var bundleManager = EL_Singleton<BattleBundleManager>.GetInstance();
		if(gameManager.IsEventDropUiDraw() && bundleManager.GetEventDropUITexture(0) != null)
		{
			EventPointIcon.renderer.material.mainTexture =  bundleManager.GetEventDropUITexture(0);
		}

		Reflesh();
		SetData();
		
		if(Utils.getAndroidScreenType() == Utils.AndroidScreenType.AndroidScreenType_16_9)
		{
			// On 16:9 Android screens the whole panel is shifted down by 28 units.
			transform.transform.Translate(Vector3.up * -28);	
		}
	}

	private void Reflesh(){
		strCard.text = cardNum + "";
		strCard.Commit();
		strMoney.text = moneyNum + "";
		strMoney.Commit();
		if(EventPointIcon != null)
		{
			strEventPoint.text = EventPointNum + "";
			strEventPoint.Commit();
		}
	}
	
	public void SetDropItem(int _type,int _val){
		currentType = _type;
		currentVal = _val;
		// Type 2 adds one card and records its id, type 4 adds currentVal to money and type 7 adds
		// it to event points; any other type changes no count but still reaches SetData.
		if(currentType == 2){
			cardNum ++;
			cardList.Add(currentVal);
		}else if(currentType == 4){
			iTween.ValueTo(gameObject,iTween.Hash("from",moneyNum,"to",moneyNum + currentVal, "time",COUNT_SPEED, "easetype",iTween.EaseType.linear,"onupdate","OnMoneyCount","oncomplete","OnMoneyCountComp"));
			// The total is raised at once while the label catches up, so a later drop's tween
			// starts from this new total.
			moneyNum += currentVal;
		}else if(currentType == 7){
			iTween.ValueTo(gameObject,iTween.Hash("from",EventPointNum,"to",EventPointNum + currentVal, "time",COUNT_SPEED, "easetype",iTween.EaseType.linear,"onupdate","OnEventPointCount","oncomplete","OnEventPointCountComp"));
			EventPointNum += currentVal;
		}
		SetData();
	}
	
	private void OnMoved(){
		
	}
	
	private void OnMoneyCount(float _val){
		strMoney.text = ((int)_val) + "";
		strMoney.Commit();
	}
	private void OnMoneyCountComp(){
		strMoney.text = moneyNum  + "";
		strMoney.Commit();
	}
	private void OnEventPointCount(float _val){
		strEventPoint.text = ((int)_val) + "";
		strEventPoint.Commit();
	}
	private void OnEventPointCountComp(){
		strEventPoint.text = EventPointNum + "";
		strEventPoint.Commit();
	}
	
	private void SetData(){
		int[] card = new int[cardList.Count];
		for(int i = 0; i < card.Length; i++){
			card[i] = cardList[i];
		}
		// Only money and card ids are passed here; event points are not part of this call.
		EL_Singleton<PlayersStatus>.GetInstance().SetQuestDrops(moneyNum,card);
	}
	
	/// <summary>
	/// Bundleエラーからステータスを再読み込み
	/// </summary>
	public void GetDropInfoByPlayersStatus()
	{
		cardNum = EL_Singleton<PlayersStatus>.GetInstance().dropCardNum;
		cardList = EL_Singleton<PlayersStatus>.GetInstance().dropCardList;
		moneyNum = EL_Singleton<PlayersStatus>.GetInstance().dropMoneyNum;
		EventPointNum = EL_Singleton<PlayersStatus>.GetInstance().dropEventPointNum;
		
		Reflesh();
	}

	public void CommitCardCount()
	{
		if( strCard != null )
		{
			strCard.text = cardNum + "";
			strCard.Commit();
		}
	}
}
