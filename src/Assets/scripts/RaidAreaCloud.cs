/*
 * Scrolls two cloud texture layers on the renderer's first material and slides a mask texture for
 * reveal and hide transitions. Start randomizes the main and sub offsets and records the mask's
 * starting offset. Update moves each layer by a fixed per-frame step scaled by TimeScale. MaskOut
 * and MaskIn run coroutines that move the mask along negative y, measured from the recorded
 * offset. Start must run before these methods, because it sets mat.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// レイドエリアのCloud.
/// </summary>
public class RaidAreaCloud : MonoBehaviour {

	// マテリアル.
	private Material mat;

	// タイムスケール.
	private float m_timeScale = 1f;
	public float TimeScale {
		get { return m_timeScale; }
		set { m_timeScale = value; }
	}

	/// <summary>
	/// Both mask routines measure from this base.
	/// </summary>
	private Vector2 m_orgMaskOffset = Vector2.zero;	// 開始前のオフセットを保存しておく

	//　動かす速度.
	private readonly Vector2 cloud1_slide = new Vector2(-0.00008f, -0.00008f);
	/// <summary>
	/// These steps are per frame, not per second. At TimeScale 1 the main layer moves 0.00008 per
	/// frame, so it needs about 12500 frames to travel one full unit.
	/// </summary>
	private readonly Vector2 cloud2_slide = new Vector2(-0.0002f, -0.0002f);

	private void Start() {
		MeshRenderer render = this.GetComponent<MeshRenderer>();

		//触る用のマテリアル.
		mat = render.materials[0];
		mat.SetTextureOffset("_MainTex", new Vector2(
			Random.Range(0f, 1f),
			Random.Range(0f, 1f)
		));
		mat.SetTextureOffset("_SubTex", new Vector2(
			Random.Range(0f, 1f),
			Random.Range(0f, 1f)
		));

		// mask offsetの保存.
		m_orgMaskOffset = mat.GetTextureOffset("_MaskTex");
	}

	// Update is called once per frame
	private void Update () {
		//オフセットの移動量.
		if(mat.HasProperty( "_MainTex" )) {
			Vector2 new_offset = mat.GetTextureOffset("_MainTex") + (cloud1_slide * m_timeScale);
			//一定の範囲内だったら原点に戻す..
			if(new_offset.x < -1) {
				// Adding 1 once the value drops below -1 keeps the offset near the range -1 to 0;
				// for example -1.00005 becomes -0.00005.
				new_offset.x = new_offset.x + 1;
			}
			if(new_offset.y < -1) {
				new_offset.y = new_offset.y + 1;
			}
			//マテリアルに適応
			mat.SetTextureOffset("_MainTex", new_offset);
		}

		if(mat.HasProperty( "_SubTex" )) {
			Vector2 new_offset = mat.GetTextureOffset("_SubTex") + (cloud2_slide * m_timeScale);
			//一定の範囲内だったら原点に戻す..
			if(new_offset.x < -1) {
				new_offset.x = new_offset.x + 1;
			}
			if(new_offset.y < -1) {
				new_offset.y = new_offset.y + 1;
			}
			//マテリアルに適応
			mat.SetTextureOffset("_SubTex", new_offset);
		}
	}

	/// <summary>
	/// マスクアウトさせます.
	/// </summary>
	/// <param name="sec">時間.</param>
	public void MaskOut(float sec) {
		if(mat.HasProperty( "_MaskTex" )) {
			StartCoroutine("MaskOutRoutine", sec);
		}
	}

	private IEnumerator MaskOutRoutine(float sec) {
		Vector2 maskOutDir = new Vector2(0f, -1f);	// マスクアウトの方向
		float t = 0;
		Vector2 newPos = m_orgMaskOffset;
		while(t < sec) {
			// 常に增加する推移
			newPos = m_orgMaskOffset + ( (1f - Mathf.Pow(1f - (t / sec), 2f)) * maskOutDir);
			mat.SetTextureOffset("_MaskTex", newPos);

			t += Time.deltaTime;
			yield return 0;
		}
	}

	/// <summary>
	/// マスクインさせます.
	/// </summary>
	/// <param name="sec">時間.</param>
	public void MaskIn(float sec) {
		if(mat.HasProperty( "_MaskTex" )) {
			StartCoroutine("MaskInRoutine", sec);
		}
	}

	private IEnumerator MaskInRoutine(float sec) {
		Vector2 maskInDir = new Vector2(0f, -1f);	// マスクイン時の方向
		float t = 0;
		Vector2 newPos = m_orgMaskOffset;
		while(t < sec) {
			// 常に增加する推移
			newPos = m_orgMaskOffset + ( Mathf.Pow(1f - (t / sec), 2f) * maskInDir);
			mat.SetTextureOffset("_MaskTex", newPos);
			
			t += Time.deltaTime;
			yield return 0;
		}
		mat.SetTextureOffset("_MaskTex", m_orgMaskOffset);
	}
}
