using UnityEngine;

/// <summary>
/// UIカメラの表示範囲を端末の画面比に合わせる.
/// 基準サイズ ( BASE_WIDTH x BASE_HEIGHT ) が必ず収まるようにし、
/// 基準より横長の画面では左右にレターボックスを置く.
/// </summary>
[RequireComponent(typeof(Camera))]
public class ResizeCamera : MonoBehaviour
{
	// 基準の画面サイズ.
	private const float BASE_WIDTH = 640.0f;
	private const float BASE_HEIGHT = 960.0f;

	// 左右のレターボックス ( 基準サイズの外側を隠す ).
	[SerializeField]
	private GameObject m_letterBoxL = null;
	[SerializeField]
	private GameObject m_letterBoxR = null;

	private Camera m_camera;

	/// <summary>左のレターボックス ( 位置が表示領域の左端 ).</summary>
	public GameObject LetterBoxL { get { return m_letterBoxL; } }

	/// <summary>右のレターボックス ( 位置が表示領域の右端 ).</summary>
	public GameObject LetterBoxR { get { return m_letterBoxR; } }

	void Awake()
	{
		m_camera = GetComponent<Camera>();
		Resize();
	}

	/// <summary>
	/// 画面に映っている幅 ( ワールド座標 ).
	/// </summary>
	public float GetWidth()
	{
		return m_camera.orthographicSize * 2.0f * ((float)Screen.width / (float)Screen.height);
	}

	/// <summary>
	/// 画面に映っている高さ ( ワールド座標 ).
	/// </summary>
	public float GetHeight()
	{
		return m_camera.orthographicSize * 2.0f;
	}

	private void Resize()
	{
		float aspect = (float)Screen.width / (float)Screen.height;

		// 基準より縦長なら幅に合わせる、横長なら高さに合わせる.
		float height = BASE_HEIGHT;
		if (aspect < BASE_WIDTH / BASE_HEIGHT)
		{
			height = BASE_WIDTH / aspect;
		}
		m_camera.orthographicSize = height * 0.5f;

		SetLetterBoxPosition(m_letterBoxL, -BASE_WIDTH * 0.5f);
		SetLetterBoxPosition(m_letterBoxR, BASE_WIDTH * 0.5f);
	}

	private void SetLetterBoxPosition(GameObject letterBox, float x)
	{
		if (letterBox == null)
		{
			return;
		}
		Vector3 position = letterBox.transform.position;
		position.x = transform.position.x + x;
		letterBox.transform.position = position;
	}
}
