/*
 * Persists the map object's state in Game.SaveData under one key, as a MsgPack-packed string. Save
 * writes only when the quest's map manager holds a map object. Load returns silently on a missing
 * manager, an empty entry, a failed unpack, a missing quest or an out-of-range supporter index.
 * Otherwise it instantiates the supporter's battle-action resource, builds and registers the map
 * object, restores its targets, destroys the temporary instance and clears the entry. Clear writes
 * an empty string, which Load treats as nothing saved.
 */
using UnityEngine;

public class LSCPCMapObjectManager {
    private static readonly string KEY = "CPCMapObject";

    public static void Save() {
        if (!QuestManager.IsValid()) {
            return;
        }

        var questManager = QuestManager.GetInstance();
        if (questManager.MapManager == null || questManager.MapManager.CPCMapObj == null) {
            return;
        }

        var packer = new MsgPack.ObjectPacker();

        var lsObj = questManager.MapManager.CPCMapObj.Save();

        Game.SaveData.SetString(KEY, packer.PackAndStringizing(lsObj));
    }

    public static void Load() {
        if (!SupporterResourceManager.IsValid()) {
            return;
        }

        if (!QuestManager.IsValid()) {
            return;
        }

        QuestManager questManager = QuestManager.GetInstance();
        if (questManager.MapManager == null) {
            return;
        }

        if (!Game.SaveData.HasKey(KEY)) {
            return;
        }

        var str = Game.SaveData.GetString(KEY, string.Empty);
        if (string.IsNullOrEmpty(str)) {
            return;
        }

        // 設定情報の読み込み
        var packer = new MsgPack.ObjectPacker();
        var lsObj = packer.Unpack<LSCPCMapObject>(packer.GetBytes(str));
        if (lsObj == null) {
            return;
        }

        QuestData quest = GameManager.I.GetCurrentQuestData();
        if (quest == null) {
            return;
        }

        // Example: with 3 supporters, index 3 is rejected and only 0 to 2 pass.
        if ((lsObj.supporterIndex < 0) || (quest.supporterList.Count <= lsObj.supporterIndex)) {
            return;
        }

        SupporterData supporterData = quest.supporterList[lsObj.supporterIndex];

        var resHolder = SupporterResourceManager.I.GetBattleActionResHolder(supporterData.battleAction.assetName);
        if (resHolder == null || resHolder.Resource == null) {
            return;
        }
        // This instance is temporary; only its transform goes to CreateCPCMapObject, and the
        // instance is destroyed afterwards.
        var obj = Object.Instantiate(resHolder.Resource) as GameObject;
        if (obj == null) {
            return;
        }

        VoteResultEffAudioCtrl effAudioCtrl = obj.AddComponent<VoteResultEffAudioCtrl>();
        effAudioCtrl.AdjustVolume();

        CPCMapObject cpcObj = SupporterBattleSPActionSlowlyCPC.CreateCPCMapObject(obj.transform, lsObj.supporterIndex);
        questManager.MapManager.CPCMapObj = cpcObj;
        cpcObj.Load(lsObj);

        Object.Destroy(obj);

        // Clearing the entry after a load means a second Load finds nothing until Save writes
        // again.
        Clear();
    }

    public static void Clear() {
        Game.SaveData.SetString(KEY, string.Empty);
    }
}
