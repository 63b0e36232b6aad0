using System;
using UnityEngine;

/// <summary>
/// 虫食い絵クイズの選択肢のボタン.
/// </summary>
public class BlankPictureQuizButton : MonoBehaviour
{
  [SerializeField]
  private GameObject m_picture = null;		// 切り出した絵

  [SerializeField]
  private exSprite m_frame = null;			// ボタンの枠

  [SerializeField]
  private GameObject m_pictureCover = null;	// 絵を暗くするカバー

  [SerializeField]
  private EX2D_Button m_button = null;

  private int m_buttonId;
  private BlankPictureQuizButtonData m_data;
  private Action<int> m_onPressed;

  public bool IsCorrect
  {
    get { return m_data != null && m_data.isCorrect; }
  }

  public void Initialize(int buttonId, BlankPictureQuizButtonData data, Action<int> onPressed)
  {
    m_buttonId = buttonId;
    m_data = data;
    m_onPressed = onPressed;

    Renderer pictureRenderer = m_picture.GetComponent<Renderer>();
    Utils.SetRendererMainTexture(pictureRenderer, data.texture, false);
    pictureRenderer.material.mainTextureOffset = new Vector2(data.rect.x, data.rect.y);
    pictureRenderer.material.mainTextureScale = new Vector2(data.rect.width, data.rect.height);

    m_button.CallBackClass = gameObject;
    m_button.MethodToInvoke = "OnPressed";
    SetPictureCoverActive(false);
    SetFrameAlpha(1f);
  }

  private void OnPressed()
  {
    if (m_onPressed != null)
    {
      m_onPressed(m_buttonId);
    }
  }

  public GameObject GetPictureObject()
  {
    return m_picture;
  }

  public void SetButtonColor(Color color)
  {
    color.a = m_frame.color.a;
    m_frame.color = color;
  }

  public void SetFrameAlpha(float alpha)
  {
    Color color = m_frame.color;
    color.a = alpha;
    m_frame.color = color;
  }

  public void SetButtonEnable(bool isEnable)
  {
    m_button.ButtonEnable = isEnable;
  }

  public void SetPictureCoverActive(bool isActive)
  {
    m_pictureCover.SetActive(isActive);
  }
}
