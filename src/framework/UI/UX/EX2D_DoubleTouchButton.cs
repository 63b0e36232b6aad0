using UnityEngine;

/// <summary>
/// 2本指のタッチも受け取るボタン (ズームなど).
/// 2本目のタッチの開始・終了・移動で CallBackClass の各メソッドを SendMessage で呼びます (引数はこのボタン).
/// </summary>
public class EX2D_DoubleTouchButton : EX2D_Button {

    /// <summary>2本目のタッチ開始時に呼ぶメソッド名</summary>
    public string MethodToInvokePressedSecond = string.Empty;
    /// <summary>2本目のタッチ終了時に呼ぶメソッド名</summary>
    public string MethodToInvokeReleasedSecond = string.Empty;
    /// <summary>2本のタッチが動いた時に呼ぶメソッド名</summary>
    public string MethodToInvokeMultiMoved = string.Empty;

    public void OnPressedSecond() {
        Send( MethodToInvokePressedSecond );
    }

    public void OnReleasedSecond() {
        Send( MethodToInvokeReleasedSecond );
    }

    public void OnMultiMoved() {
        Send( MethodToInvokeMultiMoved );
    }

    private void Send( string method ) {
        if ( !ButtonEnable || CallBackClass == null || string.IsNullOrEmpty( method ) ) {
            return;
        }
        CallBackClass.SendMessage( method, this, SendMessageOptions.DontRequireReceiver );
    }
}
