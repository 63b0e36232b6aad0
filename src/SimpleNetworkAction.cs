/*
 * Sends one encrypted POST request. setURL fixes the endpoint, preparePostData encrypts the JSON
 * fields, and doAction starts the send, so both setters must run before doAction. The coroutine
 * runs on the BattleDataManager instance because this class is not a MonoBehaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

/// <summary>
/// Simple network action.
/// プレイヤーユーザーのデータを使わない通信処理
/// </summary>
public class SimpleNetworkAction
{
	private WWW m_wwwNetwork;

	private WWWForm m_wwwForm;

	private string sKy;

	private readonly float TIMEOUT_INTERVAL = 15;

	protected string sIV128 = "YOUR_IV_16_BYTES";

	private string m_url = string.Empty;

	private string m_encryptedPostData = string.Empty;

	public SimpleNetworkAction()
	{
	}

	/// <summary>
	/// Sets the URL.
	/// </summary>
	/// <param name="_url">_url</param>
	public void setURL( string _url )
	{
		m_url = AbstractNetworkAction.HOST + _url;
	}

	/// <summary>
	/// Preparees the post data.
	/// </summary>
	/// <param name="postDataList">POST data list.</param>
	public void preparePostData( List<PostData> postDataList )
	{
		if( postDataList == null )
		{
			return;
		}
		// The key comes from the nHash preference, with a fixed fallback when none has been
		// stored.
		sKy = PlayerPrefs.GetString( "nHash", "YOUR_DEFAULT_KEY_32_BYTES_HERE__" );

		JSONObject sendData = new JSONObject( JSONObject.Type.OBJECT );
		// agent is added before the caller's fields, so every payload carries the user agent.
		sendData.AddField( "agent", NetworkNative.getDefaultUserAgent() );

		foreach( PostData data in postDataList )
		{
			sendData.AddField( data.postKey, data.postData );
		};
		
		m_encryptedPostData = SimpleHash.EncryptRJ128( sKy, sIV128, sendData.print() );
	}

	/// <summary>
	/// Do the action.
	/// </summary>
	public void doAction()
	{
		BattleDataManager.GetInstance().StartCoroutine( DoNetworkAction() );
	}

	/// <summary>
	/// Sets the WWWForms.
	/// </summary>
	private void setSendData()
	{
		// Without encrypted data no form is built, and m_wwwForm keeps its previous value.
		if( string.IsNullOrEmpty( m_encryptedPostData ) )
		{
			return;
		}
		m_wwwForm = new WWWForm();
		m_wwwForm.AddField( "t", PlayerPrefs.GetString( "token", null ) );
		// アプリケーションバージョン取得
		m_wwwForm.AddField( "ver", NetworkNative.getNativeVersionName() );
		m_wwwForm.AddField( "data", m_encryptedPostData );
	}

	/// <summary>
	/// Do the network action.
	/// </summary>
	/// <returns>The network action.</returns>
	private IEnumerator DoNetworkAction()
	{

		setSendData();

		if( !string.IsNullOrEmpty( m_url ) )
		{

			float time = 0;
			m_wwwNetwork = new WWW( m_url, m_wwwForm );
			while( !m_wwwNetwork.isDone && m_wwwNetwork.error != string.Empty )
			{
				// Unscaled time keeps the 15-second limit counting even when Time.timeScale is 0.
				time += Time.unscaledDeltaTime;

				if( time >= TIMEOUT_INTERVAL )
				{
					// タイムアウト
					break;
				}

				yield return new WaitForEndOfFrame();
			}

			m_wwwNetwork.Dispose();
			m_wwwNetwork = null;
		}
	}
}
