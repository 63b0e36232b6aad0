/*
 * Base status panel that fills the evolution row with one CardEvolBall per slot. Reached slots
 * take the element color and the rest are black, and every ball gets a looping sweep effect once
 * all slots are reached. It also offers helpers for breed text, scale tweens, sprite-font width
 * and horizontal centering. createEvolBalls is virtual so subclasses can replace the row.
 */
using UnityEngine;

public class StatusUI : MonoBehaviour {

	public GameObject m_Breed;
	public exSpriteBorder m_BreedBase;
	public exSprite m_BreedTitle;
	public exSpriteFont m_BreedText;

	public GameObject m_EvolCtrl;
	public exSpriteBorder m_EvolBase;
	public exSprite m_EvolText;

	protected CardEvolBall[] m_EvolBall;


	public virtual void createEvolBalls(int elemType, int evolNum, int evolMax){
		// evol元素ボール追加.
		if (evolMax > 0) {

			// With evolMax 3, base_x is 144 and base_y is -120, so the balls sit at x -88, -56 and
			// -24, 32 apart.
			float base_x = 48 + evolMax * 32;
			float base_y = -(24 + evolMax * 32);
			
			m_EvolBall = new CardEvolBall[evolMax];
			// ボール表示  
			m_EvolBase.width = base_x;
			m_EvolText.transform.localPosition = new Vector3(base_y, 0, -1);
			
			for( int i=0; i<evolMax; i++ ){
				// ボールプレハブからインスタンス化.
				m_EvolBall[i] = (CardEvolBall)((GameObject)Instantiate(Resources.Load("Prefabs/Card/CardEvolBall"))).GetComponent(typeof(CardEvolBall));
				m_EvolBall[i].transform.parent = m_EvolCtrl.transform;
				m_EvolBall[i].transform.localPosition = new Vector3(base_y+(i+1)*32, 0, -1);
				
				// ボールの色設定.
				if(i < evolNum){
					m_EvolBall[i].setElement(elemType);
				}else{
					m_EvolBall[i].setBlack();
				}
				
				// そろったらエフェクトつける.
				if(evolMax == evolNum){
					// The check runs inside the loop, so each ball gets its own effect, and the
					// start times are staggered by 0.02 seconds per ball.
					GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Card/PanelSweepAnalog"));
					LoopAnimCtrl anim = (LoopAnimCtrl)obj.GetComponent(typeof(LoopAnimCtrl));
					obj.transform.parent = m_EvolCtrl.transform;
					obj.transform.localPosition = new Vector3(base_y+(i+1)*32, 0, -5);
					obj.transform.localScale = new Vector3(0.33f, 0.33f, 1);
					anim.setStartTime(1.0f + i * 0.02f);
					anim.setPerTime(2.0f);
				}
			}
		}
	}

	public void SetBreedText(string str) {
		m_BreedText.text = str;
		m_BreedText.Commit();
	}

	public void scaleAnimation(GameObject obj, Vector3 target, float time) {
		
		iTween.ScaleTo(obj, iTween.Hash(
			"scale", target,
			"islocal", false,
			"time", time, 
			"easeType", iTween.EaseType.easeOutQuad
		));
	}

	//-----------------------------------------------------------------------------------
	
	/**
	 * 文字列の横幅を取得
	 */
	public float GetSpriteFontWidth(exSpriteFont spriteFont) {
		float[] cum_w, cum_h;
		float maxX;
		float minX;
		float maxY;
		float minY;
		spriteFont.CalculateSize(out cum_w, out cum_h, out maxX, out minX, out maxY, out minY);
		
		// Takes twice maxX as the width, which treats the text as symmetric about its origin.
		return maxX * 2;
	}
	
	//-----------------------------------------------------------------------------------
	
	/**
	 * センタリング
	 */
	protected void CenteringObjects(GameObject[] objects, float[] widths, float space) {
		//	長さが違うので抜ける
		if (objects.Length != widths.Length) return;

		//	隙間分引く
		float width = -space;
		foreach (float w in widths) {
			float h = w;
			width += h;
			width += space;	//	次の分を足して置く
		}
		
		//	半分にして
		float startX = -width / 2;
		
		//	配置
		float accumX = startX;
		for(int i = 0; i < objects.Length; ++ i){
			GameObject obj = objects[i];
			float w = widths[i];
			
			
			Vector3 pos = obj.transform.localPosition;
			// Sets x to the object's center, keeping its y and z.
			pos.x = accumX + w / 2;
			obj.transform.localPosition = pos;

			accumX += w + space;
		}
	}



}
