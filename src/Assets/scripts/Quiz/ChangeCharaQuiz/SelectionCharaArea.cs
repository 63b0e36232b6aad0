/*
 * Lays out eight selection tiles in two rows of four and gives them letters for the item quest.
 * Correct letters go to randomly chosen slots, and the remaining slots take dummy letters. The
 * tiles are instantiated once from a Resources prefab and reused on later init calls. Finish locks
 * all of them and OnCancelPressed unlocks them again.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectionCharaArea : MonoBehaviour {

	private const int SELECTION_NUM = 8;
	
	private SelectionChara[] m_selectionCharas;

	public void initSelectionCharas(){
		if(m_selectionCharas == null){
			m_selectionCharas = new SelectionChara[ SELECTION_NUM ];
			var path = "Prefabs/Quest/ChangeCharaQuiz/SelectionChara";
			Object obj = Resources.Load(path);
			for( int i=0; i<SELECTION_NUM; i++ ) {
				GameObject gObj = Instantiate(obj) as GameObject;
				gObj.transform.parent = transform;
				m_selectionCharas[i] = gObj.GetComponent<SelectionChara>();
			}
		}
	}
	
	//	アイテムクエスト用
	public void init( char[] lostCharas , int[] originPos , OnCharaTapComp onCharaTapComp , char[] dummyCharas){
		Random.seed = Time.frameCount;
		int lostCharaNum = lostCharas.Length;
		
		float width = 85;	//カードの幅
		float height = 94;
		
		float startX = width * 1.5f;
		
		List<int> tarPosList = new List<int>();
		
		// Draws a distinct slot for each lost letter by retrying on collisions, so lostCharas must
		// not be longer than SELECTION_NUM or no free slot remains.
		for( int i=0 ; i<lostCharaNum ; i++ ){	//	正解の答え8つの中から決める
			int tempPos = Random.Range( 0 , SELECTION_NUM );
			while( true ){
				if( tarPosList.Contains( tempPos ) ){	//すでに決められた穴あき
					tempPos = Random.Range( 0 , SELECTION_NUM );
				}else{
					tarPosList.Add( tempPos );
					break;
				}
			}
		}
		
		initSelectionCharas();
		for( int i=0 ; i < SELECTION_NUM ; i++ ){
			// With width 85 and startX 127.5, slots 0 to 3 sit at x -127.5, -42.5, 42.5 and 127.5
			// with y -200. Slots 4 to 7 reuse those x values one card height lower, at y -294.
			float x = i * width - startX;
			float y = -200;
			
			if(i >= SELECTION_NUM / 2){	//二列目の調整
				y -= height;
				x -= (SELECTION_NUM / 2) * width;
			}
			
			m_selectionCharas[i].gameObject.transform.localPosition = new Vector3( x , y , -10);
			
			if( tarPosList.Contains( i ) ){
				// tarPosList is in the same order as lostCharas and originPos, so the slot's index
				// in it selects the letter and its origin.
				int index = tarPosList.IndexOf( i );
				m_selectionCharas[i].Init( lostCharas[index] , true , originPos[index] , i, onCharaTapComp );
				
			}else{
				// dummyCharas is indexed by slot, so it needs SELECTION_NUM entries even though
				// correct slots ignore theirs.
				char ch = dummyCharas[i];
				m_selectionCharas[i].Init( ch , false , -1 , i, onCharaTapComp );
			}
			m_selectionCharas[i].Reset();
			
		}
		
	}
	
	public void Finish(){	//解答終了時にキャラクタをタップできないに変更
		if(this.m_selectionCharas != null){
			foreach( SelectionChara ch in m_selectionCharas ){
				ch.DisableTap();
			}
		}
	}

	public void OnCancelPressed(){	//やり直しを押されたら
		if(this.m_selectionCharas != null){
			foreach( SelectionChara ch in m_selectionCharas ){
				ch.Restart();
			}
		}
	}
	public delegate void OnCharaTapComp( SelectionChara selectionChara );

	
}
