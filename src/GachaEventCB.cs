/*
 * Forwards an animation callback's board number by SendMessage to the configured object and method
 * name, doing nothing if either is unset.
 */
using UnityEngine;

/// <summary>
/// ガシャイベント動画再生用CB
/// </summary>
public class GachaEventCB : MonoBehaviour {
  // コールバック用実装クラス
  [SerializeField] private GameObject m_callBackClass;
  // ボード変更処理名
  [SerializeField] private string m_boardColorChange;

  /// <summary>
  /// ボードカラーを変化させる処理を呼び出す
  /// </summary>
  /// <param name="no">演出用ボード番号</param>
  public void OnBoardColorChange( int no )
  {
    if( m_callBackClass != null &&
        ! string.IsNullOrEmpty( m_boardColorChange ) )
    {
      m_callBackClass.SendMessage( m_boardColorChange, no );
    }
  }
}
