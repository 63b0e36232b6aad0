using UnityEngine;
using System.Collections;

/// <summary>
/// バックグラウンドカラーを操作するTweenUtil
/// </summary>
public class BGColorTweener : EL_Singleton<BGColorTweener>
{
    protected override void Initialize()
    {

    }

    private static readonly Color DEFAULT_MUL_COLOR = Color.white;
    private static readonly Color DEFAULT_ADD_COLOR = Color.black;
    
    private Color MulBGColor
    {
        get
        {
            if (!EL_Singleton<GameManager>.IsValid()) return DEFAULT_MUL_COLOR;
            return EL_Singleton<GameManager>.I.mulBGColor;
        }
        set
        {
            if(EL_Singleton<GameManager>.IsValid()) EL_Singleton<GameManager>.I.mulBGColor = value;
        }
    }

    public Color DefaultMulBGColor
    {
        get
        {
            if (!EL_Singleton<GameManager>.IsValid()) return DEFAULT_MUL_COLOR;
            return EL_Singleton<GameManager>.I.defaultMulBGColor;
        }
    }

    /// <summary>
	/// Gets or sets the add BG color.
	/// </summary>
	/// <value>The add BG color.</value>
	private Color AddBGColor
	{
		get
		{
			if (!EL_Singleton<GameManager>.IsValid()) return DEFAULT_ADD_COLOR;
			return EL_Singleton<GameManager>.I.addBGColor;
		}
		set
		{
			if(EL_Singleton<GameManager>.IsValid()) EL_Singleton<GameManager>.I.addBGColor = value;
		}
	}
	
	/// <summary>
	/// Gets the default add BG color.
	/// </summary>
	/// <value>The default add BG color.</value>
	public Color DefaultAddBGColor
	{
		get
		{
			if (!EL_Singleton<GameManager>.IsValid()) return DEFAULT_ADD_COLOR;
			return EL_Singleton<GameManager>.I.defaultAddBGColor;
		}
	}

    /// <summary>
    /// Tweenをクリアする
    /// </summary>
    public void ClearTween()
    {
        iTween[] OnChangeBgColorTween  = this.gameObject.GetComponents<iTween>();

        for (int i = 0, max = OnChangeBgColorTween.Length; i < max; i++)
        {
            Destroy(OnChangeBgColorTween[i]);
        }
    }

    /// <summary>
	/// MULのTweenを掛けます
	/// </summary>
	/// <param name="time">Time.</param>
	/// <param name="delay">Delay.</param>
	public void TweenMulBGColor (Color fromColor, Color toColor, float time, float delay)
	{
        Hashtable args = iTween.Hash(
            "from", fromColor,
					"to", toColor,
					"time", time,
					"delay", delay,
					"onupdate", "UpdateMulBGColor",
					"absoluteapply", true);
					
		iTween.ValueTo(this.gameObject, args);
	}
	
	/// <summary>
	/// デフォルトのカラーからのTweenを掛けます
	/// </summary>
	/// <param name="time">Time.</param>
	/// <param name="delay">Delay.</param>
	public void TweenMulBGColorFromDefault (Color toColor, float time, float delay)
	{
        TweenMulBGColor(this.DefaultMulBGColor, toColor, time, delay);
	}

    /// <summary>
	/// デフォルトのカラーに戻すTweenを掛けます
	/// </summary>
	/// <param name="time">Time.</param>
	/// <param name="delay">Delay.</param>
	public void TweenMulBGColorToDefault (Color fromColor,float time, float delay)
	{
        TweenMulBGColor(fromColor, this.DefaultMulBGColor, time, delay);
    }
	
	/// <summary>
	/// ADDのTweenを掛けます
	/// </summary>
	/// <param name="time">Time.</param>
	/// <param name="delay">Delay.</param>
	public void TweenAddBGColor (Color fromColor, Color toColor, float time, float delay)
	{
        Hashtable args = iTween.Hash(
					"from", fromColor,
					"to", toColor,
					"time", time,
					"delay", delay,
					"onupdate", "UpdateAddBGColor",
					"absoluteapply", true);
					
		iTween.ValueTo(this.gameObject, args);
	}
	
	/// <summary>
	/// デフォルトのカラーからのTweenを掛けます
	/// </summary>
	/// <param name="time">Time.</param>
	/// <param name="delay">Delay.</param>
	public void TweenAddBGColorFromDefault (Color toColor, float time, float delay)
	{
        TweenAddBGColor( DefaultAddBGColor, toColor, time, delay);
	}
	
	/// <summary>
	/// デフォルトのカラーに戻すTweenを掛けます
	/// </summary>
	/// <param name="time">Time.</param>
	/// <param name="delay">Delay.</param>
	public void TweenAddlBGColorToDefault (Color fromColor ,float time, float delay)
	{
        TweenAddBGColor(fromColor, this.DefaultAddBGColor, time, delay);
    }

	/// <summary>
	/// がっつりMulのカラーを更新する用
	/// </summary>
	/// <param name="col">Col.</param>
	private void UpdateMulBGColor(Color col)
	{
		this.MulBGColor = col;
	}

	/// <summary>
	/// がっつりAddのカラーを更新する用
	/// </summary>
	/// <param name="col">Col.</param>
	private void UpdateAddBGColor (Color col)
	{
		this.AddBGColor = col;
	}
}
