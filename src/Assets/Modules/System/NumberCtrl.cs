/*
 * A one-digit spinner for entering a number digit by digit. Initialize stores the digit position
 * and a change callback, then shows the starting value. The up and down handlers wrap within 0–9
 * and report the direction, new digit and position to the callback.
 */
using UnityEngine;

/// <summary>
/// 数字入力用のNumberCtrl.
/// </summary>
public class NumberCtrl : MonoBehaviour
{
    public enum PressRet
    {
        Up,         // 増加
        Down,       // 減少
    }

	[SerializeField] exSpriteFont m_numberObj = null;

	int m_number = 0;
    /// <summary>
    /// Receives the direction, the new digit and the m_figure passed to Initialize.
    /// </summary>
    System.Action<PressRet, int , int> m_onNumberChange = null;
    int m_figure = 0;

    public void Initialize(int curNum , int _figure, System.Action<PressRet, int,int> _onNumber)
    {
        m_figure = _figure;
        m_onNumberChange = _onNumber;

        UpdateNumber( curNum );
    }

	public void UpdateNumber(int num)
	{
		// Values above 10 are reduced modulo 10, e.g. 13 shows 3.
		if (num > 10) 
		{
			num = num % 10;
		}
		this.m_number = num;
		this.m_numberObj.text = this.m_number.ToString();
	}

	/// <summary>
	/// 数字の増加
	/// </summary>
	/// <param name="btn">Button.</param>
	private void OnNumberUp(EX2D_Button btn)
	{
		// 9 plus one wraps to 0.
		this.UpdateNumber (( m_number + 1)%10 );

        if (null != m_onNumberChange)
        {
            m_onNumberChange( PressRet.Up,m_number , m_figure);
        }
	}

	/// <summary>
	/// 数字を減らす
	/// </summary>
	/// <param name="btn">Button.</param>
	private void OnNumberDown(EX2D_Button btn)
	{
		int num = m_number - 1;
		// 0 minus one wraps to 9.
		if (num < 0)
		{
			num = 9;
		}
		this.UpdateNumber ( num % 10);

        if (null != m_onNumberChange)
        {
            m_onNumberChange( PressRet.Down,m_number, m_figure );
        }
	}
}
