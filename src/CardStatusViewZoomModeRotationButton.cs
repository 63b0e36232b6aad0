/// <summary>
/// 拡大表示(ズームモード)の回転ボタン. 戻るボタンと同じく滑り込んで現れ、しばらく触らないと退きます.
/// </summary>
public class CardStatusViewZoomModeRotationButton : CardStatusViewZoomModeBackButton
{
}
