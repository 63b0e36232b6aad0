using UnityEngine;

/// <summary>
/// 虫食い絵クイズの選択肢: 絵のどこを切り出したか、それが正解か.
/// </summary>
public class BlankPictureQuizButtonData
{
  public Texture2D texture;
  public Rect rect;		// 絵のなかの切り出し範囲(0~1)
  public bool isCorrect;

  public BlankPictureQuizButtonData(Texture2D texture, Rect rect, bool isCorrect)
  {
    this.texture = texture;
    this.rect = rect;
    this.isCorrect = isCorrect;
  }
}
