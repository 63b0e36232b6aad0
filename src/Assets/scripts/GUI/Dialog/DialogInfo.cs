/*
 * Data holder handed to DialogBase.SetDialogInfo, which tells a dialog which layout to build and
 * what to show in it. Each constructor fills a subset of fields and sets Pattern. Every other
 * field keeps its default of null, false or zero. Constructors that chain to the basic
 * four-argument one start with Pattern BASIC and then overwrite it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogInfo {
	
	/// <summary>
	/// Selects the dialog layout; the constructor used decides it.
	/// </summary>
	public enum DialogPattern{
		BASIC,
		BATTLE_SKILL,
        MULTI_COL,
		DAILY_BONUS,
        ENEMY_DETIAL,
        PRECIOUS_CARD,
        SELECT_ENEMY_VIEW
    }

    /// <summary>
    /// デッキを分析する状態に応じて切り替えを行うための状態異常です.
    /// 何も設定されていない時は None状態になります.
    /// </summary>
    public enum AnalyzeAngryType {
        NONE    = 0,
        // 通常分析
        NORMAL  = 1,
        // 精密分析 (将来用)
        DETAIL  = 2,
    }
	
	/// <summary>ダイアログのタイプ</summary>
	public int			Type;
	
	/// <summary>上部テキスト</summary>
	public string		Header;
	
	/// <summary>メインテキスト</summary>
	public string		Text;

    /// <summary>
    /// 2カラムのパターン時に利用するテキストです.
    /// </summary>
    public string		TextBottom;

    /// <summary>
    /// 分析を行うか返さない
    /// </summary>
	public bool			canAnalyze;

    public bool         canAnalyzeCounter;

	/// <summary>
	/// 3カラム以上構成になっているか返さない
    /// </summary>
	public bool			canAnalyze3;

	/// <summary>
	/// Only the enemy-detail constructor sets this.
	/// </summary>
	public DeckManager.DeckAnalyzeState analyzeState;

    /// <summary>アイテム名</summary>
    public string		ItemName;

    /// <summary>アイテム値</summary>
    public int			ItemValue;

    /// <summary>
    /// Stays BASIC unless a constructor sets another pattern.
    /// </summary>
    public DialogPattern Pattern;

    /// <summary>
    /// true = skillNameText の上にある checkGraphics にinCスキルのspriteをくっつける処理. 
    /// fale = 分析 N->A にする処理.
    /// </summary>
    public bool         SetSKillIcon;

    /// <summary>
    /// 0 = N, 1= B+, 2 = B++.
    /// </summary>
    public int          SkillState;

    /// <summary>
    /// バトル時のスキル情報ダイアログのみで使用する.
    /// </summary>
    public Card         card;

	/// <summary>敵情報.</summary>
	public Enemy		enemy;

	/// <summary>
	/// WARNING:消しません.
	/// </summary>
	public bool			IsAdSS;

    /// <summary>
    /// スケールの調整をすることがあるので、
    /// Textの結果によって、ダイアログメッセージが出ることを防ぐためのFlag.
    /// </summary>
    public bool isScaleMode = false;
    
    /// <summary>
    /// 表示する画像情報フィールド.
    /// </summary>
    public Texture2D    imageTexture;
    
    public ItemCommon   rewardItem;    // デイリーボーナスで使用

    public List<GameObject>	  imgObj;	 //デイリーボーナスのイメージ表示
    
    public CardCellBase[] preciousCells;

	/// <summary>
	/// isScaleMode defaults to false, and every field not set here keeps its default.
	/// </summary>
	public DialogInfo(int _type, string _header, string _text, bool isScaleMode = false) {
        Pattern = DialogPattern.BASIC;
		Type	= _type;
		Header	= _header;
		Text	= _text;
        this.isScaleMode = isScaleMode;
    }

	public DialogInfo(int _type, string _text, Enemy _enemy, DeckManager.DeckAnalyzeState _analyzeState) {
		Pattern			= DialogPattern.ENEMY_DETIAL;
		Type			= _type;
        // The header is read from the enemy's param name, so a null _enemy makes this constructor
        // throw a NullReferenceException.
        Header          = _enemy.param.name;
		Text			= _text;
		enemy			= _enemy;
		analyzeState	= _analyzeState;
	}

	public DialogInfo(int _type, string _header, string _text, Card card, bool _EnableShowOwnHP) {
        Pattern = DialogPattern.BATTLE_SKILL;
        Type = _type;
        Header = _header;
        Text = _text;
        this.card = card;
		// The flag passed as _EnableShowOwnHP ends up in canAnalyze.
		canAnalyze = _EnableShowOwnHP;
    }

    /// <summary>
    /// Chains to the basic constructor, then switches Pattern to BATTLE_SKILL; card stays null and
    /// canAnalyze stays false.
    /// </summary>
    public DialogInfo(int _type, string _header, string _text, bool isAdSS, bool setSKillIcon)
        : this(_type, _header, _text, false)
    {
        Pattern = DialogPattern.BATTLE_SKILL;
        IsAdSS = isAdSS;
        SetSKillIcon = setSKillIcon;
    }
	
	/// <summary>
	/// Same as the previous overload, plus the card and the canAnalyze flag.
	/// </summary>
	public DialogInfo(int _type, string _header, string _text, bool isAdSS, bool setSKillIcon, Card card, bool _canAnalyze)
        : this(_type, _header, _text, false)
    {
        Pattern = DialogPattern.BATTLE_SKILL;
        IsAdSS = isAdSS;
        SetSKillIcon = setSKillIcon;
        this.card = card;
		canAnalyze = _canAnalyze;
	}

	/// <summary>
	/// The upper column goes into Text and the lower one into TextBottom; SkillState picks the
	/// N/B+/B++ marking.
	/// </summary>
	public DialogInfo(int _type, string _header, string _textUpper, string _textBottom, int skillState)
        : this(_type, _header, _textUpper, false)
    {
        Pattern = DialogPattern.MULTI_COL;
        TextBottom = _textBottom;
        SkillState = skillState;
    }

	/// <summary>
	/// Same two-column layout, with a card and the canAnalyze flag added.
	/// </summary>
	public DialogInfo(int _type, string _header, string _textUpper, string _textBottom, int skillState, Card card, bool _canAnalyze )
        : this(_type, _header, _textUpper, false)
    {
        Pattern = DialogPattern.MULTI_COL;
        TextBottom = _textBottom;
        SkillState = skillState;
        this.card = card;
        canAnalyze = _canAnalyze;
    }

    /// <summary>
    /// The argument order is value first, then name, the reverse of the field order.
    /// </summary>
    public DialogInfo(int _type, string _header, string _text, int _itemValue, string _itemName)
        : this(_type, _header, _text, false)
    {
        Pattern = DialogPattern.DAILY_BONUS;
        ItemName = _itemName;
        ItemValue = _itemValue;
    }
    
    /// <summary>
    /// Does not chain, so isScaleMode stays false; the cell array is stored as passed, not copied.
    /// </summary>
    public DialogInfo(int _type, string _header, string _text, CardCellBase[] _preciousCells) {
        Pattern = DialogPattern.PRECIOUS_CARD;
        Type = _type;
        Header = _header;
        Text = _text;
        preciousCells = _preciousCells;
    }

    /// <summary>
    /// Stays a BASIC pattern, with a texture attached for the dialog to display.
    /// </summary>
    public DialogInfo(int _type, string _header, string _text, Texture2D _imageTexture, bool isScaleMode=false) {
        Pattern = DialogPattern.BASIC;
        Type = _type;
        Header = _header;
        Text = _text;
        imageTexture = _imageTexture;
        this.isScaleMode = isScaleMode;
    }

    /// <summary>
    /// Uses the DAILY_BONUS pattern with a list of image objects instead of an item name and value.
    /// </summary>
    public DialogInfo(int _type, string _header, string _text, List<GameObject>_imageObj, bool isScaleMode=false) {
        Pattern = DialogPattern.DAILY_BONUS;
        Type = _type;
        Header = _header;
        Text = _text;
        imgObj = _imageObj;
        this.isScaleMode = isScaleMode;
    }
}
