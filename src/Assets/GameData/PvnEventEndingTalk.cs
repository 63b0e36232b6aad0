/// <summary>
/// PvN(オリンピア)終了時の会話情報 (pvnEvntOlyClsTks). 形は開催時挨拶情報と同じです.
/// </summary>
public class PvnEventEndingTalk : PvnOlyEvData.OpeningTalkData
{
}
