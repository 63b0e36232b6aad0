/*
 * Turns a byte buffer of AI script source into a flat list of tokens. Initialize stores the
 * buffer, fills the byte class table and runs CreateTokenList, which calls AnalyzeNextToken until
 * an Eof token appears and fails on the first Null token or exception. AnalyzeNextToken first
 * skips whitespace and comments. It then scans an identifier, decimal number, single-quoted
 * character constant, double-quoted string or symbol, reading from the shared cursor
 * m_currentPoint; identifiers are checked against system constants before the keyword table.
 * Double-quoted strings are handed to the compiler, which returns an index, and the finished list
 * is walked from its first token with GetCurrentToken, ForwardToken and
 * ForwardTokenWithCheckTokenID.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public partial class AIScriptTokenizer
{
	/// <summary>
	/// Any index at or below this value passed to IsEndPoint or GetCurrentValue means "use
	/// m_currentPoint"; it is also the cursor's value until Initialize sets it to 0.
	/// </summary>
	public const int INVALID_POINT	= -1;		// 無効な座標

	/// <summary>
	/// Size of the character class table; m_charTypeList is indexed directly by a byte value, so
	/// 256 entries cover every value 0–255 read from the buffer.
	/// </summary>
	public const int TEXT_MAX				= 256;
	public const int WORD_MAX				= 128;
	/// <summary>
	/// Maximum identifier length in bytes; a 33rd letter or digit aborts the token, leaving it Null
	/// so CreateTokenList fails.
	/// </summary>
	public const int LETTER_MAX				= 32;
	public const int STRING_CONST_MAX		= 256;

	/// <summary>
	/// Receives every double-quoted string through AllocateConstString; the returned index becomes
	/// the String token's value.
	/// </summary>
	private AIScriptCompiler m_compiler;												// コンパイラ

	/// <summary>
	/// Every token produced, in source order, including the final Eof token; a token's position in
	/// this list is what ForwardToken uses to step.
	/// </summary>
	private List<AIScriptToken> m_tokenList				= new List<AIScriptToken>();	// トークンのリスト
	/// <summary>
	/// Token cursor: reset to the first token by each AnalyzeNextToken call, then moved by
	/// ForwardToken.
	/// </summary>
	private AIScriptToken m_currentToken;												// 今のトークン
	/// <summary>
	/// Maps each byte value to its class: Letter, Digit, a single-character symbol id, or Others.
	/// </summary>
	private TOKENID[] m_charTypeList					= new TOKENID[TEXT_MAX];		// 文字の種類

	private int m_char;																	// 今の文字
	/// <summary>
	/// Opening quote byte while the cursor is inside a quoted literal, 0 otherwise; while it is
	/// nonzero GetNextChar does not look for comments.
	/// </summary>
	private int m_literal;																// リテラル
	/// <summary>
	/// Byte offset into m_analyzeBuffer of the byte being examined.
	/// </summary>
	private int m_currentPoint							= INVALID_POINT;				// 今の座標
	private byte[] m_analyzeBuffer;														// 解析データ
	/// <summary>
	/// Buffer length; any offset at or past it counts as the end.
	/// </summary>
	private int m_endPoint;																// 終りの座標
	/// <summary>
	/// 1-based line counter, incremented when a newline is passed and stamped on each token.
	/// </summary>
	private int m_currentAnalyzeLine					= 1;							// 解析行数

	/// <summary>
	/// 解析キーワード
	/// </summary>
	private KEYWORD_INFO[] TBL_KEYWORD_LIST = new KEYWORD_INFO[] {
		new KEYWORD_INFO( "(",						TOKENID.ParenL ),
		new KEYWORD_INFO( ")",						TOKENID.ParenR ),
		new KEYWORD_INFO( "{",						TOKENID.BraceL ),
		new KEYWORD_INFO( "}",						TOKENID.BraceR ),
		new KEYWORD_INFO( "[",						TOKENID.BracketL ),
		new KEYWORD_INFO( "]",						TOKENID.BracketR ),

		new KEYWORD_INFO( "+",						TOKENID.Plus ),
		new KEYWORD_INFO( "-",						TOKENID.Minus ),
		new KEYWORD_INFO( "*",						TOKENID.Multi ),
		new KEYWORD_INFO( "/",						TOKENID.Divide ),
		new KEYWORD_INFO( "%",						TOKENID.Mod ),
		new KEYWORD_INFO( "!",						TOKENID.Not ),
		new KEYWORD_INFO( "&",						TOKENID.And),
		new KEYWORD_INFO( "|",						TOKENID.Or),
		new KEYWORD_INFO( "^",						TOKENID.Xor ),

		new KEYWORD_INFO( "++",						TOKENID.Increment ),
		new KEYWORD_INFO( "--",						TOKENID.Decrement ),
		new KEYWORD_INFO( "==",						TOKENID.Equal ),
		new KEYWORD_INFO( "!=",						TOKENID.NotEqual ),
		new KEYWORD_INFO( "<",						TOKENID.Less ),
		new KEYWORD_INFO( "<=",						TOKENID.LessEqual ),
		new KEYWORD_INFO( ">",						TOKENID.Great ),
		new KEYWORD_INFO( ">=",						TOKENID.GreatEqual ),
		new KEYWORD_INFO( "&&",						TOKENID.AndAnd ),
		new KEYWORD_INFO( "||",						TOKENID.OrOr ),

		new KEYWORD_INFO( "=",						TOKENID.Assign ),
		new KEYWORD_INFO( "#",						TOKENID.Sharp ),
		new KEYWORD_INFO( ":",						TOKENID.Colon ),
		new KEYWORD_INFO( ";",						TOKENID.Semicolon ),
		new KEYWORD_INFO( ",",						TOKENID.Comma ),

		new KEYWORD_INFO( "\\",						TOKENID.Yen ),
		new KEYWORD_INFO( "'",						TOKENID.SingleQuo ),
		new KEYWORD_INFO( "\"",						TOKENID.DoubleQuo ),

		// 命令
		new KEYWORD_INFO( "void",					TOKENID.Void ),
		new KEYWORD_INFO( "int",					TOKENID.Int ),
		new KEYWORD_INFO( "if",						TOKENID.If ),
		new KEYWORD_INFO( "else",					TOKENID.Else ),
		new KEYWORD_INFO( "for",					TOKENID.For ),
		new KEYWORD_INFO( "while",					TOKENID.While ),
		new KEYWORD_INFO( "switch",					TOKENID.Switch ),
		new KEYWORD_INFO( "case",					TOKENID.Case ),
		new KEYWORD_INFO( "default",				TOKENID.Default ),
		new KEYWORD_INFO( "break",					TOKENID.Break ),
		new KEYWORD_INFO( "continue",				TOKENID.Continue ),
		new KEYWORD_INFO( "return",					TOKENID.Return ),

		new KEYWORD_INFO( "log",					TOKENID.Log ),
		new KEYWORD_INFO( "random",					TOKENID.Random ),
		new KEYWORD_INFO( "exit",					TOKENID.Exit ),

		// Emによる自分自身の情報取得
		new KEYWORD_INFO( "emGetHp",				TOKENID.EnemyGetHp ),
		new KEYWORD_INFO( "emGetTurn",				TOKENID.EnemyGetTurn ),
		new KEYWORD_INFO( "emStunState",			TOKENID.EnemyStunState ),
		new KEYWORD_INFO( "emAngryState",			TOKENID.EnemyAngryState ),

		// Emによるアニメーション開始
		new KEYWORD_INFO( "emPlayMotion",			TOKENID.EnemyPlayMotion ),

		// Emによる攻撃発行
		new KEYWORD_INFO( "emAttack",				TOKENID.EnemyAttack ),
		new KEYWORD_INFO( "emAllAttack",			TOKENID.EnemyAttackAll ),
		new KEYWORD_INFO( "emMultiAttack",			TOKENID.EnemyAttackMulti ),
		new KEYWORD_INFO( "emChangeAttr",			TOKENID.EnemyChangeAttr ),
		new KEYWORD_INFO( "emAngry",				TOKENID.EnemyAngry ),
		new KEYWORD_INFO( "emSkill",				TOKENID.EnemySkill ),
		new KEYWORD_INFO( "emSetTurn",				TOKENID.EnemySetTurn ),
		new KEYWORD_INFO( "emGetMaxHp",				TOKENID.EnemyGetMaxHp ),
		new KEYWORD_INFO( "emCheckBuff",			TOKENID.EnemyCheckBuff ),
		new KEYWORD_INFO( "emSetAtk",				TOKENID.EnemySetAtk ),
		new KEYWORD_INFO( "emGetAtk",				TOKENID.EnemyGetAtk ),
		new KEYWORD_INFO( "emSetStunValue",			TOKENID.EnemySetStunValue ),
		new KEYWORD_INFO( "emGetStunValue",			TOKENID.EnemyGetStunValue ),
		new KEYWORD_INFO( "emGetAttr",				TOKENID.EnemyGetAttr ),
		new KEYWORD_INFO( "emSummonAttack",			TOKENID.EnemySummonAttack ),
		new KEYWORD_INFO( "emGetPartsHp",			TOKENID.EnemyGetPartsHp ),		// 部位HPの取得

		new KEYWORD_INFO( "emSetMotionName",		TOKENID.EnemySetMotionName ),

		new KEYWORD_INFO( "emSetMaterialPropertyColor",			TOKENID.EnemySetMaterialPropertyColor ),
		new KEYWORD_INFO( "emSetMaterialPropertyAddColor",		TOKENID.EnemySetMaterialPropertyAddColor ),
		new KEYWORD_INFO( "emSetMaterialPropertyMulColor",		TOKENID.EnemySetMaterialPropertyMulColor ),
		new KEYWORD_INFO( "emSetMaterialPropertyMatcap",		TOKENID.EnemySetMaterialPropertyMatcap ),
		new KEYWORD_INFO( "emSetMaterialPropertyFastRim",		TOKENID.EnemySetMaterialPropertyFastRim ),
		new KEYWORD_INFO( "emSetMaterialPropertyFlash",			TOKENID.EnemySetMaterialPropertyFlash ),
		new KEYWORD_INFO( "emSetRepopID",						TOKENID.EnemySetRepopID ),
		new KEYWORD_INFO( "emCheckContainsPredationEmID",		TOKENID.EnemyCheckContainsPredationEnemyID ),
		new KEYWORD_INFO( "emClearPredationEmIDList",			TOKENID.EnemyClearPredationEnemyIDList ),

		new KEYWORD_INFO( "emSkillNoReturnIdleMotion",			TOKENID.EnemySkillNoReturnIdleMotion ),

		new KEYWORD_INFO( "emSetSelfBuff",					TOKENID.EnemySetSelfBuff ),
		new KEYWORD_INFO( "emRemoveSelfBuff",				TOKENID.EnemyRemoveSelfBuff ),
		new KEYWORD_INFO( "emCheckSelfBuff",				TOKENID.EnemyCheckSelfBuff ),

		// Emによる他Emの取得
		new KEYWORD_INFO( "otherEmStunState",		TOKENID.EnemyOtherStunState ),
		new KEYWORD_INFO( "otherEmGetHp",			TOKENID.EnemyGetOtherHp ),
		new KEYWORD_INFO( "otherEmGetGlobalParam",	TOKENID.EnemyGetOtherGlobalParam ),
		new KEYWORD_INFO( "otherEmDeadState",		TOKENID.EnemyOtherDeadState ),		// EM死亡状態取得

		new KEYWORD_INFO( "checkChargeSkill",		TOKENID.CheckChargeSkill ),

		new KEYWORD_INFO( "checkLastSelectedQuizGenre",		TOKENID.PlayerCheckLastSelectQuizGenre ),
		new KEYWORD_INFO( "checkLastCorrectMemberNum",	TOKENID.PlayerCheckLastCorrectMemberNum ),
		new KEYWORD_INFO( "checkMemberNumLowerHpRatio",		TOKENID.PlayerCheckMemberNumLowerHpRatio ),

		new KEYWORD_INFO( "checkCardNumDead",		TOKENID.PlayerCheckCardNumDead ),
		new KEYWORD_INFO( "emSetStunMagnification",	TOKENID.EnemySetStunMagnification ),
		new KEYWORD_INFO( "emAnsDmgLocatorSpecificQuiz",		TOKENID.EnemySetAnswerDamageLocatorSpecificQuiz ),

		new KEYWORD_INFO( "emAddDamageSelf",					TOKENID.EnemyAddDamageSelf ),

		new KEYWORD_INFO( "uiShowTopInfo",			TOKENID.UIShowTopInfo ),

		// UIの通知ウィンドウを任意のNPCで表示する
		new KEYWORD_INFO( "uiShowNpcWindow",			TOKENID.UIShowNpcWindow ),

		// UIの通知NPCウインドウを変更可能にする
		new KEYWORD_INFO( "uiShowChangeableNpcWindow",			TOKENID.UIShowChangeableNpcWindow ),
		new KEYWORD_INFO( "efAngry",							TOKENID.EffectAngry ),
		new KEYWORD_INFO( "efDelete",							TOKENID.EffectDelete ),

		new KEYWORD_INFO( "efCreateUniqueEffect",				TOKENID.EffectCreateUniqueEffect ),

		new KEYWORD_INFO( "plCheckUsedSpSkill",					TOKENID.PlayerCheckUsedSpSkill ),
		new KEYWORD_INFO( "plCheckUsedSpSkillOneShot",			TOKENID.PlayerCheckUsedSpSkillOneShot ),			// 緊急依頼発動チェック
		new KEYWORD_INFO( "plCheckAlive",						TOKENID.PlayerCheckAlive ),

		new KEYWORD_INFO( "btfGetCurrentMap",					TOKENID.GetCurrentBattleMap ),

		new KEYWORD_INFO( "mnShowText",							TOKENID.MenuShowText ),

		new KEYWORD_INFO( "camSetMotionName",					TOKENID.CameraSetMotionName ),

		new KEYWORD_INFO( "glWait",								TOKENID.Wait ),
		new KEYWORD_INFO( "bgmPlay", 							TOKENID.BgmPlay ),
		new KEYWORD_INFO( "bgmStop", 							TOKENID.BgmStop ),

		new KEYWORD_INFO( "bgmPlayWithIntro",					TOKENID.BgmPlayWithIntro ),			// 戦闘スクリプトからのBGM再生

		new KEYWORD_INFO( "bgmPlaySE",							TOKENID.BgmPlaySE ),    // 戦闘スクリプトからのSE再生

		// クイズデータの入れ替え
		new KEYWORD_INFO( "qzChgCharaStart",					TOKENID.QuizChgCharaStart ),		// クイズデータの受け渡し開始

		// クイズ結果の回答数、回答表示時間の設定
		new KEYWORD_INFO( "qzMultiAnswerStart",					TOKENID.QuizMultiAnswerStart ),		// クイズ結果が複数の場合の再設定

		new KEYWORD_INFO( "qzChgCharaSetParamCorrect",			TOKENID.QuizChgCharaSetParamCorrect ),		// 正解キャラの設定
		new KEYWORD_INFO( "qzChgCharaSetParamIncorrect",		TOKENID.QuizChgCharaSetParamIncorrect ),	// 不正解キャラの設定
		new KEYWORD_INFO( "qzChgCharaNumQuestion",				TOKENID.QuizChgCharaNumQuestion ),			// 出題数の設定
		new KEYWORD_INFO( "qzChgCharaSetupEffect",				TOKENID.QuizChgCharaSetupEffect ),			// クイズデータの入れ替え反映

		new KEYWORD_INFO( "changeBattleMap", 					TOKENID.ChangeBattleMap ),
		new KEYWORD_INFO( "qzEnebleQteAfterIdleAnim",			TOKENID.EnableQteAfterIdleMotion ),
		new KEYWORD_INFO( "qteOtherEnemySetStart",				TOKENID.QteOtherEnemySetStart ),
		new KEYWORD_INFO( "qteOtherEnemySetParamCorrect",		TOKENID.QteOtherEnemySetParamCorrect ),
		new KEYWORD_INFO( "qteOtherEnemySetParamInCorrect",		TOKENID.QteOtherEnemySetParamInCorrect ),
		new KEYWORD_INFO( "setDeathAnimationRate",				TOKENID.SetDeathAnimationRate ),
		new KEYWORD_INFO( "getEnemyPreemptiveAttackFlag",		TOKENID.GetEnemyPreemptiveAttackFlag ),
		new KEYWORD_INFO( "emDeactivateOtherEnemy",				TOKENID.EnemyDeactivateOtherEnemy ),

		new KEYWORD_INFO( "emAttachEnemyObject",				TOKENID.EnemyAttachEnemyObject ),

		// 他のエネミーアニメーション開始
		new KEYWORD_INFO( "emPlayMotionOther",			TOKENID.EnemyPlayMotionOther ),

		new KEYWORD_INFO( "qzYesNoStart",						TOKENID.QuizYesNoStart ),
		new KEYWORD_INFO( "qzYesNoSetup",						TOKENID.QuizYesNoSetup ),
		new KEYWORD_INFO( "qzYesNoCorrectSetup",				TOKENID.QuizYesNoCorrectSetup ),
		new KEYWORD_INFO( "qzBrainStart",						TOKENID.QuizBrainStart ),
		new KEYWORD_INFO( "qzChgCharaSingleAttackIncorrect",	TOKENID.QuizChgCharaSetParamIncorrectSingleTarget ),		// 任意対象への攻撃
		new KEYWORD_INFO( "qzSetQteAnswerLoopAnimation",		TOKENID.QuizSetQteAnswerLoopAnimation ),
		new KEYWORD_INFO( "qzBrainAnswerIsHkt",					TOKENID.QuizBrainAnswerIsHtk ),

		new KEYWORD_INFO( "qzMemoryStart",						TOKENID.QuizMemoryStart ),
		new KEYWORD_INFO( "qzMemoryAdd",						TOKENID.QuizMemoryAdd ),
		new KEYWORD_INFO( "qzMemoryLoopMotionAdd",				TOKENID.QuizMemoryLoopMotionAdd ),
		new KEYWORD_INFO( "qzMemoryConnectCorrectLoopMotion",	TOKENID.QuizMemoryCorrectConnectLoopMotion ),
		// 結果ウィンドウを非表示にする
		new KEYWORD_INFO( "qzHideAnswerWindowResult",		TOKENID.QuizHideAnswerWindowResultMotion ),
		new KEYWORD_INFO( "qzHideDeckAfterQte",		TOKENID.QuizHideDeckAfterQte ),
		// クイズチェンジ　Paneldataの上書き
		new KEYWORD_INFO( "qzOverrideSpotPicturePanel",		TOKENID.QuizOverrideSpotPicturePanel ),
		// ゲームオーバー時のリザルトを切り替える
		new KEYWORD_INFO( "changeGameOver",						TOKENID.ChangeGameOver ),
		// 支援キャラ行動
		// HP回復
		new KEYWORD_INFO( "sptRecover",							TOKENID.SupportPlayerRecover ),
		// 蘇生
		new KEYWORD_INFO( "sptResurrection",					TOKENID.SupportPlayerResurrection ),
		// 蘇生（ガード状態）
		new KEYWORD_INFO( "sptResurrectionGuard",				TOKENID.SupportPlayerResurrectionGuard ),
		// チェインゲージ変化
		new KEYWORD_INFO( "sptAddChain",						TOKENID.SupportPlayerAddChain ),

		// Null
		new KEYWORD_INFO( "NULL",							TOKENID.Null ),
	};

	/// <summary>
	/// スキルID
	/// </summary>
	public string[] SKILLID_LIST = new string[]
	{
		"SKILL1",
		"SKILL2",
		"SKILL3",
		"SKILL4",
		"SKILL5",
		"SKILL6",
		"SKILL7",
		"SKILL8",
		"SKILL9",
		"SKILL10",
		"SKILL11",
		"SKILL12",
		"SKILL13",
		"SKILL14",
		"SKILL15",
		"SKILL16",
		"SKILL17",
		"SKILL18",
		"SKILL19",
		"SKILL20",
	};
}

/// <summary>
/// トークン
/// </summary>
public class AIScriptToken
{
	private AIScriptToken m_nextToken;		// 次のトークン

	/// <summary>
	/// Set by AnalyzeNextToken; Null marks a token that failed and stops CreateTokenList.
	/// </summary>
	private TOKENID m_id;					// トークンのID
	private string m_text;					// トークンの文字列
	/// <summary>
	/// Meaning depends on the ID: the value of a decimal number, the first character code of a
	/// single-quoted constant, the compiler's string index for String, or the resolved value of a
	/// system constant name.
	/// </summary>
	private int m_constValue;				// トークンが数値の場合の値
	/// <summary>
	/// Position in the tokenizer's list; ForwardToken adds one to it to find the next token.
	/// </summary>
	private int m_tokenIndex;				// トークンのインデックス
	/// <summary>
	/// Line counter value at the moment the token finished being read.
	/// </summary>
	private int m_lineNo;					// ファイル内の行番号

	// 初期化
	public	AIScriptToken()
	{
		// Others is only a default; AnalyzeNextToken replaces it with Null right after
		// construction.
		m_id			= TOKENID.Others;
		m_constValue	= 0;
		m_text			= null;
		m_tokenIndex	= 0;
		m_lineNo		= 0;
	}

	// トークンIDのインデックス値を設定
	public void SetTokenIndex( int index )
	{
		m_tokenIndex = index;
	}

	// トークンIDのインデックス値を取得
	public int GetTokenIndex()
	{
		return m_tokenIndex;
	}

	// トークンIDを設定
	public void SetTokenID( TOKENID id )
	{
		m_id = id;
	}

	// トークンIDを取得
	public TOKENID GetTokenID()
	{
		return m_id;
	}

	// テキストを設定
	public void SetText( string text )
	{
		m_text = text;
	}

	// テキストを取得
	public string GetText()
	{
		return m_text;
	}

	// 定数を設定
	public void SetConstValue( int val )
	{
		m_constValue = val;
	}

	// 定数を取得
	public int GetConstValue()
	{
		return m_constValue;
	}

	// 行番号を設定
	public void SetLineNo( int no )
	{
		m_lineNo = no;
	}

	// 行番号を取得
	public int GetLineNo()
	{
		return m_lineNo;
	}

}

/// <summary>
/// Kanji識別子
/// </summary>
public class KANJIID
{
	/// <summary>
	/// Encoding names compared in CalcKanjiCodeSize; GetKanjiMode returns the UTF8 one.
	/// </summary>
	public const string SJIS			= "SJIS";
	public const string EUCJ			= "EUCJ";
	public const string UTF8			= "UTF8";
	public const string OTHER			= "KOTH";
}

/// <summary>
/// キーワード
/// </summary>
public struct KEYWORD_INFO
{
	/// <summary>
	/// One keyword table entry: CheckTextType compares the scanned text with word and returns
	/// tokenID on an exact, case-sensitive match.
	/// </summary>
	public string	word;
	public TOKENID	tokenID;

	// コンストラクタ
	public KEYWORD_INFO( string _word, TOKENID _tokenID ) { word = _word; tokenID = _tokenID; }
};

// トークン解析
public partial class AIScriptTokenizer
{
	// 初期化
	public bool Initialize( byte[] analyzeFileBuffer, AIScriptCompiler compiler )
	{
		// Rejects a null or empty buffer before touching any state. The buffer and cursor must be
		// set before InitializeCharTypeList and CreateTokenList run, since tokenizing reads them;
		// the result is simply CreateTokenList's.
		if ( analyzeFileBuffer == null || analyzeFileBuffer.Length <= 0 )
		{
			return false;
		}

		m_endPoint		= analyzeFileBuffer.Length;			// Byteの長さ
		m_analyzeBuffer	= analyzeFileBuffer;				// Byteバッファ
		m_currentPoint	= 0;
		m_compiler		= compiler;

		// 文字の種類を初期化
		InitializeCharTypeList();

		// トークンリストを生成
		bool isResult = CreateTokenList();
		if ( isResult == false )
		{
			return false;
		}

		return true;
	}

	// 解放
	public void ReleaseAll()
	{
		// Drops the token list, cursor token, class table and compiler; Initialize cannot run
		// again on this instance afterwards, because InitializeCharTypeList writes into
		// m_charTypeList.
		m_tokenList.Clear();
		m_tokenList		= null;
		m_currentToken	= null;
		m_charTypeList	= null;
		m_compiler		= null;
	}

	/// <summary>
	/// 文字の種類の初期化
	/// </summary>		
	private void InitializeCharTypeList()
	{
		// Every byte starts as Others; bytes left so, such as '.', '#' or any byte of 128 or more,
		// go through the default branch of AnalyzeNextToken.
		for ( var i = 0; i < TEXT_MAX; i++ ) {
			m_charTypeList[i] = TOKENID.Others;
		}

		for ( var i = '0'; i <= '9'; i++ ) {
			m_charTypeList[i] = TOKENID.Digit;
		}

		for ( var i = 'A'; i <= 'Z'; i++ ) {
			m_charTypeList[i] = TOKENID.Letter;
		}

		for ( var i = 'a'; i <= 'z'; i++ ) {
			m_charTypeList[i] = TOKENID.Letter;
		}

		// Underscore counts as a letter, so identifiers may start with or contain it.
		m_charTypeList['_']	= TOKENID.Letter;
		// Of these symbol ids, only the two quote classes pick their own branch in
		// AnalyzeNextToken; every other symbol goes to its default branch, where the final ID
		// comes from the keyword table.
		m_charTypeList['(']	= TOKENID.ParenL;
		m_charTypeList[')']	= TOKENID.ParenR;
		m_charTypeList['{']	= TOKENID.BraceL;
		m_charTypeList['}']	= TOKENID.BraceR;
		m_charTypeList['[']	= TOKENID.BracketL;
		m_charTypeList[']']	= TOKENID.BracketR;
		m_charTypeList['<']	= TOKENID.Less;
		m_charTypeList['>']	= TOKENID.Great;
		m_charTypeList['+']	= TOKENID.Plus;
		m_charTypeList['-']	= TOKENID.Minus;
		m_charTypeList['*']	= TOKENID.Multi;
		m_charTypeList['/']	= TOKENID.Divide;
		m_charTypeList['!']	= TOKENID.Not;
		m_charTypeList['%']	= TOKENID.Mod;
		m_charTypeList['&']	= TOKENID.And;
		m_charTypeList['|']	= TOKENID.Or;
		m_charTypeList['^']	= TOKENID.Xor;
		m_charTypeList['=']	= TOKENID.Assign;	
		m_charTypeList[',']	= TOKENID.Comma;
		m_charTypeList[':']	= TOKENID.Colon;	
		m_charTypeList[';']	= TOKENID.Semicolon;
		m_charTypeList['\\']= TOKENID.Yen;
		m_charTypeList['\'']= TOKENID.SingleQuo;
		m_charTypeList['"']	= TOKENID.DoubleQuo;
	}

	// トークンリストの生成
	private bool CreateTokenList()
	{
		AIScriptToken token;
		TOKENID eID;

		// Each AnalyzeNextToken call appends one token; the loop ends at Eof and fails on the
		// first Null token.
		while ( true )
		{
			// Exceptions thrown while scanning are turned into a false result rather than
			// propagated.
			try
			{
				token = AnalyzeNextToken();
				if ( token == null )
				{
					return false;
				}

				// A Null token comes from an over-long identifier, an unterminated or over-long
				// quote, text that is no keyword, identifier or number, or the script word NULL,
				// which the keyword table maps to Null.
				if ( token.GetTokenID() == TOKENID.Null )
				{
					return false;
				}

				eID = token.GetTokenID();
				if( eID == TOKENID.Eof )
				{
					break;
				}
			}
			catch ( Exception )
			{
				// AIコンパイルの対象が正しくないため例外となる
				return false;
			}
		}	// while()

		// デバッグ用
		string outputText = string.Empty;
		foreach ( AIScriptToken tmpToken in m_tokenList )
		{
			outputText += string.Format( "TokenID::{0}, Text::{1}, Value::{2}", tmpToken.GetTokenID(), tmpToken.GetText(), tmpToken.GetConstValue() );
			outputText += Environment.NewLine;
		}

		return true;
	}

	/// <summary>
	/// あらかじめ指定した記号か
	/// </summary>
	private bool CheckOperator( int operator1, int operator2 )
	{
		// The two bytes are decoded as text and compared with the two-character operators; '<'
		// then '=' gives "<=" and returns true, while '<' then ' ' returns false.
		string operatorText = System.Text.Encoding.UTF8.GetString( new byte[] { (byte)operator1, (byte)operator2});

		string[] arrayList =
		{
			"++",
			"--",
			"<=",
			">=",
			"==",
			"!=",
			"&&",
			"||"
		};

		int count = arrayList.Length;
		for ( int i = 0; i < count; i++ )
		{
			if ( arrayList[i] == operatorText )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 次の項目を解析
	/// </summary>
	private AIScriptToken AnalyzeNextToken()
	{
		int tmpChar;
		TOKENID tmpID;
		bool isAbort = false;		// 解析の中断

		// The token starts as Null with empty text; a branch that aborts leaves it so, and the
		// caller treats it as a failure.
		var	token = new AIScriptToken();
		token.SetTokenID( TOKENID.Null );
		token.SetText( string.Empty );

		// Whitespace, line breaks and comments are skipped first, leaving the cursor on the
		// token's first byte.
		var currentPoint = SkipUnnecessaryWord();
		if ( currentPoint < 0 )
		{
			token.SetTokenID( TOKENID.Eof );
		}
		else if ( IsEndPoint(currentPoint) )
		{
			token.SetTokenID( TOKENID.Eof );
		}
		else
		{
			// The first byte's class picks the scanner; each branch leaves the cursor on the byte
			// after the token, where the next call starts.
			tmpChar = GetCurrentValue(-1);
			tmpID = GetTokenID(tmpChar);

			switch ( tmpID )
			{
				case TOKENID.Letter:
					{
						// 識別子または予約語の解析
						List<byte> textList = new List<byte>();
						while(true)
						{
							// Letters, digits and underscore continue the identifier and the first
							// other byte stays unconsumed; "emGetHp(" collects seven bytes and
							// stops on '('.
							tmpID = GetTokenID(tmpChar);
							if( tmpID != TOKENID.Letter && tmpID != TOKENID.Digit)
							{
								break;
							}

							// The 33rd byte aborts the whole token rather than truncating it.
							if ( textList.Count < LETTER_MAX )
							{
								textList.Add( (byte)tmpChar );
							}
							else
							{
								isAbort = true;
								break;
							}

							tmpChar = GetNextChar();
						}

						if ( isAbort )
						{
							break;
						}

						// Identifier bytes are all ASCII, so the decode gives one char per byte.
						// System constant names are resolved before the keyword lookup, so such a
						// token becomes IntNumber and CheckTextType is skipped for it.
						string text = System.Text.Encoding.UTF8.GetString(textList.ToArray());
						token.SetText( text );

						// 使用している定数でトークンを再設定
						ReplaceSystemConstValue( token );

						break;
					}

				case TOKENID.Digit:
					{
						//数値の解析
						int cIntVal = 0;
						while ( GetTokenID(tmpChar) == TOKENID.Digit )
						{
							// Decimal only: "123" gives 0*10+1=1, 1*10+2=12, 12*10+3=123. A digit
							// run followed by letters, as in "12ab", yields IntNumber 12 and then
							// a separate identifier token.
							cIntVal = (cIntVal * 10) + (tmpChar - '0');
							tmpChar = GetNextChar();
						}

						token.SetTokenID( TOKENID.IntNumber );
						token.SetConstValue( cIntVal );
						token.SetText( cIntVal.ToString() );

						break;
					}

				case TOKENID.SingleQuo:
					{
						// 文字列定数の解析
						int cNumChar = 0;

						while ( true )
						{
							// Reads up to the closing quote, a newline or the end; a newline or
							// end before the quote aborts the token.
							tmpChar = GetNextChar();
							if ( IsEndPoint() || tmpChar == '\n' || tmpChar == '\'' )
							{
								break;
							}

							// A backslash takes the next byte as it is, except that "\n" becomes a
							// newline byte.
							if ( tmpChar == '\\' )
							{
								tmpChar = GetNextChar();
								if ( tmpChar == 'n' )
								{
									tmpChar = '\n';
								}
							}

							// Only the first character is kept as the value and the text holds the
							// character count: 'A' gives value 65 and text "1", while '' gives
							// value 0 and text "0".
							cNumChar++;
							if ( cNumChar == 1 )
							{
								token.SetConstValue( tmpChar );
							}
						}
						if ( tmpChar != '\'' )
						{
							isAbort = true;
							break;
						}

						// (')の次の文字を取る
						tmpChar = GetNextChar();

						// Single-quoted constants reach the token consumer as integers, not
						// strings.
						token.SetTokenID( TOKENID.IntNumber );
						token.SetText( cNumChar.ToString() );

						break;
					}

				case TOKENID.DoubleQuo:
					{
						// 文字列の解析
						var textList = new List<byte>();
						// Steps past the opening quote; the loop then collects bytes up to the
						// closing quote.
						tmpChar = GetNextChar();	

						while( true )
						{
							// A newline or end of buffer before the closing quote aborts;
							// IsEndPoint(-1) tests the current point.
							if ( IsEndPoint(-1)|| tmpChar == '\n' || tmpChar == '"' )
							{
								break;
							}

							// A UTF-8 lead byte copies its whole 2- or 3-byte sequence unchanged,
							// so escape handling never sees its continuation bytes.
							int kanjiSize = CalcKanjiCodeSize( tmpChar );
							if ( kanjiSize > 0 )
							{
								while ( kanjiSize-- > 0 )
								{
									// The collected bytes are capped at 256; one more aborts the
									// token.
									if (textList.Count < 256)
									{
										textList.Add( (byte)tmpChar );
										tmpChar = GetNextChar();
									}
									else
									{
										isAbort = true;
										break;
									}
								}

								if ( isAbort )
								{
									break;
								}
							}
							else
							{
								// Same escape rule as single quotes: "\n" becomes a newline and
								// any other escaped byte is stored without the backslash.
								if ( tmpChar == '\\' )
								{
									tmpChar = GetNextChar();
									if ( tmpChar == 'n' )
									{
										tmpChar = '\n';
									}
								}
								if (textList.Count < 256)
								{
									textList.Add( (byte)tmpChar );
									tmpChar = GetNextChar();
								}
								else
								{
									isAbort = true;
									break;
								}
							}
						}

						// Abort covers both hitting the byte cap and a missing closing quote.
						if ( isAbort || tmpChar != '"' )
						{
							isAbort = true;
							break;
						}
						tmpChar = GetNextChar();

						string strText		= System.Text.Encoding.UTF8.GetString( textList.ToArray() );
						// The compiler stores the string and returns its index, which the token
						// carries as its value while the text keeps the decoded string.
						int constStrIndex	= m_compiler.AllocateConstString( strText );

						token.SetTokenID( TOKENID.String );
						token.SetConstValue( constStrIndex );
						token.SetText( strText );
						break;
					}

				default:
					{
						// 記号、漢字の扱い
						if ( tmpChar < 0 || tmpChar > 65535 )
						{
							isAbort = true;
							break;
						}

						//マルチバイトは別に1文字取ることに
						var kanjiList			= new List<byte>();
						// A UTF-8 lead byte pulls in its continuation bytes so a multibyte
						// character becomes one token; any other byte is taken alone.
						var kanjiSize			= CalcKanjiCodeSize( tmpChar );
						if ( kanjiSize > 0 )
						{
							while( kanjiSize-- > 0 )
							{
								kanjiList.Add ( (byte)tmpChar );
								tmpChar			= GetNextChar();
							}
						}
						else
						{
							kanjiList.Add( (byte)tmpChar );
							tmpChar			= GetNextChar();
						}

						// preChar is the byte just consumed and currentChar the one now under the
						// cursor; if together they form a two-character operator, the second is
						// taken too. "<=" consumes '<', sees '=' and yields "<=", while "< ="
						// yields "<" alone.
						var preChar			= GetCurrentValue( GetBeforePoint() );
						int currentChar		= GetCurrentValue( GetCurrentPoint() );
						bool isResult		= CheckOperator( preChar, currentChar );
						if ( isResult )
						{
							kanjiList.Add( (byte)tmpChar );
							tmpChar			= GetNextChar();
						}

						// The ID is filled in afterwards by CheckTextType; text that matches no
						// keyword, such as "@", ends as Others and then Null.
						var operatorWord	= System.Text.Encoding.UTF8.GetString( kanjiList.ToArray() );
						token.SetText( operatorWord );
						break;
					}
			}

			// Only tokens still Null after their branch, and not aborted, get an ID from the
			// keyword and character class lookup.
			if ( isAbort == false && token.GetTokenID() == TOKENID.Null )
			{
				tmpID	= CheckTextType( token.GetText() );
				token.SetTokenID( tmpID );
			}

			// Unrecognised text becomes Null so that CreateTokenList stops.
			if ( token.GetTokenID() == TOKENID.Others )
			{
				token.SetTokenID( TOKENID.Null );
			}
		}

		// Every token is appended, Eof and Null ones too, so the list ends with whichever token
		// ended the loop.
		m_tokenList.Add( token );
		var index = m_tokenList.Count - 1;
		token.SetTokenIndex( index );
		// The line recorded is the counter after the token's bytes were consumed.
		token.SetLineNo( GetCurrentAnalyzeLine() );

		// Resetting to the first token on each call means that once tokenizing is done, walking
		// starts at index 0.
		m_currentToken = m_tokenList[0];
		return token;
	}

	/// <summary>
	/// 次の文字を取る
	/// </summary>
	private int GetNextChar()
	{
		// 一文字目
		var currentPoint	= GetCurrentPoint();
		// Reads the byte being left; when it is a newline, the line counter moves on before the
		// cursor does.
		m_char				= GetCurrentValue( currentPoint );
		if ( IsEndPoint() )
		{
			return m_char;
		}

		if ( m_char == '\n' )
		{
			IncrementAnalyzeLine();
		}

		// 次の文字
		m_char				= ForwardCurrentPoint();

		// リテラルの値の解析
		if ( IsInsideLiteral() )
		{
			// Inside a quoted literal bytes are returned raw, so "//" in a string is not a
			// comment; the literal ends on its own quote byte or on a single quote.
			var literalType = GetLiteral();
			if ( ( m_char == literalType ) || ( m_char == '\'' ) )
			{
				SetLiteral( 0 );
			}
			return m_char;
		}

		// リテラルの開始
		if ( m_char == '\'' || m_char == '"' )
		{
			// Landing on a quote byte starts literal mode for the bytes that follow.
			SetLiteral( m_char );
		}
		// コメント
		else
		{
			// Outside literals, a comment starting at the new byte is skipped here, so "abc//x"
			// ends the identifier at the newline that ends the comment rather than at '/'.
			var commentPoint	= SkipComment();
			if ( IsEndPoint(commentPoint) )
			{
				return commentPoint;
			}

			m_char				= GetCurrentValue(commentPoint);
		}

		return m_char;
	}

	/// <summary>
	/// テキストの種類の判断
	/// </summary>
	private TOKENID CheckTextType( string targetText )
	{
		// キーワード
		foreach ( var keyword in TBL_KEYWORD_LIST )
		{
			// Linear scan over TBL_KEYWORD_LIST in which the first exact, case-sensitive match
			// wins. The table holds one- and two-character operators, statement words, built-in
			// function names and "NULL".
			if ( keyword.word == targetText )
			{
				return keyword.tokenID;
			}
		}

		// With no keyword match, a leading letter or underscore makes an identifier and a leading
		// digit a number; anything else is Others.
		int c		= targetText[0];
		var tmpID	= GetTokenID( c );
		if ( tmpID == TOKENID.Letter )
		{
			return TOKENID.Ident;
		}
		else if ( tmpID == TOKENID.Digit )
		{
			return TOKENID.IntNumber;
		}
		else
		{
			return TOKENID.Others;
		}
	}

	// システム用変数の値を、指定値に置換
	private void ReplaceSystemConstValue(AIScriptToken targetToken)
	{
		string textTmp = targetToken.GetText();

		// The definition asset is loaded from Resources for every identifier; when it is not
		// found, the identifier is left untouched.
		var resourcesPath = AIScriptDefineData.OutputDirectory + "/" + AIScriptDefineData.AssetName;

		var analyzeData	= Resources.Load<AIScriptDefineData>( resourcesPath );
		if ( analyzeData == null )
		{
			return;
		}

		// TargetEnum
		{
			// Lookups run in a fixed order and the first hit wins: target enum, conditions enum,
			// skill IDs, enemy motions, camera motions, then buffs. A hit turns the token into
			// IntNumber with the found value while keeping its text.
			var tmpName = analyzeData.TargetEnumName;

			int outResult;
			bool isResult = analyzeData.TryGetValue( tmpName, textTmp, out outResult );
			if ( isResult == true )
			{
				targetToken.SetTokenID( TOKENID.IntNumber );
				targetToken.SetConstValue( outResult );
				return;
			}
		}

		// ConditionsEnum
		{
			var tmpName = analyzeData.ConditionsEnumName;

			int outResult;
			bool isResult = analyzeData.TryGetValue( tmpName, textTmp, out outResult );
			if ( isResult == true )
			{
				targetToken.SetTokenID( TOKENID.IntNumber );
				targetToken.SetConstValue( outResult );
				return;
			}
		}

		// スキルID
		for ( int i = 0, count = SKILLID_LIST.Length; i < count; i++ )
		{
			// Skill names map to their zero-based position in SKILLID_LIST: "SKILL1" gives 0 and
			// "SKILL20" gives 19.
			if ( SKILLID_LIST[i] != textTmp )
			{
				continue;
			}

			targetToken.SetTokenID( TOKENID.IntNumber );
			targetToken.SetConstValue( i );
			return;
		}

		// EnemyMotion
		{
			var tmpName		= analyzeData.EnemyAnimationEnumName;
			var tmpPrefix	= "Mt";

			int outResult;
			bool isResult = analyzeData.TryGetValue( tmpName, textTmp, out outResult, tmpPrefix );
			if ( isResult == true )
			{
				targetToken.SetTokenID( TOKENID.IntNumber );
				targetToken.SetConstValue( outResult );
				return;
			}
		}

		// CameraMotion
		{
			var tmpName		= analyzeData.CameraAnimationEnumName;
			var tmpPrefix	= "Cm";

			int outResult;
			bool isResult = analyzeData.TryGetValue( tmpName, textTmp, out outResult, tmpPrefix );
			if ( isResult == true )
			{
				targetToken.SetTokenID( TOKENID.IntNumber );
				targetToken.SetConstValue( outResult );
				return;
			}
		}

		// Buff
		{
			var tmpName     = analyzeData.EnemyBuffEnumName;
			var tmpPrefix	= "Buff";

			int outResult;
			bool isResult = analyzeData.TryGetValue( tmpName, textTmp, out outResult, tmpPrefix );
			if ( isResult == true )
			{
				targetToken.SetTokenID( TOKENID.IntNumber );
				targetToken.SetConstValue( outResult );
				return;
			}
		}

	}

	/// <summary>
	/// 指定位置からスキップする
	/// </summary>
	private int SkipUnnecessaryWord()
	{
		// Starts at the current cursor and advances over comments, spaces, tabs and line breaks
		// until some other byte; the cursor is then set to the result.
		var currentPoint = GetCurrentPoint();

		while ( IsEndPoint( currentPoint ) == false )
		{
			int tmpPoint = currentPoint;
			// SkipComment works on the stored cursor, so the cursor is synced before each attempt.
			SetCurrentPoint( currentPoint );

			currentPoint = SkipComment();	// コメントをスキップ
			// An unchanged point means no comment started here, so whitespace is checked next.
			if ( tmpPoint == currentPoint )	// コメントではない
			{
				// The cursor was just set to currentPoint, so this reads the same byte as
				// currentPoint.
				var preValue = GetCurrentValue(-1);
				if ( preValue == '\t' || preValue == ' ' )
				{
					currentPoint++;
				}
				else
				{
					var currentValue = GetCurrentValue(currentPoint);
					if (currentValue == '\n')
					{
						currentPoint++;
						IncrementAnalyzeLine();
					}
					else if (currentValue == '\r')
					{
						// A CR LF pair counts one line, while a lone CR is skipped without
						// counting a line.
						currentPoint++;
						if (GetCurrentValue(currentPoint) == '\n')
						{
							currentPoint++;
							IncrementAnalyzeLine();
						}
					}
					else
					{
						break;
					}
				}
			}
		}

		SetCurrentPoint(currentPoint);
		return currentPoint;
	}

	/// <summary>
	/// コメントをスキップする
	/// </summary>
	private int SkipComment()
	{
		int tmpC = 0;
		var sz = GetCurrentPoint() + 1;
		if ( IsEndPoint(sz) )
		{
			return sz;
		}

		// m_char holds the byte at the cursor and preChar the byte after it.
		m_char = GetCurrentValue(-1);
		var preChar = GetNextValue();

		// '/'からはじまる場合
		if ( m_char == '/' )
		{
			if ( preChar == '/' || preChar == '*')
			{
				// The cursor moves onto the second byte of the opener, and its value is cast to
				// TAGID to pick the comment form.
				tmpC = ForwardCurrentPoint();
				switch ( (TAGID)tmpC )
				{
					//１行の場合
					case TAGID.SLASH:
						while(true)
						{
							// A line comment stops on its newline without consuming it, so the
							// caller counts the line.
							m_char = ForwardCurrentPoint();
							if ( IsEndPoint() || m_char == '\n' )
							{
								break;
							}
						}
						break;
					case TAGID.ASTERISK:
						for ( ;; )
						{
							tmpC = ForwardCurrentPoint();
							if ( IsEndPoint() )
							{
								break;
							}

							if ( tmpC == '\n' )
							{
								IncrementAnalyzeLine();
							}

							if ( m_char == '*' && tmpC == '/' )
							{
								m_char = ' ';
								ForwardCurrentPoint();
								break;
							}
							m_char = tmpC;
						}	
						break;

				}
			}
		}

		// Returns the cursor, unchanged when no comment started here.
		return GetCurrentPoint();
	}

	/// <summary>
	/// 文字計算
	/// </summary>
	/// <param name="targetChar">指定文字</param>
	/// <returns></returns>
	private int CalcKanjiCodeSize( int targetChar )
	{
		// Returns how many bytes the character starting with this lead byte spans, or 0 for a
		// single byte. With UTF8, the mode GetKanjiMode returns, 224 and up gives 3 and 192–223
		// gives 2; a lead byte of 227 means a three-byte character.
		int code = targetChar;
		var keystr = GetKanjiMode();
		if ( keystr != null )
		{
			switch ( keystr )
			{
				case KANJIID.SJIS:
					// SJIS lead bytes 129–159 and 224–252 start two-byte characters.
					if ( code >= 129 && code <= 159 || code >= 224 && code <= 252 )
					{
						return 2;
					}
					break;
				case KANJIID.EUCJ:
					// EUCJ: 143 starts a three-byte character, and any other byte of 128 or more
					// starts a two-byte one.
					if ( code == 143 )
					{
						return 3;
					}
					if ( code >= 128 )
					{
						return 2;
					}
					break;
				case KANJIID.UTF8:
					if ( code >= 224 )
					{
						return 3;
					}
					if ( code >= 192 )
					{
						return 2;
					}
					break;
				default:
					break;
			}
		}
		return 0;
	}

	private string GetKanjiMode()
	{
		return "UTF8";
	}
}

public partial class AIScriptTokenizer
{
	// 文字の種類を取得
	private TOKENID GetTokenID( int index )
	{
		// Indexes the class table by value, so the index must be within 0–255, the table's size.
		return m_charTypeList[index];
	}

	// 解析行数を取得
	private int GetCurrentAnalyzeLine()
	{
		return m_currentAnalyzeLine;
	}

	// 解析行数を進める
	private void IncrementAnalyzeLine()
	{
		m_currentAnalyzeLine++;
	}

	// リテラルを設定
	private void SetLiteral( int literal )
	{
		m_literal = literal;
	}

	// リテラルを取得
	private int GetLiteral()
	{
		return m_literal;
	}

	// リテラルの中か
	private bool IsInsideLiteral()
	{
		// Zero means outside any literal, and SetLiteral(0) ends one.
		return m_literal > 0;
	}

	// 終りの座標か
	private bool IsEndPoint( int index = INVALID_POINT )
	{
		// With no argument, or any value at or below INVALID_POINT, this tests the cursor itself.
		int point = ( index <= INVALID_POINT ) ? m_currentPoint : index;
		return point >= m_endPoint;
	}

	// 今の座標を設定
	private void SetCurrentPoint( int newPoint )
	{
		m_currentPoint = newPoint;
	}

	// 今の座標を取得
	private int GetCurrentPoint()
	{
		return m_currentPoint;
	}

	// 前の座標を取得
	private int GetBeforePoint( int back = 1 )
	{
		// Offset before the cursor, one byte by default; AnalyzeNextToken uses it to reread the
		// byte just consumed.
		return m_currentPoint - back;
	}

	// 指定座標の値を取得
	private int GetCurrentValue( int index = INVALID_POINT )
	{
		return m_analyzeBuffer[( index <= INVALID_POINT ) ? m_currentPoint : index];
	}

	// 次の座標の値を取得
	private int GetNextValue()
	{
		// Peeks one byte ahead; SkipComment checks that this byte exists before calling.
		return m_analyzeBuffer[m_currentPoint + 1];
	}

	// 座標を進める
	private int ForwardCurrentPoint()
	{
		// Advances first, then returns the byte now under the cursor.
		m_currentPoint++;
		return GetCurrentValue();
	}

	/// <summary>
	/// トークンを進める
	/// </summary>
	public AIScriptToken ForwardToken()
	{
		// Steps by list index from the current token; past the last token it returns null and
		// leaves the cursor where it is.
		int currentIndex = m_currentToken.GetTokenIndex();
		currentIndex++;

		if(currentIndex >= m_tokenList.Count)
		{
			return null;
		}

		m_currentToken = m_tokenList[currentIndex];
		return m_currentToken;
	}

	/// <summary>
	/// トークンを進める(指定したトークンIDだった場合)
	/// </summary>
	public AIScriptToken ForwardTokenWithCheckTokenID(TOKENID tokenID)
	{
		AIScriptToken currentToken    = GetCurrentToken();
		TOKENID currentTokenID        = currentToken.GetTokenID();

		// Advances only when the current token has the expected ID, then returns the new current
		// token; null means either a mismatch or the end of the list.
		if(tokenID == currentTokenID)
		{
			return ForwardToken();
		}

		return null;
	}

	/// <summary>
	/// 今のトークンIDを取得する
	/// </summary>
	public AIScriptToken GetCurrentToken()
	{
		// The first token once tokenizing is done, null before any token is analysed and after
		// ReleaseAll.
		return m_currentToken;
	}
}
