using UnityEngine;

public enum OPERATEID{
	NOP,			//!< 何もしない	
	CALL,			//!< call命令	
	RETURN,			//!< 関数戻り値	
	LOAD_VAR,		//!< 変数アドレス取得	
	LOAD_ADR,		//!< アドレス解決	
	LOAD_IMM,		//!< 即値ロード	
	CMP_LESS,		//!< より小さい	
	CMP_LESS_EQUAL,	//!< 以下.
	CMP_GREATER,	//!< より大きい	
	CMP_GREATER_EQUAL, //!< 以上.
	CMP_EQUAL,		  //!< 等しい	
	CMP_NOT_EQUAL,	  //!< 等しくない	
	CMP_AND , 						//!< 論理積(AND)	
	CMP_OR,							//!< 論理和(OR)	
	CALL_ADD,						//!< 加算演算	
	CALL_SUB,						//!< 減算演算	
	CALL_MUL,						//!< 乗算演算	
	CALL_DIV,						//!< 除算演算	
	CALL_MOD,						//!< 剰余算演算	
	CALL_INC,						//!< 前置インクリメント	
	CALL_DEC,						// !< 前置デクリメント	
	CALL_NEG,						//!< 符号反転演算	
	CALL_NOT,						//!< 否定演算
	ADD_BASEREG,					//!< ベースレジスタ加算	
	JMP,							//!< 無条件ジャンプ	
	JMP_TRUE,						//!< 条件付きジャンプ	
	JMP_FALSE,						//!< 条件付きジャンプの否定	
	DELETE_STACK,					//!< スタックの削除
	EQCMP,							//!< eqcmp
	STORE,							//!< バッファストア	
	ASSIGN,							//!< 代入演算	
	ASSIGN_PUSH,					//!< 代入終了して送出	
	VALUE,							//!< push
	CALL_SYSTEMLIB,					//!< システムライブラリ呼び出し
	STOP,							//!< 命令排除
}

public enum OPERATION{
	LV_00,
	LV_01,
	LV_02,
	LV_03,
	LV_04,
	LV_05,
	LV_06,
	LV_07,
	LV_08,
	LV_MAX,

}
