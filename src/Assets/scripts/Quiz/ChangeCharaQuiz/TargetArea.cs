/*
 * Shows the answer word as a row of up to six target tiles, some of them blanks to fill, and
 * animates them as a group. initTargetCharas builds the six tiles once from a Resources prefab.
 * init then centres as many tiles as the word has letters, hides the rest and starts the pulse on
 * the first blank. ScaleUp, PlayCorrect and PlayIncorrect animate every active tile, while
 * ActivateNextTargetEff and DeactivateAllTargetEff manage the pulse that marks the blank to fill
 * next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TargetArea : MonoBehaviour {
	
	private const float SCALE_TO = 1.1f;
	private const float SCALE_TO_2 = 0.9f;
	private const float SCALE_TIME = 0.25f;
	private const float DELAY = 0.1f;
	private const int MAX_TARGET_NUM = 6;	//決まった数
	
	private TargetChara[] targetCharas;
	
	private int[] m_blankPositions;
	public TargetChara[] GetTargetCharas(){
		return this.targetCharas;
	}


	public void initTargetCharas(){
		if(targetCharas == null){
			targetCharas = new TargetChara[MAX_TARGET_NUM];
			var path = "Prefabs/Quest/ChangeCharaQuiz/TargetChara";
			Object obj = Resources.Load(path);
			for( int i = 0; i < MAX_TARGET_NUM; i++ ) {
				GameObject gObj = Instantiate(obj) as GameObject;
				targetCharas[i] = gObj.GetComponent<TargetChara>();
				targetCharas[i].transform.parent = transform;
			}
		}
	}
	
	
	//アイテムクエスト用
	public void init( char[] charas , int[] blankPositions , Quiz.ChangeChara.OnTargetCharaTapComp onCharaTapComp = null){
		
		int isHit = 0;
		
		float width = 72;
		// Centres the row on x 0. With five letters, startX is 72 * 2 = 144, so the tiles sit at
		// -144, -72, 0, 72 and 144.
		float startX = width * ((charas.Length / 2.0f) -0.5f );	//中央部配置

		m_blankPositions = blankPositions;
		
		this.initTargetCharas();
		
		for( int i = 0 ; i < MAX_TARGET_NUM ; i++){	//Target は６つなので隙間もつくる。
			// Every slot, shown or hidden, has any tint from an earlier PlayIncorrect cleared.
			targetCharas[i].ResetColor();
			
			if(i < charas.Length ){
				targetCharas[i].gameObject.SetActive( true );
				targetCharas[i].transform.localPosition = new Vector3( i * width - startX , 0 , -1);

				bool IsBlank ;
				if( IsBlankPos( i , m_blankPositions ) ){
					IsBlank = true;
					// Only blank tiles receive the tap handler; filled letters are set up without
					// one.
					if(onCharaTapComp != null){
						targetCharas[i].init( string.Empty , IsBlank , i , onCharaTapComp );
					}else{
						targetCharas[i].init( string.Empty , IsBlank , i );
					}
					isHit++;
				}else{
					IsBlank = false;
					targetCharas[i].init( charas[i].ToString() , IsBlank , i);
				}
				
			}else{
				targetCharas[i].gameObject.SetActive( false );
			}
		}
		
		ActivateNextTargetEff();
	}
	

	/// <summary>
	/// A linear scan, so duplicate positions do no harm and an empty array means no blanks.
	/// </summary>
	private bool IsBlankPos( int pos , int[] blPositions ){
		
		foreach(int blpos in blPositions){
			if( pos == blpos ){
				return true;
			}
		}
		
		return false;

	}
	
	
	
	public void ScaleUp(){
		for(int i=0 ; i < MAX_TARGET_NUM ; i++ ){
			TargetChara chara = targetCharas[i];
			
			if(chara.gameObject.activeSelf){
				// Each tile grows to 1.1 and moves forward to z -2, starting DELAY * i later (slot
				// 3 starts after 0.3 s). When the tween completes, iTween calls OnCompleteScaleUp
				// on this object with the tile as its argument.
				iTween.ScaleTo( chara.gameObject , iTween.Hash(
					"x" , SCALE_TO , "y" , SCALE_TO , "time" , SCALE_TIME , "delay" , DELAY* i , "easeType" , iTween.EaseType.easeInBack ,
					"oncomplete" , "OnCompleteScaleUp",
					"oncompleteparams" , chara,
					"oncompletetarget" , this.gameObject
				));
				iTween.MoveTo( chara.gameObject , iTween.Hash(
					"z" , -2 , "time" , SCALE_TIME , "delay" , DELAY* i , "easeType" , iTween.EaseType.easeInBack ,
					"isLocal" , true
				));
			}
		}
	}
	
	private void OnCompleteScaleUp( TargetChara chara){
		// Second half of the ScaleUp bounce: switches the tile to its fixed background and settles
		// it back to 0.9 scale at z -1.
		chara.ChangeBgFix();
		
		iTween.ScaleTo(  chara.gameObject , iTween.Hash(
			"x" , SCALE_TO_2 , "y" , SCALE_TO_2 , "time" , SCALE_TIME , "easeType" , iTween.EaseType.easeInBack
		));
		iTween.MoveTo(  chara.gameObject , iTween.Hash(
			"z" , -1 , "time" , SCALE_TIME , "easeType" , iTween.EaseType.easeInBack ,
			"isLocal" , true
		));
	}
	
	
	public void PlayIncorrect(){
		for( int i = 0 ; i < MAX_TARGET_NUM ; i++){
			TargetChara chara = targetCharas[ i ];
			if( chara.gameObject.activeSelf ){
				chara.PlayIncorrect();
			}	
		}
	}
	
	
	public void PlayCorrect(){
		StartCoroutine( PlayCorrectAnime() );
	}
	
	IEnumerator PlayCorrectAnime(){
		for( int i = 0 ; i < MAX_TARGET_NUM ; i++){
			TargetChara chara = targetCharas[ i ];
			if( chara.gameObject.activeSelf ){
				// The wait comes before each active tile, so the correct effect sweeps left to
				// right in 0.05 s steps.
				yield return new WaitForSeconds(0.05f);
				chara.PlayCorrect();
			}	
		}
		yield break;
	}
	
	
	public void ActivateNextTargetEff(){
		if( targetCharas != null){
			for( int i = 0 ; i < MAX_TARGET_NUM ; i++ ){
				TargetChara chara = targetCharas[ i ];
				// Only the first active blank gets the pulse. Tiles filled by FillBlank no longer
				// count as blank, so calling this again moves the pulse along to the next blank.
				if( chara.GetBlank() && chara.gameObject.activeSelf ){
					chara.ActivateTargetEffect();
					break;
				}
			}
		}
	}
	
	public void DeactivateAllTargetEff(){
		if(this.targetCharas != null){
			for( int i = 0 ; i < MAX_TARGET_NUM ; i++ ){
				TargetChara chara = targetCharas[ i ];
				if(chara.gameObject.activeSelf){
					chara.DeactivateTargetEffect();
				}
			}
		}
	}
}
