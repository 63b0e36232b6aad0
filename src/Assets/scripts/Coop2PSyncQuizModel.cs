/*
 * Converts one quiz between a data object and the short-keyed JSON sent over the co-op link. The
 * override Serialize delegates to Serialize(bool, JSONObject) with isHostSave false, then wraps
 * the result through the base serializer. With isHostSave true, only the ID, attribute, state,
 * special panel entries and boost fields are written. Serialize2 instead packs several quizzes'
 * IDs, attributes and states into comma-joined strings. Deserialize reads every key back with
 * defaults and restores the escaped text.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Coop2PSyncQuizModel : Coop2PModelBase
{
	const string QUIZ_ID		=	"qa";
	const string QUIZ_TEXT		=	"qb";
	const string GENRE_ID		=	"qci";
	const string GENRE			=	"qc";
	const string SUB_GENRE_ID	=	"qcsi";
	const string SUB_GENRE		=	"qcs";
	const string DIFFICULTY		=	"qd";
	const string ANSWER_1		=	"qe";
	const string ANSWER_2		=	"qf";
	const string ANSWER_3		=	"qg";
	const string ANSWER_4		=	"qh";
	const string TYPE			=	"qi";
	const string ANSWER_RATIO	=	"qj";
	const string ATTR			=	"qk";
	const string CORRECT_NO		=	"ql";

	const string STATE			=	"qm";
	const string SP_TYPE		=	"qn";
	const string SP_RATIO_TYPE	=	"qo";
	const string SP_RATIO_VALUE	=	"qp";
	const string ANSWER_5		=	"qq";
	const string ANSWER_6		=	"qr";
	const string AS_LIMIT_TIME	=	"qs";

	/// <summary>
	/// These keys are used only by Serialize2 for its comma-joined lists.
	/// </summary>
	public const string SEND_QID	=	"qb1";
	public const string SEND_ATTR	=	"qb2";
	public const string SEND_STATE	=	"qb3";
	public const string IS_BOOST	=	"qpb";
	public const string BOOST_ATTR	=	"qpbc";

	public Coop2PSyncQuizData	data	=	new Coop2PSyncQuizData();

	public Coop2PSyncQuizModel( Coop2PSyncQuizData quizData ) : base()
	{
		base.PacketDetail = PACKET_TYPE_DETAIL.SYNC_QUIZ_DATA;
		this.data			=	quizData;
	}

	public Coop2PSyncQuizModel() : base()
	{
	}

	public override string Serialize( JSONObject obj=null )
	{
		if ( obj == null )
		{	// オブジェクトが空なので未作成の場合は作る
			obj	=	new JSONObject(JSONObject.Type.OBJECT);
		}

		// Passing false here means the full quiz is sent, including genre, answers and all text.
		obj = this.Serialize( false, obj );
		
		return base.Serialize( obj );
	}
	
	// JSON送信用にシリアライズ
	public JSONObject Serialize( bool isHostSave, JSONObject obj=null )
	{
		if ( obj == null )
		{	// オブジェクトが空なので未作成の場合は作る
			obj	=	new JSONObject(JSONObject.Type.OBJECT);
		}
		
		obj.AddField( QUIZ_ID, this.data.quizID );

		obj.AddField( ATTR, this.data.attr );
		obj.AddField( STATE, this.data.state );

		// 場フォーマ変化データを作成
		for ( int i = 0; i < data.spPanelTypes.Count; i++ )
		{
			string spKey	=	SP_TYPE;
			string spTypeKey	=	SP_RATIO_TYPE;
			string spValueKey	=	SP_RATIO_VALUE;
			// The first panel uses the bare keys and later panels append i+1. So the third panel's
			// type goes under qn3, and no qn1 key ever exists.
			if ( i > 0 )
			{
				spKey	+=	( i + 1 ).ToString();
				spTypeKey	+=	( i + 1 ).ToString();
				spValueKey	+=	( i + 1 ).ToString();
			}
			obj.AddField( spKey, this.data.spPanelTypes[i] );
			int spType	=	0;
			// A panel type missing from either dictionary is sent with 0 for that value, because
			// TryGetValue sets its out value to the default on a miss.
			data.spRatioTypeDic.TryGetValue( data.spPanelTypes[i], out spType );
			obj.AddField( spTypeKey, spType );
			int spValue	=	0;
			data.spRatioValueDic.TryGetValue( data.spPanelTypes[i], out spValue );
			obj.AddField( spValueKey, spValue );
		}
		// isBoost is sent as 1 or 0, and Deserialize treats only 1 as true.
		obj.AddField( IS_BOOST, this.data.isBoost ? 1 : 0 );
		obj.AddField( BOOST_ATTR, this.data.boostedColor );

		
		// A host-save object leaves out genre, difficulty, type, answer ratio, correct number, AS
		// limit time and all text, so deserializing it yields defaults for those fields.
		if ( isHostSave == false )
		{
			obj.AddField( GENRE_ID, this.data.genreId );
			obj.AddField( GENRE, this.data.genre );
			obj.AddField( SUB_GENRE_ID, this.data.subGenreId );
			obj.AddField( SUB_GENRE, this.data.subGenre );
			obj.AddField( DIFFICULTY, this.data.difficult );
			obj.AddField( TYPE, this.data.type );
			obj.AddField( ANSWER_RATIO, this.data.answerRatio );
			obj.AddField( CORRECT_NO, this.data.correctNo );
			obj.AddField( AS_LIMIT_TIME, this.data.limitASTime );

			// Line breaks are converted for JSON and the result is URL-escaped. The six answer
			// lines read data.answer[0] to [5], so the array must hold at least six entries.
			obj.AddField( QUIZ_TEXT, WWW.EscapeURL( Utils.ReplaceReturnCodeToJson( this.data.quizText ) ) );
			obj.AddField( ANSWER_1, WWW.EscapeURL( Utils.ReplaceReturnCodeToJson( this.data.answer[0] ) ) );
			obj.AddField( ANSWER_2, WWW.EscapeURL( Utils.ReplaceReturnCodeToJson( this.data.answer[1] ) ) );
			obj.AddField( ANSWER_3, WWW.EscapeURL( Utils.ReplaceReturnCodeToJson( this.data.answer[2] ) ) );
			obj.AddField( ANSWER_4, WWW.EscapeURL( Utils.ReplaceReturnCodeToJson( this.data.answer[3] ) ) );
			obj.AddField( ANSWER_5, WWW.EscapeURL( Utils.ReplaceReturnCodeToJson( this.data.answer[4] ) ) );
			obj.AddField( ANSWER_6, WWW.EscapeURL( Utils.ReplaceReturnCodeToJson( this.data.answer[5] ) ) );
		}

		return obj;
	}

	/// <summary>
	/// Example: quizzes with IDs 12 and 7, attrs 1 and 3 and states 0 and 2 give qb1 "12,7", qb2
	/// "1,3" and qb3 "0,2". An empty list gives three empty strings. The result is not passed
	/// through the base serializer.
	/// </summary>
	public static JSONObject Serialize2( List<Coop2PSyncQuizData> qList )
	{	// 2問分の回答判定があるので、シリアライズは別に行う
		JSONObject obj	=	new JSONObject(JSONObject.Type.OBJECT);

		string qIDStr		=	string.Empty;
		string attrStr		=	string.Empty;
		string stateStr		=	string.Empty;

		for ( int i = 0; i < qList.Count; i++ )
		{
			qIDStr	+=	qList[i].quizID.ToString();
			attrStr	+=	qList[i].attr.ToString();
			stateStr	+=	qList[i].state.ToString();
			if ( i < qList.Count - 1 )
			{
				qIDStr		+=	",";	// 最後以外は間にカンマを挿入
				attrStr		+=	",";	// 最後以外は間にカンマを挿入
				stateStr	+=	",";	// 最後以外は間にカンマを挿入
			}
		}
		obj.AddField( SEND_QID, qIDStr );
		obj.AddField( SEND_ATTR, attrStr );
		obj.AddField( SEND_STATE, stateStr );

		return obj;
	}



	// シリアライズされたデータをデシリアライズする
	public static new Coop2PSyncQuizModel Deserialize( JSONObject obj )
	{
		Coop2PSyncQuizModel sync	=	new Coop2PSyncQuizModel();
		sync.data.quizID		=	(int)obj.GetInt( QUIZ_ID, 0 );
		sync.data.genre			=	(int)obj.GetInt( GENRE, 0 );
		// Genre and sub-genre IDs fall back to whatever value the new data object already holds,
		// whereas the other fields fall back to 0.
		sync.data.genreId		=	(int)obj.GetInt( GENRE_ID, sync.data.genreId );
		sync.data.subGenre		=	(int)obj.GetInt( SUB_GENRE, 0 );
		sync.data.subGenreId	=	(int)obj.GetInt( SUB_GENRE_ID, sync.data.subGenreId );
		sync.data.difficult		=	(int)obj.GetInt( DIFFICULTY, 0 );
		sync.data.type			=	(int)obj.GetInt( TYPE, 0 );
		sync.data.answerRatio	=	(int)obj.GetInt( ANSWER_RATIO, 0 );
		sync.data.attr			=	(int)obj.GetInt( ATTR, 0 );
		sync.data.correctNo		=	(int)obj.GetInt( CORRECT_NO, 0 );
		sync.data.state			=	(int)obj.GetInt( STATE, 0 );
		sync.data.limitASTime	=	(float)obj.GetFloat( AS_LIMIT_TIME, 0 );
		sync.data.spPanelTypes	=	new List<int>();
		sync.data.spRatioTypeDic	=	new Dictionary<int, int>();
		sync.data.spRatioValueDic	=	new Dictionary<int, int>();
		// Reads panels with the same key scheme as Serialize, stopping at the first missing or
		// negative type key. A repeated panel type would make Dictionary.Add throw.
		for ( int i = 0; ; i++ )
		{
			string spKey	=	SP_TYPE;
			string spTypeKey	=	SP_RATIO_TYPE;
			string spValueKey	=	SP_RATIO_VALUE;
			if ( i > 0 )
			{
				spKey	+=	( i + 1 ).ToString();
				spTypeKey	+=	( i + 1 ).ToString();
				spValueKey	+=	( i + 1 ).ToString();
			}
			int spType	=	obj.GetInt( spKey, -1 );
			if ( spType < 0 ) break;

			sync.data.spPanelTypes.Add( spType );
			int spTypeValue = obj.GetInt( spTypeKey, 0 );
			sync.data.spRatioTypeDic.Add( spType, spTypeValue );
			int spValueValue = obj.GetInt( spValueKey, 0 );
			sync.data.spRatioValueDic.Add( spType, spValueValue );
		}
		sync.data.isBoost	=	(int)obj.GetInt( IS_BOOST, 0 ) == 1;
		sync.data.boostedColor	=	(int)obj.GetInt( BOOST_ATTR, 0 );


		// Missing text keys give empty strings. Writing answer[0] to [5] requires the new data
		// object's answer array to hold six entries.
		sync.data.quizText				=	WWW.UnEscapeURL( Utils.ReplaceReturnCodeToLocal( (string)obj.GetString( QUIZ_TEXT, string.Empty ) ) );
		sync.data.answer[0]				=	WWW.UnEscapeURL( Utils.ReplaceReturnCodeToLocal( (string)obj.GetString( ANSWER_1, string.Empty ) ) );
		sync.data.answer[1]				=	WWW.UnEscapeURL( Utils.ReplaceReturnCodeToLocal( (string)obj.GetString( ANSWER_2, string.Empty ) ) );
		sync.data.answer[2]				=	WWW.UnEscapeURL( Utils.ReplaceReturnCodeToLocal( (string)obj.GetString( ANSWER_3, string.Empty ) ) );
		sync.data.answer[3]				=	WWW.UnEscapeURL( Utils.ReplaceReturnCodeToLocal( (string)obj.GetString( ANSWER_4, string.Empty ) ) );
		sync.data.answer[4]				=	WWW.UnEscapeURL( Utils.ReplaceReturnCodeToLocal( (string)obj.GetString( ANSWER_5, string.Empty ) ) );
		sync.data.answer[5]				=	WWW.UnEscapeURL( Utils.ReplaceReturnCodeToLocal( (string)obj.GetString( ANSWER_6, string.Empty ) ) );
		
		return sync;
	}

}
