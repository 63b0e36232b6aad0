// 各画像素材の参照パス
public static class EveEventUtils {
    /// <summary>
    /// Appends the name to the event image folder and adds the png extension; for example "bg"
    /// becomes "event/eve/bg.png".
    /// </summary>
    public static string GetEveImagePath(string imgName ) {
        return "event/eve/" + imgName + ".png";
    }
}
