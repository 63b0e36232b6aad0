/*
 * Converts raid animation event settings between a JSONObject tree and in-memory objects, in both
 * directions. json2Data reads the object under the "raed" key. CommonData takes its flat fields
 * from that same object, and each of four optional arrays becomes a list of InitEffectData,
 * InitElementData, EffectData or ElementData. Data2Json does the reverse: it writes the common
 * fields and any non-empty lists into one object, then wraps it under "raed" again. Effect paths
 * gain a "Prefabs/Battle/" prefix on load and lose it on save through RemoveEffectFolder, so
 * loading then saving gives back the stored path.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;


public class RaidAnimEventData : AbstractData
{
	/// <summary>
	/// Outer key that wraps the whole record. json2Data ignores input that lacks it, and Data2Json
	/// always emits it.
	/// </summary>
	private readonly string ANIM_EVENT_DATA = "raed";
	/// <summary>
	/// The four list keys sit in the same object as the CommonData fields, so they must not collide
	/// with the keys "a" to "e" and "d1" to "d3" used there.
	/// </summary>
	private readonly string INIT_EFFECT_LIST = "initEff";
	private readonly string INIT_ELEMENT_LIST = "initElem";
	private readonly string EFFECT_LIST = "cmmEff";
	private readonly string ELEMENT_LIST = "cmmElem";

	// 共通データ
	public CommonData commonData = new CommonData();
	public List<InitEffectData> initEffectList = new List<InitEffectData>();
	public List<InitElementData> initElementList = new List<InitElementData>();
	public List< EffectData> effectList = new List< EffectData>();
	public List<ElementData> elementList = new List<ElementData>();

	public RaidAnimEventData()
	{
	}

	/// <summary>
	/// Parsed entries are appended to the lists, not put in place of them, so parsing into an
	/// instance that already holds data adds to it. Without the "raed" key, every field keeps its
	/// current value.
	/// </summary>
	override public void json2Data( JSONObject json )
	{
		if( json.HasField( ANIM_EVENT_DATA ) == true)
		{
			// Raid用アニメーションイベント
			JSONObject animEventData = json.GetField( ANIM_EVENT_DATA );

			// 共通データ
			commonData.Json2Data( animEventData );

			// 初期生成エフェクトリスト
			if( animEventData.HasField( INIT_EFFECT_LIST ) == true)
			{
				// Each array element becomes a new item parsed from that element. An empty array
				// leaves the list as it was.
				JSONObject initEffectListData = animEventData.GetField( INIT_EFFECT_LIST );
				if(initEffectListData != null)
				{
					System.Collections.ArrayList listArrayDatas = initEffectListData.list;
				    foreach (JSONObject listDataObj in listArrayDatas)
				    {
						InitEffectData initEffectData = new InitEffectData();
	    				initEffectData.Json2Data( listDataObj );
						initEffectList.Add( initEffectData );
				    }
				}
			}

			// 初期生成エレメントリスト
			if( animEventData.HasField( INIT_ELEMENT_LIST ) == true)
			{
				JSONObject initElementListData = animEventData.GetField( INIT_ELEMENT_LIST );
				if(initElementListData != null)
				{
				    System.Collections.ArrayList listArrayDatas = initElementListData.list;
				    foreach (JSONObject listDataObj in listArrayDatas)
				    {
						InitElementData initElementData = new InitElementData();
	    				initElementData.Json2Data( listDataObj );
						initElementList.Add( initElementData );
				    }
				}
			}

			// 共通イベントエフェクトリスト
			if( animEventData.HasField( EFFECT_LIST ) == true)
			{
				JSONObject effectListData = animEventData.GetField( EFFECT_LIST );
				if(effectListData != null)
				{
				    System.Collections.ArrayList listArrayDatas = effectListData.list;
				    foreach (JSONObject listDataObj in listArrayDatas)
				    {
						EffectData effectData = new EffectData();
	    				effectData.Json2Data( listDataObj );
						effectList.Add( effectData );
				    }
				}
			}

			// 共通イベントエレメントリスト
			if( animEventData.HasField( ELEMENT_LIST ) == true)
			{
				JSONObject elementListData = animEventData.GetField( ELEMENT_LIST );
				if(elementListData != null)
				{
				    System.Collections.ArrayList listArrayDatas = elementListData.list;
				    foreach (JSONObject listDataObj in listArrayDatas)
				    {
						ElementData elementData = new ElementData();
	    				elementData.Json2Data( listDataObj );
						elementList.Add( elementData );
				    }
				}
			}
		}
	}

	public JSONObject Data2Json()
	{
		JSONObject animEventData = new JSONObject();
		// The list objects are created lazily, only when their list has at least one entry. An
		// empty list therefore writes no key, and json2Data reads it back as an empty list.
		JSONObject initEffectListData = null;
		JSONObject initElementListData = null;
		JSONObject effectListData = null;
		JSONObject elementListData = null;

		// 共通データ.
		commonData.Data2Json( animEventData );

		// 初期生成エフェクトリスト
		foreach( InitEffectData data in initEffectList )
		{
			if( initEffectListData == null )
			{
				initEffectListData = new JSONObject();
			}
			// Passing null makes each item build its own fresh object instead of writing into a
			// shared one.
			initEffectListData.Add( data.Data2Json( null ) );
		}

		// 初期生成エレメントリスト
		foreach( InitElementData data in initElementList )
		{
			if( initElementListData == null )
			{
				initElementListData = new JSONObject();
			}
			initElementListData.Add( data.Data2Json( null ) );
		}

		// 共通イベントエフェクトリスト
		foreach( EffectData data in effectList )
		{
			if( effectListData == null )
			{
				effectListData = new JSONObject();
			}
			effectListData.Add( data.Data2Json( null ) );
		}

		// 共通イベントエレメントリスト
		foreach( ElementData data in elementList )
		{
			if( elementListData == null )
			{
				elementListData = new JSONObject();
			}
			elementListData.Add( data.Data2Json( null ) );
		}

		// The lists are added after the common fields, in the same order json2Data reads them.
		if( initEffectListData != null )
		{
			animEventData.AddField( INIT_EFFECT_LIST, initEffectListData );
		}
		if( initElementListData != null )
		{
			animEventData.AddField( INIT_ELEMENT_LIST, initElementListData );
		}
		if( effectListData != null )
		{
			animEventData.AddField( EFFECT_LIST, effectListData );
		}
		if( elementListData != null )
		{
			animEventData.AddField( ELEMENT_LIST, elementListData );
		}

		// Wraps the result as {"raed": {...}}, the shape json2Data expects, so the output can be
		// passed straight back in.
		JSONObject obj = new JSONObject();
		obj.AddField( ANIM_EVENT_DATA, animEventData );
		return obj;
	}
	
	/// <summary>
	/// Performs no checks, so every instance is reported valid.
	/// </summary>
	override public bool validateData()
	{
		return true;
	}

	virtual public void print()
	{
	}

	// 読み込み時に付けたフォルダを外す.
	private static string RemoveEffectFolder( string path )
	{
		// Reverses the prefix added on load, so "Prefabs/Battle/fx/hit" becomes "fx/hit". A path
		// without the prefix, including the empty default, is returned unchanged.
		return path.StartsWith( "Prefabs/Battle/" ) ? path.Substring( "Prefabs/Battle/".Length ) : path;
	}

	/// <summary>
	/// 共通データ.
	/// </summary>
	public class CommonData
	{
		/// <summary>
		/// These single-letter keys are written into the same object as the outer list keys, not
		/// into a nested one.
		/// </summary>
		private readonly string RENDERER_NAME = "a";
		private readonly string SINGLE_ATK_FRAME = "b";
		private readonly string ALL_ATK_FRAME = "c";
		private readonly string MODEL_SCALE_X = "d1";
		private readonly string MODEL_SCALE_Y = "d2";
		private readonly string MODEL_SCALE_Z = "d3";

		/// <summary>
		/// モーションを持っているレンダラー名
		/// </summary>
		public string rendererName = string.Empty;
		//単体攻撃発生フレーム.
		public int singleAtkFrame;
		//全体攻撃発生フレーム.
		public int allAtkFrame;
		//複数回攻撃発生フレーム.
		public List< int > multiAtkFrame = new List< int >();

		private readonly string MULTI_ATK_FRAME = "e";
		/// <summary>
		/// モデルの大きさ
		/// </summary>
		public Vector3 modelScale = Vector3.one;

		/// <summary>
		/// Missing fields fall back to defaults: an empty renderer name, frame 0, and scale 1 on
		/// each axis. Frames from the "e" array are appended to multiAtkFrame, and each number is
		/// cast to int, so 12.7 becomes 12.
		/// </summary>
		public void Json2Data( JSONObject obj )
		{
			rendererName = convertJSONUnicode2UTF8WithoutEncoding( obj.GetString( RENDERER_NAME, string.Empty ), false );
			singleAtkFrame = obj.GetInt( SINGLE_ATK_FRAME, 0 );
			allAtkFrame = obj.GetInt( ALL_ATK_FRAME, 0 );

			// A default of 1.0 keeps an axis at unit scale when its key is absent, so a record
			// without scale data leaves the model at its normal size.
			modelScale.x = obj.GetFloat( MODEL_SCALE_X, 1.0f );
			modelScale.y = obj.GetFloat( MODEL_SCALE_Y, 1.0f );
			modelScale.z = obj.GetFloat( MODEL_SCALE_Z, 1.0f );

			if( obj.HasField(MULTI_ATK_FRAME ) == true )
			{
				System.Collections.ArrayList datas = obj.GetField(MULTI_ATK_FRAME).list;
				foreach (JSONObject data in datas )
				{
					this.multiAtkFrame.Add( (int)data.n );
				}
			}
		}

		/// <summary>
		/// When an object is passed in, the fields are written into it; RaidAnimEventData relies on
		/// this to keep them beside its list keys. With null, a new object is made. The "e" array
		/// is written only when there is at least one frame, which matches Json2Data leaving the
		/// list empty when the key is absent.
		/// </summary>
		public JSONObject Data2Json( JSONObject obj )
		{
			if( obj == null )
			{
				obj = new JSONObject();
			}
			obj.AddField( RENDERER_NAME, rendererName );
			obj.AddField( SINGLE_ATK_FRAME, singleAtkFrame );
			obj.AddField( ALL_ATK_FRAME, allAtkFrame );
			obj.AddField( MODEL_SCALE_X, modelScale.x );
			obj.AddField( MODEL_SCALE_Y, modelScale.y );
			obj.AddField( MODEL_SCALE_Z, modelScale.z );

			if( multiAtkFrame.Count > 0 )
			{
				JSONObject multiAtkFrameData = new JSONObject( JSONObject.Type.ARRAY );
				foreach( int frame in multiAtkFrame )
				{
					multiAtkFrameData.AddField( frame );
				}
				obj.AddField( MULTI_ATK_FRAME, multiAtkFrameData );
			}

			return obj;
		}
	}

	/// <summary>
	/// 初期生成エフェクト用データ.
	/// </summary>
	public class InitEffectData
	{
		private readonly string EFFECT_PATH = "a";
		private readonly string LOCATOR = "b";

		// エフェクトパス
		public string effectPath = string.Empty;
		// ロケータ
		public string locator = string.Empty;

		public void Json2Data( JSONObject obj )
		{
			// A non-empty path gets the "Prefabs/Battle/" prefix, so "fx/aura" is stored as
			// "Prefabs/Battle/fx/aura". An empty or missing value leaves the field as it was,
			// which is string.Empty for a new instance.
			string path = obj.GetString( EFFECT_PATH, string.Empty );
			if (!string.IsNullOrEmpty(path))
				effectPath = "Prefabs/Battle/"+convertJSONUnicode2UTF8WithoutEncoding(path, false);

			// The locator is kept as read, with no folder prefix added.
			path = obj.GetString(LOCATOR, string.Empty);
			if (!string.IsNullOrEmpty(path))
				locator = convertJSONUnicode2UTF8WithoutEncoding(path, false);
		}

		public JSONObject Data2Json( JSONObject obj )
		{
			if( obj == null )
			{
				obj = new JSONObject();
			}
			// Strips the prefix again so the saved path matches the form found in the data.
			obj.AddField( EFFECT_PATH, RemoveEffectFolder( effectPath ) );
			obj.AddField( LOCATOR, locator );
			return obj;
		}
	}

	/// <summary>
	/// 初期生成エレメント用データ.
	/// </summary>
	public class InitElementData
	{
		private readonly string EFFECT_PATH_FIRE = "a";
		private readonly string EFFECT_PATH_WATER = "b";
		private readonly string EFFECT_PATH_THUNDER = "c";
		private readonly string LOCATOR = "d";

		// エフェクトパス
		public string effectPathFire = string.Empty;
		public string effectPathWater = string.Empty;
		public string effectPathThunder = string.Empty;
		// ロケータ
		public string locator = string.Empty;

		/// <summary>
		/// The fire, water and thunder paths each follow the same rule as InitEffectData: prefixed
		/// when non-empty, left unchanged otherwise. One element can therefore have a path while
		/// the others stay empty.
		/// </summary>
		public void Json2Data( JSONObject obj )
		{
			string path = obj.GetString(EFFECT_PATH_FIRE, string.Empty);
			if (!string.IsNullOrEmpty(path))
				effectPathFire = "Prefabs/Battle/" + convertJSONUnicode2UTF8WithoutEncoding(path, false);

			path = obj.GetString( EFFECT_PATH_WATER, string.Empty);
			if (!string.IsNullOrEmpty(path))
				effectPathWater = "Prefabs/Battle/" + convertJSONUnicode2UTF8WithoutEncoding(path, false);

			path = obj.GetString( EFFECT_PATH_THUNDER, string.Empty);
			if (!string.IsNullOrEmpty(path))
				effectPathThunder = "Prefabs/Battle/" + convertJSONUnicode2UTF8WithoutEncoding(path, false);

			path = obj.GetString(LOCATOR, string.Empty);
			if( !string.IsNullOrEmpty( path ) )
				locator = convertJSONUnicode2UTF8WithoutEncoding(path, false);
		}

		public JSONObject Data2Json( JSONObject obj )
		{
			if( obj == null )
			{
				obj = new JSONObject();
			}
			// Empty element paths are still written as empty strings, so every key from "a" to "d"
			// is present in the output.
			obj.AddField( EFFECT_PATH_FIRE, RemoveEffectFolder( effectPathFire ) );
			obj.AddField( EFFECT_PATH_WATER, RemoveEffectFolder( effectPathWater ) );
			obj.AddField( EFFECT_PATH_THUNDER, RemoveEffectFolder( effectPathThunder ) );
			obj.AddField( LOCATOR, locator );
			return obj;
		}
	}

	/// <summary>
	/// エフェクト用データ.
	/// </summary>
	public class EffectData
	{
		private readonly string EFFECT_PATH = "a";
		private readonly string LOCATOR = "b";
		private readonly string SOUND_ID = "c";

		// エフェクトパス
		public string effectPath = string.Empty;
		// ロケータ
		public string locator = string.Empty;
		// サウンドID
		public int sndID = -1;

		public void Json2Data( JSONObject obj )
		{
			string path = obj.GetString(EFFECT_PATH, string.Empty);
			if (!string.IsNullOrEmpty(path))
				effectPath = "Prefabs/Battle/" + convertJSONUnicode2UTF8WithoutEncoding(path, false);

			path = obj.GetString(LOCATOR, string.Empty);
			if (!string.IsNullOrEmpty(path))
				locator = convertJSONUnicode2UTF8WithoutEncoding(path, false);
			// sndID becomes -1 when the "c" key is absent, which is also the field's initial
			// value.
			sndID = obj.GetInt( SOUND_ID, -1 );
		}

		public JSONObject Data2Json( JSONObject obj )
		{
			if( obj == null )
			{
				obj = new JSONObject();
			}
			obj.AddField( EFFECT_PATH, RemoveEffectFolder( effectPath ) );
			obj.AddField( LOCATOR, locator );
			// The sound id is written even when it is -1, so a round trip keeps the value.
			obj.AddField( SOUND_ID, sndID );
			return obj;
		}
	}

	/// <summary>
	/// エレメント用データ.
	/// </summary>
	public class ElementData
	{
		private readonly string EFFECT_PATH_FIRE = "a";
		private readonly string EFFECT_PATH_WATER = "b";
		private readonly string EFFECT_PATH_THUNDER = "c";
		private readonly string LOCATOR = "d";
		private readonly string SOUND_ID = "e";

		// エフェクトパス
		public string effectPathFire = string.Empty;
		public string effectPathWater = string.Empty;
		public string effectPathThunder = string.Empty;
		// ロケータ
		public string locator = string.Empty;
		// サウンドID
		public int sndID = -1;

		/// <summary>
		/// Reads the same way as InitElementData, plus a sound id under "e" that defaults to -1
		/// when absent.
		/// </summary>
		public void Json2Data( JSONObject obj )
		{
			string path = obj.GetString(EFFECT_PATH_FIRE, string.Empty);
			if (!string.IsNullOrEmpty(path))
				effectPathFire = "Prefabs/Battle/" + convertJSONUnicode2UTF8WithoutEncoding(path, false);

			path = obj.GetString( EFFECT_PATH_WATER, string.Empty);
			if (!string.IsNullOrEmpty(path))
				effectPathWater = "Prefabs/Battle/" + convertJSONUnicode2UTF8WithoutEncoding(path, false);

			path = obj.GetString( EFFECT_PATH_THUNDER, string.Empty);
			if (!string.IsNullOrEmpty(path))
				effectPathThunder = "Prefabs/Battle/" + convertJSONUnicode2UTF8WithoutEncoding(path, false);

			path = obj.GetString(LOCATOR, string.Empty);
			if (!string.IsNullOrEmpty(path))
				locator = convertJSONUnicode2UTF8WithoutEncoding(path, false);

			sndID = obj.GetInt( SOUND_ID, -1 );
		}

		public JSONObject Data2Json( JSONObject obj )
		{
			if( obj == null )
			{
				obj = new JSONObject();
			}
			// Like InitElementData, this strips the prefix from all three paths and writes the
			// locator and sound id unconditionally, so the output always carries keys "a" to "e".
			obj.AddField( EFFECT_PATH_FIRE, RemoveEffectFolder( effectPathFire ) );
			obj.AddField( EFFECT_PATH_WATER, RemoveEffectFolder( effectPathWater ) );
			obj.AddField( EFFECT_PATH_THUNDER, RemoveEffectFolder( effectPathThunder ) );
			obj.AddField( LOCATOR, locator );
			obj.AddField( SOUND_ID, sndID );
			return obj;
		}
	}

}
