/*
 * Maps a script mode keyword to a continue type. When played, it passes that type and the shared
 * static BGM parameter to the quest manager and records the parameter's BGM id as the owner's
 * history index.
 */
using System;

public class Cmd_BgmContinue: Command {
	public enum Type
	{
		NONE,
		ALL,
		IGNOREBOSS,
		IGNOREBATTLE,
	}
	Type type;

	public static SoundManager.BgmParam bgmParam;

	public Cmd_BgmContinue(TalkStoryManager _owner) : base(_owner) {
		// 処理なし
	}

	public void ParseParameter(String[] items) {
		switch (items [1]) {
			case "ALL":
				type = Type.ALL; break;
			case "IGNOREBOSS":
				type = Type.IGNOREBOSS; break;
			case "IGNOREBATTLE":
				type = Type.IGNOREBATTLE; break;
			default:
				// Any other keyword, NONE included, falls back to ALL.
				type = Type.ALL; break;
		}
	}

	public override void Play() {
		QuestManager quest_manager = EL_Singleton<QuestManager>.GetInstance();
		if (quest_manager == null) {
			return;
		}

		if (Cmd_BgmContinue.bgmParam == null) {
			return;
		}
		quest_manager.SetBgmContinueType(type);
		quest_manager.SetBgmContinueParam(bgmParam);

		owner.bgmHistoryIndex = Cmd_BgmContinue.bgmParam.bgmId;
	}
}
