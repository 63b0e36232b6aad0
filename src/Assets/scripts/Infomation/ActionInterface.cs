/*
 * Declares form building, connection opening and byte decryption for network requests.
 */
using System;

/// <summary>
/// 通信時に使用するリクエストパラメータの設定のためのインターフェイス
/// </summary>
public interface ActionInterface
{
    UnityEngine.WWWForm setSendData(String encryptedValue);
    void openNetworkConnection();
    string decryptWWW(byte[] data);
}
