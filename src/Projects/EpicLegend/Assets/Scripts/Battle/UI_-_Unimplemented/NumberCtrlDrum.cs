/*
 * Runs one vertical number drum: five stacked text sprites show the current entry of a value list
 * in the middle, with two neighbours on each side. Initialize records the middle sprite's rest
 * position and connects a swipe component. Each frame, Update scrolls all five sprites by the
 * swipe acceleration. When the middle sprite passes a full step, the current index changes, the
 * sprites jump back one step and their texts are rewritten. With no swipe and no touch the sprites
 * ease back onto fixed slots, UpdateRotDrum tilts or hides each sprite by its distance from rest,
 * and taps above or below step the index by one.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 数値操作ドラムコンポーネント
/// </summary>
public class NumberCtrlDrum : MonoBehaviour
{
	#region コンポーネントデータ定義
	/// <summary>
	/// 初期化データ
	/// </summary>
	public class InitData
	{
		public int curNum;                  // 現在の数値
		public List<int> drumList = new List<int>();  // ドラムリスト。設定されていないと表示されません
		/// <summary>
		/// Each extra digit shifts the five sprites 13 units right and widens the frame by 30
		/// units.
		/// </summary>
		public int digit = 1;               // 桁数
		public float speedWeight = 1.0f;    // スワイプの加速度倍率
		public float speedScale = 1.0f;     // ドラム回転速度係数
		public float speedLimit = 20.0f;    // ドラム制限速度
	}
	#endregion

	#region メンバ定義
	#region Serialize項目
	[SerializeField]
	private SwipeCtrl m_swipeCtrl;      // スワイプコントロールコンポーネント
	[SerializeField]
	private exSpriteFont m_drumText1;   // ドラムテキスト1（ドラムを回すと見える上から二番目のテキスト）
	[SerializeField]
	private exSpriteFont m_drumText2;   // ドラムテキスト2（ドラムを回すと見える上から一番目のテキスト）
	[SerializeField]
	private exSpriteFont m_drumText3;   // ドラムテキスト3（常に見える現在のテキスト）
	[SerializeField]
	private exSpriteFont m_drumText4;   // ドラムテキスト4（ドラムを回すと見える下から一番目のテキスト）
	[SerializeField]
	private exSpriteFont m_drumText5;   // ドラムテキスト5（ドラムを回すと見える下から二番目のテキスト）
	[SerializeField]
	private exSprite m_frame;           // 現在のテキストを囲む赤枠
	[SerializeField]
	private exSprite	m_upHide;		// 上隠し
	[SerializeField]
	private exSprite	m_downHide;		// 下隠し
	#endregion
	#region Public メソッド
	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="initData">初期化データ</param>
	public void Initialize(InitData initData)
	{
		m_moveSpeed = DEFAULT_MOVE_SPEED;
		// This is read before any movement, and every slot, crossing and tilt calculation is
		// measured from it; Update does nothing until m_isInitialized is set at the end of this
		// method.
		m_baseDrumPos = m_drumText3.transform.localPosition;
		m_curNum = initData.curNum;
		// The list is kept by reference, so later changes to it by the caller show on the drum.
		m_drumList = initData.drumList;
		// スワイプ設定
		m_swipeCtrl.SetMoveWeight(initData.speedWeight);
		m_speedScale = initData.speedScale;
		m_speedLimit = initData.speedLimit;
		m_swipeCtrl.SetTouchedAction(OnTouched);

		// Order matters: index i in this list is the i-th sprite from the top, and the snap code
		// in UpdateDrum derives each sprite's slot from that index.
		m_drumTransList.Add(m_drumText1.transform);
		m_drumTransList.Add(m_drumText2.transform);
		m_drumTransList.Add(m_drumText3.transform);
		m_drumTransList.Add(m_drumText4.transform);
		m_drumTransList.Add(m_drumText5.transform);

		// 桁数分ずらす
		for(int i = 0;i < m_drumTransList.Count;i++)
		{
			// With digit 1 nothing moves; with digit 3 each sprite moves 26 units right.
			m_drumTransList[i].localPosition +=	
				new Vector3(1.0f,0,0) * (initData.digit - 1) * 13;
		}

		// 横広げる
		int width = 60 + (initData.digit - 1) * 30;
		// Width is 60 for one digit and 90 for two; the collider's x size follows it so the touch
		// area matches the frame, while its y and z are kept.
		m_frame.width = width;
		m_upHide.height = width;
		m_downHide.height = width;
		m_frame.gameObject.GetComponent<BoxCollider>().size =
			new Vector3(width,m_frame.gameObject.GetComponent<BoxCollider>().size.y,m_frame.gameObject.GetComponent<BoxCollider>().size.z);

		// Texts and tilts are set before the first Update so the drum looks right from the start.
		SetDrum();
		UpdateRotDrum();
		m_isInitialized = true;
	}


	/// <summary>
	/// 現在の数値のドラム上での番号取得
	/// </summary>
	/// <returns>
	/// 現在の数値のドラム上での番号
	/// </returns>
	public int GetIndex()
	{
		// This is an index into the drum list, not the shown value; GetNumber turns it into the
		// value.
		return m_curNum;
	}

	/// <summary>
	/// 選択されている数値取得
	/// </summary>
	/// <returns>
	/// 現在の数値
	/// </returns>
	public int GetNumber()
	{
		return m_drumList[m_curNum];
	}

	/// <summary>
	/// 数値をセットする
	/// </summary>
	/// <param name="no">
	/// セットする数値のドラム上でのインデックス
	/// </param>
	public void SetNumber(int no)
	{
		m_swipeCtrl.ResetAcc();
		// No wrapping is done here, so callers pass an index already inside the list, as OnTouched
		// does with its modulo and wrap.
		m_curNum = no;
		SetDrum();
		UpdateRotDrum();
	}
	#endregion

	#region Public メソッド（MonoBehaviour）
	void Update()
	{
		if(!m_isInitialized)
		{
			return;
		}

		UpdateDrum();
	}
	#endregion

	#region Private メソッド
	/// <summary>
	/// ドラムの状態更新
	/// </summary>
	private void UpdateDrum()
	{
		// 加速度の取得
		float zAcc = m_swipeCtrl.GetAcc().y * m_speedScale;

		// 加速度制限
		if(zAcc > m_speedLimit)
		{
			// Clamped to plus or minus m_speedLimit: with scale 1 and limit 20, a swipe
			// acceleration of 30 moves the sprites 20 units this frame.
			zAcc = m_speedLimit;
		}
		else if(zAcc < -m_speedLimit)
		{
			zAcc = -m_speedLimit;
		}

		// 位置が揃った時、ドラムスクロールが停止するようにする
		if( -0.01f <= zAcc && zAcc <= 0.01f && !m_swipeCtrl.IsTouching() )
		{
			// Only while the drum has nearly stopped and is not held: each sprite moves toward its
			// own slot by m_moveSpeed per frame and is placed exactly on it once it would pass it.
			for(int i = 0; i < m_drumTransList.Count; i++)
			{
				// Slots are 48 apart with the middle sprite at rest: index 0 sits 96 above, index
				// 1 48 above, index 3 48 below and index 4 96 below.
				float nearPos = m_baseDrumPos.y + (i - 2) * -1 * DRUM_SIZE_Y;
				// 下に近づいてる場合
				if( m_drumTransList[i].transform.localPosition.y > nearPos - 0.01f )
				{
					m_drumTransList[i].transform.localPosition += new Vector3(0.0f,-1.0f,0.0f) * m_moveSpeed;
					if( m_drumTransList[i].transform.localPosition.y < nearPos )
					{
						m_drumTransList[i].transform.localPosition =
							new Vector3(m_drumTransList[i].transform.localPosition.x,
										nearPos,
							            m_drumTransList[i].transform.localPosition.z);
						// Reaching a slot drops the speed back to the default, ending the faster
						// return started by a tap.
						m_moveSpeed = DEFAULT_MOVE_SPEED;
					}
				}
				// 上に近づいてる場合
				else if( m_drumTransList[i].transform.localPosition.y < nearPos + 0.01f )
				{
					m_drumTransList[i].transform.localPosition += new Vector3(0.0f,1.0f,0.0f) * m_moveSpeed;
					if( m_drumTransList[i].transform.localPosition.y > nearPos )
					{
						m_drumTransList[i].transform.localPosition =
								new Vector3(m_drumTransList[i].transform.localPosition.x,
											nearPos,
								            m_drumTransList[i].transform.localPosition.z);
						m_moveSpeed = DEFAULT_MOVE_SPEED;
					}
				}
			}
		}
	
		// ドラムを動かす
		m_drumText1.transform.localPosition += new Vector3(0,1,0) * zAcc;
		m_drumText2.transform.localPosition += new Vector3(0,1,0) * zAcc;
		m_drumText3.transform.localPosition += new Vector3(0,1,0) * zAcc;
		m_drumText4.transform.localPosition += new Vector3(0,1,0) * zAcc;
		m_drumText5.transform.localPosition += new Vector3(0,1,0) * zAcc;

		// 数値が変わる
		if(m_drumText3.transform.localPosition.y > m_baseDrumPos.y + DRUM_SIZE_Y)
		{
			// 止まっているテキストを一周させる
			m_curNum -= (int)((m_drumText3.transform.localPosition.y - m_baseDrumPos.y) / DRUM_SIZE_Y);
			// 数字ループ処理
			while(m_curNum < 0)
			{
				// A crossing counts only beyond a full step of 48: at 50 above rest one whole step
				// is counted and the index drops by one; below zero it wraps, so with 10 entries
				// index 0 becomes 9.
				m_curNum = m_drumList.Count + m_curNum; 
			}

			// SE
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Select);

			// ドラム動かす
			m_drumText1.transform.localPosition += new Vector3(0,-1.0f,0) * DRUM_SIZE_Y;
			// Pulling every sprite back one step after the index change keeps the same values in
			// the same screen places, so the scroll looks continuous; SetDrum then rewrites the
			// texts for the new index.
			m_drumText2.transform.localPosition += new Vector3(0,-1.0f,0) * DRUM_SIZE_Y;
			m_drumText3.transform.localPosition += new Vector3(0,-1.0f,0) * DRUM_SIZE_Y;
			m_drumText4.transform.localPosition += new Vector3(0,-1.0f,0) * DRUM_SIZE_Y;
			m_drumText5.transform.localPosition += new Vector3(0,-1.0f,0) * DRUM_SIZE_Y;

			// テキストの中身更新
			SetDrum();
		}
		else if(m_drumText3.transform.localPosition.y < m_baseDrumPos.y - DRUM_SIZE_Y)
		{
			// 止まっているテキストを一周させる
			m_curNum += (int)((m_baseDrumPos.y - m_drumText3.transform.localPosition.y) / DRUM_SIZE_Y);
			// 数字ループ処理
			while(m_curNum >= m_drumList.Count)
			{
				// Wraps past the end: with 10 entries, index 9 moving down one step becomes 0.
				m_curNum -= m_drumList.Count;
			}

			// SE
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Select);

			// ドラム動かす
			m_drumText1.transform.localPosition += new Vector3(0,1.0f,0) * DRUM_SIZE_Y;
			m_drumText2.transform.localPosition += new Vector3(0,1.0f,0) * DRUM_SIZE_Y;
			m_drumText3.transform.localPosition += new Vector3(0,1.0f,0) * DRUM_SIZE_Y;
			m_drumText4.transform.localPosition += new Vector3(0,1.0f,0) * DRUM_SIZE_Y;
			m_drumText5.transform.localPosition += new Vector3(0,1.0f,0) * DRUM_SIZE_Y;

			// テキストの中身更新
			SetDrum();
		}

		// ドラムの回転更新
		UpdateRotDrum();
	}

	/// <summary>
	/// ドラムセット
	/// </summary>
	private void SetDrum()
	{
		// Neighbours wrap around the list: with 10 entries and index 0, the sprites from top to
		// bottom show entries 2, 1, 0, 9 and 8, so higher entries sit above the middle.
		int num1 = (m_curNum + 2) % m_drumList.Count;
		int num2 = (m_curNum + 1) % m_drumList.Count;
		int num3 = m_curNum;
		int num4 = ((m_curNum - 1) >= 0) ? m_curNum - 1 : m_drumList.Count - 1;
		int num5 = ((m_curNum - 2) >= 0) ? m_curNum - 2 : m_drumList.Count + (m_curNum - 2);
		
		// ドラムに数字セット
		m_drumText1.text = m_drumList[num1].ToString();
		m_drumText2.text = m_drumList[num2].ToString();
		m_drumText3.text = m_drumList[num3].ToString();
		m_drumText4.text = m_drumList[num4].ToString();
		m_drumText5.text = m_drumList[num5].ToString();
	}

	/// <summary>
	/// ドラムの回転度合い更新
	/// </summary>
	private void UpdateRotDrum()
	{
		List<exSpriteFont> sprites = new List<exSpriteFont>();
		sprites.Add(m_drumText1);
		sprites.Add(m_drumText2);
		sprites.Add(m_drumText3);
		sprites.Add(m_drumText4);
		sprites.Add(m_drumText5);

		// Within half a step (24) of rest a sprite faces straight ahead; between 24 and 72 it is
		// tilted about x in proportion, positive above and negative below; beyond 72 it is
		// disabled. At rest the sprites 48 away are tilted and the outer two are hidden.
		foreach(exSpriteFont s in sprites)
		{
			// 枠外なら非アクティブ
			if( s.transform.localPosition.y > m_baseDrumPos.y + DRUM_SIZE_Y * 0.5f ||
			    s.transform.localPosition.y < m_baseDrumPos.y - DRUM_SIZE_Y * 0.5f )
			{
				if( s.transform.localPosition.y > m_baseDrumPos.y + DRUM_SIZE_Y * 1.5f ||
				    s.transform.localPosition.y < m_baseDrumPos.y - DRUM_SIZE_Y * 1.5f )
				{
					s.enabled = false;
				}
				else
				{
					s.enabled = true;
					if( s.transform.localPosition.y > m_baseDrumPos.y )
					{
						// rat runs from 0 at half a step to 1 at one and a half steps: 48 above
						// rest gives (48 - 24) / 48 = 0.5, so 45 degrees.
						float rat = (s.transform.localPosition.y - (m_baseDrumPos.y + DRUM_SIZE_Y * 0.5f)) / DRUM_SIZE_Y;
						s.transform.localRotation = Quaternion.Euler(rat * 90,0,0);
					}
					else
					{
						float rat = ((m_baseDrumPos.y - DRUM_SIZE_Y * 0.5f) - s.transform.localPosition.y) / DRUM_SIZE_Y;
						s.transform.localRotation = Quaternion.Euler(rat * -90,0,0);
					}
				}
			}
			// 枠内なら
			else
			{
				s.transform.localRotation = Quaternion.Euler(0,0,0);
			}
		}
	}

	/// <summary>
	/// タッチ時処理
	/// </summary>
	/// <param name="pos"></param>
	private void OnTouched( Vector3 pos )
	{
		// A tap at least 48 above the drum's world position selects the next entry, one at least
		// 40 below selects the previous one, and taps in between do nothing.
		if( pos.y >= transform.position.y + DRUM_SIZE_Y )
		{
			// SE
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Select);

			// ドラム動かす
			m_drumText1.transform.localPosition += new Vector3(0,1.0f,0) * DRUM_SIZE_Y;
			m_drumText2.transform.localPosition += new Vector3(0,1.0f,0) * DRUM_SIZE_Y;
			m_drumText3.transform.localPosition += new Vector3(0,1.0f,0) * DRUM_SIZE_Y;
			m_drumText4.transform.localPosition += new Vector3(0,1.0f,0) * DRUM_SIZE_Y;
			m_drumText5.transform.localPosition += new Vector3(0,1.0f,0) * DRUM_SIZE_Y;

			// The sprites are lifted one step before the new index is set, so the new value starts
			// 48 above its slot; the faster return speed lets the snap in UpdateDrum slide it down
			// into place as a one-step scroll.
			SetNumber( (m_curNum + 1) % m_drumList.Count );
			m_moveSpeed = RETURN_MOVE_SPEED;
		}
		else if( pos.y <= transform.position.y - (DRUM_SIZE_Y - 8.0f) )
		{
			// SE
			EL_Singleton<SoundManager>.GetInstance().PlaySE(SoundManager.SE.Select);

			// ドラム動かす
			m_drumText1.transform.localPosition += new Vector3(0,-1.0f,0) * DRUM_SIZE_Y;
			m_drumText2.transform.localPosition += new Vector3(0,-1.0f,0) * DRUM_SIZE_Y;
			m_drumText3.transform.localPosition += new Vector3(0,-1.0f,0) * DRUM_SIZE_Y;
			m_drumText4.transform.localPosition += new Vector3(0,-1.0f,0) * DRUM_SIZE_Y;
			m_drumText5.transform.localPosition += new Vector3(0,-1.0f,0) * DRUM_SIZE_Y;

			// Steps back with wrapping: index 0 goes to the last entry.
			int num = (m_curNum <= 0) ? m_drumList.Count - 1 : m_curNum - 1;
			SetNumber( num );
			m_moveSpeed = RETURN_MOVE_SPEED;
		}
	}
	#endregion
	#endregion

	#region メンバ変数
	/// <summary>
	/// One step of the drum in local units; slot spacing, crossing distance and tilt ranges are all
	/// measured in it.
	/// </summary>
	private readonly float DRUM_SIZE_Y = 48.0f;				// ドラム回転間隔
	/// <summary>
	/// Snap speed per frame while settling onto slots.
	/// </summary>
	private readonly float DEFAULT_MOVE_SPEED = 4.0f;
	/// <summary>
	/// Faster snap speed set after a tap, cut back to the default once a sprite reaches its slot.
	/// </summary>
	private readonly float RETURN_MOVE_SPEED = 16.0f;

	private List<Transform> m_drumTransList = new List<Transform>();	// int表示用Transformリスト
	private bool m_isInitialized = false;				// 初期化フラグ
	private Vector3 m_baseDrumPos;						// 現在のドラムのpos

	private List<int> m_drumList;                       // ドラムリスト
	private int m_curNum;                               // 現在の数値

	private float m_moveSpeed;							// ドラム回転速度(タッチ時などに上げる)

	private float m_speedScale = 1.0f;					// ドラム回転速度係数
	private float m_speedLimit = 20.0f;					// ドラム回転速度
	#endregion

}
