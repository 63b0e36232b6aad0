/// <summary>
/// イベントクエスト一覧のボス討伐(レイド)クエスト. 表示と選択はクエスト一覧の項目と同じ
/// </summary>
public class GuildEventQuestRaidList : GuildEventQuestList {
}
