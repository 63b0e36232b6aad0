/*
 * Device-specific shader cache handling: one method removes the shader folder under the persistent
 * data path, and another reports no cache support when the default user agent contains any listed
 * model string.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Game
{
	namespace Device
	{
		/// <summary>
		/// つまづき
		/// </summary>
		class Shabby
		{
			public static void DeleteShaderCache()
			{
				string path = Application.persistentDataPath + "/shader";
				if(Directory.Exists(path))
				{
					// Deletes recursively, so files and subfolders go too.
					Directory.Delete(path, true);
				}
			}

			/// <summary>
			/// シェーダーキャッシュをサポートしていないか判定します
			/// </summary>
			/// <returns><c>true</c> ,シェーダーキャッシュ未サポート, <c>false</c> サポート中</returns>
			public static bool CheckNotSupportShaderCache()
			{
				string[] UserAgentArray = { 	"P-02D",
												"P-02E",
												"P-04D",
												"P-05D",
												"F-05D", 
												"101P",
												"102P"};

				string user_agent = NetworkNative.getDefaultUserAgent();
				// A missing or empty user agent counts as supported.
				if(string.IsNullOrEmpty(user_agent))
				{
					return false;
				}

				foreach(string str in UserAgentArray)
				{
					if(user_agent.Contains(str))
					{
						return true;
					}
				}
				return false;
			}
		}
	}
}
