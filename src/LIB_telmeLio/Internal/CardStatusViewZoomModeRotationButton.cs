/// <summary>
/// カード拡大表示(ズームモード)の回転ボタン（戻るボタンと同じく画面外から出入りする）
/// </summary>
public class CardStatusViewZoomModeRotationButton : CardStatusViewZoomModeBackButton
{
}
