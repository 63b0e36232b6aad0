/*
 * One selectable answer in a login quiz. It shows the answer text, keeps the answer info with its
 * id and correctness flag, and reports when it is picked. OnDecide raycasts from the UI camera and
 * calls OnSelected only when this object's collider is hit. OnSelected passes the answer to
 * LoginQuizController if one is valid, and otherwise to WizQuizManager. After judging, ShowResult
 * pops a circle or cross mark over the answer.
 */
using UnityEngine;

public class LoginQuizAnswer : MonoBehaviour
{
	[SerializeField]
	private SysFontText label = null;

	[SerializeField]
	private exSprite background = null;

	[SerializeField]
	private SysFontText ratio = null;

	/// <summary>
	/// クイズの回答の情報
	/// </summary>
	private LoginQuizData.AnswerInfo m_answerInfo = default(LoginQuizData.AnswerInfo);

	/// <summary>
	/// 選択されたクイズの回答に対してisCorrectのフラグを返します。
	/// </summary>
	/// <returns>The correct.</returns>
	public bool IsCorrect
	{
		get{return m_answerInfo.isCorrect;}
	}
	/// <summary>
	/// 選択されているか
	/// </summary>
	public bool IsSelect{ get; private set; }

	/// <summary>
	/// 非表示にされているか
	/// </summary>
	public bool IsHide{ get; set; }

	/// <summary>
	/// クイズの答えを判定する時のIDです。
	/// </summary>
	public int SelectID
	{
		get{return m_answerInfo.id;}
	}

	/// <summary>
	/// クイズの回答の情報
	/// </summary>
	/// <value>The answer info.</value>
	public LoginQuizData.AnswerInfo AnswerInfo{ get { return m_answerInfo; } }

	/// <summary>
	/// 初期化処理
	/// </summary>
	/// <param name="answerInfo">Answer info.</param>
	public void Initialize(LoginQuizData.AnswerInfo answerInfo)
	{
		// Resets the flags so a reused answer object starts out unselected and not hidden.
		IsSelect = false;
		IsHide = false;

		m_answerInfo = answerInfo;
		SetText(m_answerInfo.text);

		if( ratio != null )
		{
			// The ratio text is set now but stays hidden until SetRatioActive(true); answers with
			// no ratio label skip this step.
			ratio.Text = answerInfo.ratio;
			ratio.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// クイズの回答のテキストの設定
	/// </summary>
	/// <param name="text">Text.</param>
	public void SetText(string text)
	{		
		label.Text = text;
		label.UpdateText();
	}
	/// <summary>
	/// テキストの表示
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	public void SetTextActive(bool active)
	{
		label.gameObject.SetActive(active);
	}
	/// <summary>
	/// 回答率の値を表示
	/// </summary>
	/// <param name="flag">If set to <c>true</c> active.</param>
	public void SetRatioActive(bool flag)
	{
		if( ratio != null )
		{
			ratio.gameObject.SetActive(flag);
		}
	}

	/// <summary>
	/// クイズの答えが決定されたときに呼ばれます
	/// </summary>
	/// <param name="pos">Position.</param>
	public void OnDecide(Vector3 pos)
	{
		// The position is projected to screen space and then cast back as a ray from the UI
		// camera, so it must be a world position that camera can see.
		Vector3 screenPos = GameManager.GetInstance().UICamera.WorldToScreenPoint (pos);
		Ray ray = GameManager.GetInstance().UICamera.ScreenPointToRay (screenPos);

		RaycastHit hitObj;

		// Only the nearest hit within 1000 units counts; if another collider is in front, this
		// answer is not selected.
		if (Physics.Raycast (ray , out hitObj,1000f) && this.gameObject == hitObj.collider.gameObject) {
			OnSelected ();
		}
	}

	/// <summary>
	/// クイズの決定ボタンが押されたときに呼ばれます
	/// </summary>
	public void OnSelected()
	{
		// IsSelect is set even when neither controller is valid to receive the decision.
		IsSelect = true;
		if(LoginQuizController.IsValid())
		{
			LoginQuizController.GetInstance().RecieveDecide(this);
		}
		else if(WizQuizManager.IsValid())
		{
			WizQuizManager.GetInstance().OnRecieveDecide(this);
		}
	}

	/// <summary>
	/// 結果を表示します
	/// </summary>
	public void ShowResult()
	{
		if(IsCorrect)
		{
            CreateMaruPanel(transform, 0f);
        }
		else
		{
            CreateBatuPanel(transform, 0f);
            // Wrong answers also get their background set to a mid grey.
            background.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }
	}

	/// <summary>
	/// 不正解の時に表示される答えのマークを表示
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="delay">Delay.</param>
	private void CreateBatuPanel(Transform parent,float delay)
	{
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/sprBatu"));
		obj.transform.parent = parent;
		obj.transform.localPosition = new Vector3(-132.0f, 3.5f, -10.0f);
		obj.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		// The mark grows from zero to full size over 0.5 s with an overshoot. Starting 1 s after
		// the delay, it shrinks back to zero over 0.5 s, so with delay 0 it is gone by 1.5 s.
		iTween.ScaleTo(obj.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "z", 1.0f, "time", 0.5f, "delay", delay, "easetype", iTween.EaseType.easeOutBack));
		iTween.ScaleTo(obj.gameObject, iTween.Hash("x", 0.0f, "y", 0.0f, "z", 0.0f, "time", 0.5f, "delay", 1.0f + delay, "easetype", iTween.EaseType.easeInBack));
	}

	/// <summary>
	/// 正解の時に表示される答えのマークを表示
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="delay">Delay.</param>
	private void CreateMaruPanel(Transform parent, float delay )
	{
		// Same fixed offset and pop-in and shrink timing as CreateBatuPanel, using the sprMaru
		// prefab.
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Battle/sprMaru"));
		obj.transform.parent = parent;
		obj.transform.localPosition = new Vector3(-132.0f, 3.5f, -10.0f);
		obj.transform.localScale = new Vector3(0.0f, 0.0f, 0.0f);
		iTween.ScaleTo(obj.gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "z", 1.0f, "time", 0.5f, "delay", delay, "easetype", iTween.EaseType.easeOutBack));
		iTween.ScaleTo(obj.gameObject, iTween.Hash("x", 0.0f, "y", 0.0f, "z", 0.0f, "time", 0.5f, "delay", 1.0f + delay, "easetype", iTween.EaseType.easeInBack));
	}

	public void Hide()
	{
		// Keeps IsHide in line with the active state; setting IsHide directly does not change
		// visibility.
		gameObject.SetActive (false);
		IsHide = true;
	}

	public void Show()
	{
		gameObject.SetActive (true);
		IsHide = false;
	}
}
