/*
 * Buffers typed save values in static dictionaries and writes them to storage on Save: the
 * encrypted int, float and string values go to CryptoPrefs, and the NotEncrypt variants go to
 * PlayerPrefs. Setters only update the in-memory maps. Getters return the cached value when the
 * key was set this session and otherwise fall back to the matching store. The Prev maps remember
 * what Save last wrote to CryptoPrefs, so unchanged values are skipped. DeleteKey and DeleteAll
 * clear the caches and the stores together.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game{
	/// <summary>
	/// SDに保存したセーブデータ管理
	/// </summary>
	class SaveData
	{
	
		/// <summary>
		/// PlayerPrefs KeyList
		/// </summary>
		public enum Key : int
		{
			/// <summary>
			/// The Key overloads use ToString(), so the stored key is the member name; for example,
			/// HOST_URL is stored under "HOST_URL", and renaming a member changes its key.
			/// </summary>
			HOST_URL = 0,             //!< ホストURL名
			IMAGE_HOST_URL,      //!< ImageホストURL名
			STG_WORLD_SELECTOR,  //!< パズルSTGのタブ位置
			HOST_DOMAIN,         //!< ホストドメイン名
		}

		/// <summary>
		/// Holds values set through the encrypted setters; Save copies them to CryptoPrefs.
		/// </summary>
		static Dictionary<string, int> m_SaveDataInt = new Dictionary<string, int>();
		static Dictionary<string, float> m_SaveDataFloat = new Dictionary<string, float>();
		static Dictionary<string, string> m_SaveDataString = new Dictionary<string, string>();

		/// <summary>
		/// Holds values set for plain storage; Save writes each one to PlayerPrefs.
		/// </summary>
		static Dictionary<string, int> m_SaveDataIntNotEncrypt = new Dictionary<string, int>();
		static Dictionary<string, float> m_SaveDataFloatNotEncrypt = new Dictionary<string, float>();
		static Dictionary<string, string> m_SaveDataStringNotEncrypt = new Dictionary<string, string>();

		/// <summary>
		/// Holds the values last written to CryptoPrefs by Save, which lets it skip entries that
		/// have not changed.
		/// </summary>
		static Dictionary<string, int> m_PrevSaveDataInt = new Dictionary<string, int>();
		static Dictionary<string, float> m_PrevSaveDataFloat = new Dictionary<string, float>();
		static Dictionary<string, string> m_PrevSaveDataString = new Dictionary<string, string>();



		public static void SetInt( Key key, int val )
		{
			SetInt(key.ToString(), val);
		}
		public static void SetInt( string key, int val )
		{
			// Replaces any earlier value for the key; nothing reaches storage until Save runs.
			m_SaveDataInt[key] = val;
		}
		public static int GetInt( Key key, int defaultValue = 0 )
		{
			return GetInt(key.ToString(), defaultValue);
		}
		public static int GetInt( string key, int defaultValue = 0 )
		{
			if( !m_SaveDataInt.ContainsKey( key ) )
			{
				// Keys not set this session are read from CryptoPrefs, so values saved in an
				// earlier run are still found; defaultValue is passed through to it.
				return CryptoPrefs.GetInt( key, defaultValue );
			}
			return m_SaveDataInt[key];
		}
		
		public static void SetFloat(Key key, float val)
		{
			SetFloat(key.ToString(), val );
		}
		public static void SetFloat(string key, float val)
		{
			m_SaveDataFloat[key] = val;
		}
		public static float GetFloat(Key key, float defaultValue = 0.0f)
		{
			return GetFloat(key.ToString(), defaultValue);
		}
		public static float GetFloat(string key, float defaultValue = 0.0f)
		{
			if( !m_SaveDataFloat.ContainsKey( key ) )
			{
				return CryptoPrefs.GetFloat( key, defaultValue );
			}
			return m_SaveDataFloat[key];
		}
		
		public static void SetString(Key key, string val)
		{
			SetString(key.ToString(), val);
		}
		public static void SetString(string key, string val)
		{
			m_SaveDataString[key] = val;
		}
		public static string GetString(Key key, string defaultValue = "")
		{
			return GetString(key.ToString(), defaultValue);
		}
		public static string GetString(string key, string defaultValue = "")
		{
			if( !m_SaveDataString.ContainsKey( key ) )
			{
				return CryptoPrefs.GetString( key, defaultValue );
			}
			return m_SaveDataString[key];
		}

		public static void SetIntNotEncrypt(string key, int val)
		{
			m_SaveDataIntNotEncrypt[key] = val;
		}
		public static int GetIntNotEncrypt(string key, int defaultValue = 0)
		{
			if( !m_SaveDataIntNotEncrypt.ContainsKey( key ) )
			{
				// Reads plain PlayerPrefs. This cache is separate from the encrypted one, so one
				// key can hold different values in each.
				return PlayerPrefs.GetInt( key, defaultValue );
			}
			return m_SaveDataIntNotEncrypt[key];
		}

		public static void SetFloatNotEncrypt(string key, float val)
		{
			m_SaveDataFloatNotEncrypt[key] = val;
		}
		public static float GetFloatNotEncrypt(string key, float defaultValue = 0.0f)
		{
			if( !m_SaveDataFloatNotEncrypt.ContainsKey( key ) )
			{
				return PlayerPrefs.GetFloat( key, defaultValue );
			}
			return m_SaveDataFloatNotEncrypt[key];
		}
		
		public static void SetStringNotEncrypt(string key, string val)
		{
			m_SaveDataStringNotEncrypt[key] = val;
		}
		public static string GetStringNotEncrypt(string key, string defaultValue = "")
		{
			if( !m_SaveDataStringNotEncrypt.ContainsKey( key ) )
			{
				return PlayerPrefs.GetString( key, defaultValue );
			}
			return m_SaveDataStringNotEncrypt[key];
		}

		public static bool HasKey(string key)
		{
			// Returns true for a key in any cache or either store, whatever its type, so a set but
			// unsaved key counts as present.
			return( m_SaveDataInt.ContainsKey( key ) ||
					m_SaveDataFloat.ContainsKey( key ) ||
					m_SaveDataString.ContainsKey( key ) ||
					m_SaveDataIntNotEncrypt.ContainsKey( key ) ||
					m_SaveDataFloatNotEncrypt.ContainsKey( key ) ||
					m_SaveDataStringNotEncrypt.ContainsKey( key ) ||
					CryptoPrefs.HasKey(key) || PlayerPrefs.HasKey(key) );
		}

		public static void DeleteKey(string key)
		{
			m_SaveDataInt.Remove( key );
			m_SaveDataFloat.Remove( key );
			m_SaveDataString.Remove( key );
			m_SaveDataIntNotEncrypt.Remove( key );
			m_SaveDataFloatNotEncrypt.Remove( key );
			m_SaveDataStringNotEncrypt.Remove( key );
			// Dropping the Prev entry makes a later Save write the key again even if the value is
			// the same.
			m_PrevSaveDataInt.Remove( key );
			m_PrevSaveDataFloat.Remove( key );
			m_PrevSaveDataString.Remove( key );
			CryptoPrefs.DeleteKey(key);
			PlayerPrefs.DeleteKey(key);
		}
		public static void DeleteAll()
		{
			m_SaveDataInt.Clear();
			m_SaveDataFloat.Clear();
			m_SaveDataString.Clear();
			m_SaveDataIntNotEncrypt.Clear();
			m_SaveDataFloatNotEncrypt.Clear();
			m_SaveDataStringNotEncrypt.Clear();
			m_PrevSaveDataInt.Clear();
			m_PrevSaveDataFloat.Clear();
			m_PrevSaveDataString.Clear();
			CryptoPrefs.DeleteAll();
		}

		public static void Save()
		{
			int prevInt = 0;
			// 暗号化用.
			foreach( KeyValuePair<string, int> item in m_SaveDataInt )
			{
				// For example, the first Save of key "a"=3 writes it because there is no Prev
				// entry. A second Save with 3 skips the write. After SetInt("a", 5), the next Save
				// writes 5. Prev is updated in every case.
				if( m_PrevSaveDataInt.TryGetValue( item.Key, out prevInt ) )
				{
					if( item.Value != prevInt )
					{
						CryptoPrefs.SetInt( item.Key, item.Value );
					}
				}
				else
				{
					CryptoPrefs.SetInt( item.Key, item.Value );
				}
				m_PrevSaveDataInt[item.Key] = item.Value;
			}

			float prevFloat = 0.0f;
			foreach( KeyValuePair<string, float> item in m_SaveDataFloat )
			{
				if( m_PrevSaveDataFloat.TryGetValue( item.Key, out prevFloat ) )
				{
					// Floats are compared with Mathf.Approximately, so a change within its
					// tolerance is not rewritten.
					if( !Mathf.Approximately( item.Value, prevFloat ) )
					{
						CryptoPrefs.SetFloat( item.Key, item.Value );
					}
				}
				else
				{
					CryptoPrefs.SetFloat( item.Key, item.Value );
				}
				m_PrevSaveDataFloat[item.Key] = item.Value;
			}

			string prevString = string.Empty;
			foreach( KeyValuePair<string, string> item in m_SaveDataString )
			{
				if( m_PrevSaveDataString.TryGetValue( item.Key, out prevString ) )
				{
					if( item.Value != prevString )
					{
						CryptoPrefs.SetString( item.Key, item.Value );
					}
				}
				else
				{
					CryptoPrefs.SetString( item.Key, item.Value );
				}
				m_PrevSaveDataString[item.Key] = item.Value;
			}


			// 暗号化割愛.
			foreach( KeyValuePair<string, int> item in m_SaveDataIntNotEncrypt )
			{
				PlayerPrefs.SetInt( item.Key, item.Value );
			}
			foreach( KeyValuePair<string, float> item in m_SaveDataFloatNotEncrypt )
			{
				PlayerPrefs.SetFloat( item.Key, item.Value );
			}
			foreach( KeyValuePair<string, string> item in m_SaveDataStringNotEncrypt )
			{
				PlayerPrefs.SetString( item.Key, item.Value );
			}
			// Called once, after every entry has been written.
			CryptoPrefs.Save();
		}
	}
}
