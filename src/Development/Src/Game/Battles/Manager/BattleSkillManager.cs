/*
 * Gathers the skill effect assets a battle may need, downloads them through the ResourceManager,
 * and later instantiates and places the downloaded effects during play. Callers register deck
 * cards and enemies with AddCard and AddEnemy, then call DownloadSkill. DownloadSkill adds quest,
 * NPC, supporter, co-op, endless and QTE data to build a list of AssetFileDataForSkill entries,
 * and passes that list to RequestDownloadBattleSkill. The returned ResourceHolder dictionary
 * becomes m_skillHolderList. Bundle roots are instantiated from it once into m_bundleEffectList,
 * and their children are indexed in m_bundleObjectList for the Search and Play methods.
 * ReleaseBattleSkillHolderAll tears this down, and the private EventFunc methods turn
 * '|'-separated event strings into camera shakes, sounds and background colour changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// バトル用スキルロードマネージャー
/// </summary>
public class BattleSkillManager : EL_Singleton<BattleSkillManager>
{
  ///////////////////////////////////////////////////////////
  // const

  public const int SKILL_DOWNLOAD_FAILED = -1;
  /// <summary>
  /// DownloadSkill reports SKIP when it finds no asset at all. RequestDownloadBattleSkill reports
  /// SUCCEEDED for an empty or fully filtered list, and FAILED for an overlapping request or a busy
  /// ResourceManager. The completion handler also reports FAILED for an empty result.
  /// </summary>
  public const int SKILL_DOWNLOAD_SKIP = 0;
  public const int SKILL_DOWNLOAD_SUCCEEDED = 1;

  private const int BUNDLE_NONE = 0;


  ///////////////////////////////////////////////////////////
  // class

  // 取得するスキルバンドルの情報を保持するクラス
  public class AssetFileDataForSkill : AssetFileData
  {

    /// <summary>
    /// Stored as an int in m_skillKind and cast back in RequestDownloadBattleSkill to choose the
    /// bundle-name builder. None, or any value outside the handled cases, yields an empty bundle
    /// name, and that entry is dropped from the load.
    /// </summary>
    public enum SkillKind
    {
      None = 0,
      SpecialSkill,
      EnemySkill,
      AwakeSkill,

      /// <summary>
      /// RelaationSkill entries also need a RerationKind, because MakeRerationSkillString chooses
      /// the name builder from it.
      /// </summary>
      RelaationSkill = 10000, // リレーション用　これを加味して保持しているリソースのタイプを見る
    }

    /// <summary>
    /// Sub-kind read only for RelaationSkill entries. None makes MakeRerationSkillString return an
    /// empty string, which removes the entry from the load.
    /// </summary>
    public enum RerationKind
    {
      None = 0,
      Cutin,
      SingleQteEffect,
      SingleQteUI,
    }

    int m_skillKind = 0;
    int m_rerationKind = 0;

    /// <summary>
    /// Fills the base AssetFileData file name and version, which RequestDownloadBattleSkill reads
    /// back through FileName and VersionId. _rerationKind defaults to 0 (None) for every entry that
    /// is not a relation.
    /// </summary>
    public AssetFileDataForSkill(string _name, int _id, int _skillKind, int _rerationKind = 0)
    {
      m_FileName = _name;
      m_VersionId = _id;

      m_skillKind = _skillKind;
      m_rerationKind = _rerationKind;
    }


    public int SkillKindType
    {
      get { return m_skillKind; }
    }

    public int RerationKindType
    {
      get { return m_rerationKind; }
    }
  }


  ///////////////////////////////////////////////////////////
  // member

  // スキルダウンロード関連
  bool m_isDownloadBattleSkill = false;
  /// <summary>
  /// Set by RequestDownloadBattleSkill for the pending load. CallbackDownloadCompleteBattleSkill
  /// invokes it once and then clears it.
  /// </summary>
  System.Action<int> m_onCompleteDownloadBattleSkill = null;

  /// <summary>
  /// Chain counter object passed in by SetChainObject. ReleaseChainObject restores its local
  /// position and drops the reference.
  /// </summary>
  private GameObject m_continuityCollectNum = null;     //連続収集成功回数用

  /// <summary>
  /// Filled by AddCard and read by DownloadSkill and GetLatestDancingAssetVer.
  /// ReleaseBattleSkillHolderAll clears it, so cards must be registered again before the next
  /// download.
  /// </summary>
  List<UserDeckData> m_deckCardList = new List<UserDeckData>();   //カード情報

  /// <summary>
  /// Filled by AddEnemy and scanned by DownloadSkill, the attribute -1 check and
  /// AddDeathAfterActionAsset. ReleaseBattleSkillHolderAll clears it.
  /// </summary>
  List<EnemyData> m_enemyList = new List<EnemyData>();            //敵情報

  /// <summary>
  /// Filled by AddRaidMemberSkill from pairs of type text and version text.
  /// </summary>
  HashSet<SkillData> m_raidMemberSkillList = new HashSet<SkillData>();  //レイドの味方パーティデータのスキルリスト


  /// <summary>
  /// Maps an asset name to one inactive instance of a downloaded bundle root.
  /// SearchBundleEffectObject creates these lazily and parents them under this manager. They serve
  /// as templates, not as visible effects.
  /// </summary>
  Dictionary<string, GameObject> m_bundleEffectList = new Dictionary<string, GameObject>();   //バンドルして、キャッシュするスキル用
  /// <summary>
  /// Replaced as a whole by the dictionary the ResourceManager returns, and set to null by
  /// ReleaseBattleSkillHolderAll, so every reader checks for null first.
  /// </summary>
  Dictionary<string, ResourceHolder> m_skillHolderList = new Dictionary<string, ResourceHolder>();  //バンドリングしていないスキル用

  /// <summary>
  /// Local position of the chain object, captured by SetChainObject and restored by
  /// ReleaseChainObject. It is also passed to the field-buff reset.
  /// </summary>
  private Vector3 origPos = new Vector3();

  /// <summary>
  /// Current lookup from child name, or 'asset/child' with the prefix option, to a child of a
  /// cached bundle root. It holds the template children themselves; the Search methods instantiate
  /// copies of them.
  /// </summary>
  private Dictionary<string, GameObject> m_bundleObjectList = new Dictionary<string, GameObject>();

  /// <summary>
  /// Instances created by the Play methods, which DeleteEffectGameObjectList destroys in one pass.
  /// PlayEffectOnCardAndGetObject and CreateAssetEffect don't add their objects here, so their
  /// caller or parent owns those.
  /// </summary>
  private List<GameObject> m_effectGameObjectList = new List<GameObject>();   //再生したスキル演出のエフェクト

  #region 状態取得

  //[Condition] Is Download BattleSkill

  public bool IsDownloadBattleSkill
  {
    // True only between RequestDownloadBattleSkill handing commands to the ResourceManager and
    // CallbackDownloadCompleteBattleSkill running.
    get { return m_isDownloadBattleSkill; }
  }

  /// <summary>
  /// Can return null after ReleaseBattleSkillHolderAll, until the next download completes.
  /// </summary>
  public Dictionary<string, ResourceHolder> SkillHolderList
  {
    get
    {
      return m_skillHolderList;
    }
  }

  public bool IsContainsKeyInSkillHolderList(string keyName)
  {
    if (m_skillHolderList == null)
    {
      return false;
    }

    return m_skillHolderList.ContainsKey(keyName);
  }

  #endregion

  #region アセット操作

  /// <summary>
  /// Reflects only the children indexed by the most recent Make...BundleResourceList calls since
  /// the last clear, not everything that was downloaded.
  /// </summary>
  public bool HasBundleObject(string assetName)
  {
    if (m_bundleObjectList == null || m_bundleObjectList.Count <= 0)
    {
      return false;
    }

    if (m_bundleObjectList.ContainsKey(assetName))
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// True only once SearchBundleEffectObject has cached an instance under this name. A bundle that
  /// was downloaded but never instantiated reports false.
  /// </summary>
  public bool HasBundleEffectObject(string assetName)
  {
    if (m_bundleEffectList == null || m_bundleEffectList.Count <= 0)
    {
      return false;
    }

    if (m_bundleEffectList.ContainsKey(assetName))
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Reuses or instantiates the cached root for assetName through the special-skill holder key,
  /// then indexes each direct child. The key is the child name, or 'assetName/childName' when
  /// isPrefix is true; for example, root 'A' with child 'Hit' gives 'A/Hit'. Dictionary.Add throws
  /// on a key that is already present. Callers therefore clear the index first or keep child names
  /// unique across roots, and the prefix form keeps names from different roots apart.
  /// </summary>
  public void MakeBundleResourceList(string assetName, bool isPrefix = false)
  {
    // Returns with the index unchanged when the bundle was not downloaded or is not a GameObject.
    GameObject assetObject = SearchBundleEffectObject(assetName);
    if (assetObject == null)
    {
      return;
    }

    Transform tran = assetObject.transform;
    int childCount = tran.childCount;
    // Only direct children are indexed, so deeper descendants can't be found through
    // SearchBundleResource.
    for (int i = 0; i < childCount; i++)
    {
      GameObject go = tran.GetChild(i).gameObject;
      if (isPrefix)
      {
        string key = assetName + "/" + go.name;
        m_bundleObjectList.Add(key, go);
      }
      else
      {
        m_bundleObjectList.Add(go.name, go);
      }
    }
  }

  /// <summary>
  /// Same indexing as MakeBundleResourceList without the prefix option, but the root comes from the
  /// enemy-skill holder key. The root cache is keyed by assetName alone, so a root already cached
  /// under that name through the special-skill key is reused instead.
  /// </summary>
  public void MakeESBundleResourceList(string assetName)
  {
    string holderKey = Utils.MakeEnemySkillString(assetName);
    GameObject assetObject = SearchBundleEffectObject(assetName, holderKey);
    if (assetObject == null)
    {
      return;
    }

    Transform tran = assetObject.transform;
    int childCount = tran.childCount;
    for (int i = 0; i < childCount; i++)
    {
      GameObject go = tran.GetChild(i).gameObject;
      m_bundleObjectList.Add(go.name, go);
    }
  }

  /// <summary>
  /// Only forgets the indexed children. The objects stay alive under their cached roots.
  /// </summary>
  public void ClearBundleResourceList()
  {
    m_bundleObjectList.Clear();
  }

  /// <summary>
  /// Returns the template child itself, not a copy. Callers that need a visible effect go through
  /// SearchAndInstantiate.
  /// </summary>
  public GameObject SearchBundleResource(string resName)
  {
    if (m_bundleObjectList == null || m_bundleObjectList.Count <= 0)
    {
      return null;
    }

    if (m_bundleObjectList.ContainsKey(resName))
    {
      return m_bundleObjectList[resName];
    }

    return null;
  }

  #endregion

  ///////////////////////////////////////////////////////////
  // methods

  /// <summary>
  /// initialize.
  /// </summary>
  protected override void Initialize() { }

  /// <summary>
  /// 使用されるカードを登録する
  /// </summary>
  public void AddCard( UserDeckData card )
  {
    // Null is ignored. The same card can be added twice, and each copy is then scanned by
    // DownloadSkill.
    if( card == null ) return;
    m_deckCardList.Add( card );
  }

  /// <summary>
  /// 出現する敵を登録する
  /// </summary>
  public void AddEnemy( EnemyData enemy )
  {
    if( enemy == null ) return;
    m_enemyList.Add( enemy );
  }

  /// <summary>
  /// レイドの味方パーティに設定したい通常スキルリストを登録する
  /// </summary>
  public void AddRaidMemberSkill(Dictionary<string, string> skillDec)
  {
    if(skillDec == null)
      return;

    foreach (string key in skillDec.Keys)
    {
      // Each pair becomes a new SkillData, with the key parsed as the skill type and the value as
      // its asset version. Text that fails to parse leaves the field at 0; for example, {"12":
      // "x"} gives type 12 with astVerId 0.
      SkillData skill = new SkillData();
      int.TryParse(key, out skill.type);
      int.TryParse(skillDec[key], out skill.astVerId);
      // Whether two pairs with equal numbers collapse into one entry depends on the equality
      // SkillData defines.
      m_raidMemberSkillList.Add(skill);  // 味方パーティのスキルDescriptionにはスキルアセットバージョンが入っている
    }
  }

  /// <summary>
  /// 必要なアセットをダウンロードする
  /// </summary>
  public void DownloadSkill(System.Action<int> onEnd, int raidSkillCommonAssetVerId = 0)
  {
    if (m_deckCardList == null)
      return;

    // A missing GameManager or quest data returns without invoking onEnd, so callers get no
    // callback in those cases.
    GameManager gameMgr = EL_Singleton<GameManager>.GetInstance();

    if (gameMgr == null)
      return;

    QuestData questData = gameMgr.GetCurrentQuestData();

    if (questData == null)
      return;

    // May be null. Each later section that depends on the step checks it first.
    QuestStepData questStepData = gameMgr.GetCurrentQuestStepData();

    // バンドル情報リスト取得
    List<AssetFileDataForSkill> downloadList = new List<AssetFileDataForSkill>();

    //カードが使用するアセットを取得
    foreach (UserDeckData card in m_deckCardList)
    {
      //スペシャル系スキルレベルの高い方を取得する
      List<SkillData> skills = new List<SkillData>();
      // Both the base and the advanced special skill are collected when their astVerId is nonzero.
      // No comparison between the two is made here.
      SkillData baseSkill = card.m_baseSpSkillData;
      if (baseSkill != null && baseSkill.astVerId != 0)
      {
        skills.Add(baseSkill);
      }
      SkillData advSkill = card.m_advancedSpSkillData;
      if (advSkill != null && advSkill.astVerId != 0)
      {
        skills.Add(advSkill);
      }

      foreach (SkillData skill in skills)
      {
        SkillData.Type skillType = (SkillData.Type)skill.type;
        switch (skillType)
        {
          case SkillData.Type.ChainSlashAll:
          case SkillData.Type.FLDAttack:
            {
              // The first nonzero attribute flag, checked in fire, water, thunder, dark, light
              // order, picks index 0 to 4. For example, fire 0 and water 3 gives 1. With no flag
              // set, attrIndex stays -1, which is also the helper's default.
              int attrIndex = -1;

              if (skill.fire != 0)
              {
                attrIndex = 0;
              }
              else if (skill.water != 0)
              {
                attrIndex = 1;
              }
              else if (skill.thunder != 0)
              {
                attrIndex = 2;
              }
              else if (skill.dark != 0)
              {
                attrIndex = 3;
              }
              else if (skill.light != 0)
              {
                attrIndex = 4;
              }

              downloadList.AddRange(GetAssetFileDataListFromSkillData(skill, attrIndex));
            }
            break;

          case SkillData.Type.BurstAttack:
          case SkillData.Type.EffectiveAttack: // 属性攻撃 これも一体攻撃扱いにする
            {
              // 属性攻撃スキルは攻撃カード（カードの属性とスキルの属性が一致）で属性つき
              int attr = card.attr;

              // 使用するスキルの攻撃力対象の属性を求める ★現状先頭ひとつ(攻撃対象の属性は、ターゲットが決定しないとテキストに表示されないので有効にしない)
              if (skill.fire != 0 || skill.water != 0 || skill.thunder != 0)
              {
              }
              else if (skill.dark != 0)
              {
                attr = 4;
              }
              else if (skill.light != 0)
              {
                attr = 3;
              }
              downloadList.AddRange(GetAssetFileDataListFromSkillData(skill, attr));
            }
            break;

          case SkillData.Type.UnifiedAttack:
            {
              //各スキルごとに最大2属性取得
              int heroAttr = Utils.GetAttrIndexByAttrBit(skill.MakeAttributeBit());
              // The hero side uses the skill's own attribute bits, while param2 is read as the
              // enemy-side bit field. Utils.GetAttrIndexByAttrBit converts both to indices.
              int enemyAttr = Utils.GetAttrIndexByAttrBit(skill.param2);
              downloadList.AddRange(GetAssetFileDataListFromSkillData(skill, heroAttr, enemyAttr));
            }
            break;

          default:
            // Every other skill type uses the card's main attribute and sub-attribute.
            downloadList.AddRange(GetAssetFileDataListFromSkillData(skill, card.attr, card.GetSubAttribute()));
            break;
        }
      }

      //覚醒スキル (有効な覚醒スキルを取得する)
      SkillData[] awakes = Utils.GetValidAwakeSkills(card);
      if (NeedBundleAwakeSkill(awakes))
      {
        downloadList.AddRange(GetAwakeSkillBundleList(awakes));
      }

      //限界突破状態での新規状態スキル追加（個別の演出を行う場合に対象とする）
      SkillData[] statusUpSkills = card.GetAdvancedStatusSkills();
      if (NeedBundleAwakeSkill(statusUpSkills))
      {
        downloadList.AddRange(GetAwakeSkillBundleList(statusUpSkills));
      }
    }

    //敵のスキル情報をアセットリストに追加
    foreach (EnemyData enemy in m_enemyList)
    {
      if (enemy.skill == null)
      {
        continue;
      }

      //必要なスキルのみフィルターする
      IEnumerable<EnemySkillData> enemyskillFilter = enemy.skill.Where<EnemySkillData>((skill) => { return (skill.astVerId > 0); });

      //FilterしたEnemySkillDataからアセットバージョンを抽出
      if (enemyskillFilter.Count() != 0)
      {
        foreach (EnemySkillData enemySkill in enemyskillFilter)
        {
          //アセットを追加
          downloadList.AddRange(GetAssetFileDataListFromEnemySkillData(enemySkill, enemy.attr));
        }
      }
    }

    // レイド共通のスキル(EF_EN_DamageGuard)を使用するかどうか判定する
    if (EL_Singleton<GameManager>.GetInstance().IsDefender() && raidSkillCommonAssetVerId > 0)
    {
      List<string> commonEffectAssets = new List<string>();
      commonEffectAssets.AddRange(AssetSkillCommon.GetCommonEffectsForRaid());

      //取得したアセットの数だけリストを拡張
      if (commonEffectAssets != null && commonEffectAssets.Count > 0)
      {
        foreach (string assetName in commonEffectAssets)
        {
          downloadList.Add(new AssetFileDataForSkill(assetName, raidSkillCommonAssetVerId, (int)AssetFileDataForSkill.SkillKind.SpecialSkill));
        }
      }
    }
    // 不浄属性表記
    for( int idx = 0; idx < m_enemyList.Count; ++idx )
    {
      // One shared entry is enough however many enemies have attribute -1, so the loop stops at
      // the first one.
      if( m_enemyList[idx].attr == -1 )
      {
        downloadList.Add( new AssetFileDataForSkill( "EF_EN_NonAttribute_mr6mrgfku3", 1, (int)AssetFileDataForSkill.SkillKind.EnemySkill ) );
        break;
      }
    }

    // 姫攻撃デッキステータスマイナス補正
    if (EL_Singleton<PlayersStatus>.I.GetIsEnableCostOverStatusDown() && EL_Singleton<GameManager>.I.IsCostOverDeckStatusDown())
    {
      downloadList.Add(new AssetFileDataForSkill("EF_PowerUp_2D_Face_ATKDown_8ynm78trp4", 1, (int)AssetFileDataForSkill.SkillKind.SpecialSkill));
    }


    // リレーション 取得対象のアセットを解消
    {
      // 敵の復活スキルを使用するかどうか判定する
      // リバイブ呪文がセットされている場合
      RevivalEffectData revivalData = EL_Singleton<GameManager>.GetInstance().GetRevivalEffectData();
      // A non-null but empty bundle name passes this check, but RequestDownloadBattleSkill later
      // skips entries with an empty FileName.
      if ( revivalData != null && revivalData.m_assetBundleName != null )
      {
        downloadList.Add( new AssetFileDataForSkill( revivalData.m_assetBundleName, revivalData.m_assetBundleVersion, (int)AssetFileDataForSkill.SkillKind.EnemySkill ) );
      }
    }

    // Co-op friend skills are read only when the session is not being resumed. Entries with -1 as
    // type or version are skipped, and the rest use the friend card's own attributes.
    if( EL_Singleton<GameManager>.GetInstance().IsCoop2P() &&
      EL_Singleton<Coop2PManager>.GetInstance() != null &&
      !EL_Singleton<Coop2PManager>.GetInstance().IsResume )
    {
      //合流中の助っ人の保有スキルを取得する
      Coop2PMemberData friendMemberData = EL_Singleton<Coop2PManager>.GetInstance().GetFriendMemberData();
      if (friendMemberData != null)
      {
        foreach (Coop2PUserCardInfoData userCardInfoData in friendMemberData.userInfo.Cards)
        {
          if (userCardInfoData != null)
          {
            foreach (Coop2PUserCardSkillInfoDta skillData in userCardInfoData.cardSkills)
            {
              if (skillData.skillType != -1 && skillData.assetVer != -1)
              {
                //カードの固有スキルを取得する
                downloadList.AddRange(GetAssetFileDataListFromMemberData(skillData.skillType, skillData.assetVer, userCardInfoData.cardAttr, userCardInfoData.cardSubAttr));
              }
            }
          }
        }
      }
    }

    {
      //使用するNPCのデータから使用スキルのアセット
      if (EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData() != null)
      {
        // Each NPC contributes its skill assets built with its own attributes. Its cutin is added
        // separately as a relation entry by GetAssetFileDataListFromRerationData.
        List<NpcData> npcList = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData().npcDataList;
        foreach (NpcData npcData in npcList)
        {
          int attr = npcData.attr;
          int subAttr = npcData.subAttr;

          downloadList.AddRange(GetAssetFileDataListFromSkillData(npcData.skillData, attr, subAttr));
        }

        //ハガン非常用ドローンのアセット
        List<AssetFileDataForSkill> haganPanicAssetFileList = GetHaganPanicAssetFileList(EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData());
        if (haganPanicAssetFileList != null && haganPanicAssetFileList.Count > 0)
        {
          downloadList.AddRange(haganPanicAssetFileList);
        }
      }

      //助っ人のロード
      if (m_deckCardList != null && questData.supporterList != null && questData.supporterList.Count > 0)
      {
        // Supporter skills are loaded unless the step's event play type is CPC. They are built
        // with attr and subAttr left at -1.
        bool isExistFriendChara = true;

        //CPC対象クエストでは色々なバトルタイプが出てくるので判定を変える
        if (questStepData != null && questStepData.eventInfo != null)
        {
          Consts.EVENT_DUNGEON_PLAY_TYPE eventDungeonPlayType = questStepData.eventInfo.eventDungeonPlayType;
          if (eventDungeonPlayType == Consts.EVENT_DUNGEON_PLAY_TYPE.CPC)
          {
            isExistFriendChara = false;
          }
        }

        if (isExistFriendChara)
        {
          for (int supIndex = 0; supIndex < questData.supporterList.Count; supIndex++)
          {
            SupporterData supporter = questData.supporterList[supIndex];
            if (supporter.battleAction == null)
            { continue; }
            if (supporter.battleAction.skillData == null)
            { continue; }
            SkillData skill = supporter.battleAction.skillData;

            if (skill != null)
            {
              downloadList.AddRange(GetAssetFileDataListFromSkillData(skill));
            }
          }
        }
      }

      // Unsupporter skills are always read when present, even for CPC steps, and are built with
      // mainAttr -1.
      if (questData.unSupporterList != null && questData.unSupporterList.Count > 0)
      {
        //敵のロード
        for (int supIndex = 0; supIndex < questData.unSupporterList.Count; supIndex++)
        {
          UnSupporterData supporter = questData.unSupporterList[supIndex];
          if (supporter.battleAction == null)
          { continue; }
          if (supporter.battleAction.skillData == null)
          { continue; }
          EnemySkillData skill = supporter.battleAction.skillData;

          if (skill != null)
          {
            downloadList.AddRange(GetAssetFileDataListFromEnemySkillData(skill));
          }
        }
      }
    }

    //エンドレス敵のロード

    EndlessBattleData endlessData = gameMgr.GetEndlessBattleData();
    // Endless battles add the skills of every enemy in their full enemy list, filtered the same
    // way as the registered enemies.
    if (endlessData != null)
    {
      ArrayList enemyDataList = gameMgr.GetEndlessBattleData().GetAllEnemyDataList();

      foreach (EnemyData enemy in enemyDataList)
      {
        if (enemy.skill == null)
        {
          continue;
        }

        //必要なスキルのみフィルターする
        IEnumerable<EnemySkillData> enemyskillFilter = enemy.skill.Where<EnemySkillData>((skill) => { return (skill.astVerId > 0); });

        //FilterしたEnemySkillDataからアセットバージョンを抽出
        if (enemyskillFilter.Count() != 0)
        {
          foreach (EnemySkillData enemySkill in enemyskillFilter)
          {
            //アセットを追加
            downloadList.AddRange(GetAssetFileDataListFromEnemySkillData(enemySkill, enemy.attr));
          }
        }
      }

      // One effect asset from the endless data is always added as an EnemySkill entry, whatever
      // enemies are listed.
      downloadList.Add(new AssetFileDataForSkill(endlessData.effectAssetName, endlessData.effectAssetVer, (int)AssetFileDataForSkill.SkillKind.EnemySkill));
    }

    //死亡後アクションアセットを作成
    AddDeathAfterActionAsset(ref downloadList);

    //スキルストックの効果音ロード
    if(questStepData != null && questStepData.eventInfo != null && questStepData.eventInfo.tnStActData != null)
    {
      // Each SkillStock buff adds the same fixed entry. The HashSet pass below collapses the
      // repeats only as far as the entries' equality allows.
      TurnStartActionData actData = questStepData.eventInfo.tnStActData;
      for (int i = 0, iCnt = actData.buffs.Count; i < iCnt; i++)
      {
        Card.BuffType tempType = actData.buffs[i].type;
        switch(tempType)
        {
          case Card.BuffType.SkillStock:
            downloadList.Add(new AssetFileDataForSkill("EF_CH_Stock_2ef5pg3wp3", 1, (int)AssetFileDataForSkill.SkillKind.SpecialSkill));
            break;
        }
      }
    }

    // 推し活ロード
    List<AssetFileDataForSkill> danceAssetFileList = GetExtraDancingAssetList();
    // Dance assets share one version, taken from the deck; see GetLatestDancingAssetVer.
    if (danceAssetFileList != null && danceAssetFileList.Count > 0)
    {
      downloadList.AddRange(danceAssetFileList);
    }

    //リレーション
    downloadList.AddRange(GetAssetFileDataListFromRerationData());

    // An empty list reports SKIP and never touches the ResourceManager or the download flag.
    if (downloadList.Count <= 0)
    {
      // 必要なアセットが存在しないので成功コールバック
      if (onEnd != null)
      {
        onEnd(SKILL_DOWNLOAD_SKIP);
      }
      return;
    }

    // 重複を排除する
    HashSet<AssetFileDataForSkill> hashSet = new HashSet<AssetFileDataForSkill>(downloadList);

    // 取得開始
    RequestDownloadBattleSkill(hashSet.ToList(), (int state) =>
    {
      // onEnd receives whatever state RequestDownloadBattleSkill reports, including FAILED when
      // another download is still running.
      if (onEnd != null)
      {
        onEnd(state);
      }
    });
  }

  /// <summary>
  /// Returns null unless the step is a HAGAN_PANIC event whose eventData is an EventData_Hagan4.
  /// Otherwise it builds entries for each panic enemy skill with default attributes. DownloadSkill
  /// treats a null result and an empty one the same way.
  /// </summary>
  private static List<AssetFileDataForSkill> GetHaganPanicAssetFileList(QuestStepData questStepData)
  {
    if (questStepData == null || questStepData.eventInfo == null || questStepData.eventInfo.eventData == null)
    {
      return null;
    }

    if (questStepData.eventInfo.eventDungeonPlayType != Consts.EVENT_DUNGEON_PLAY_TYPE.HAGAN_PANIC)
    {
      return null;
    }

    EventData_Hagan4 eventData = questStepData.eventInfo.eventData as EventData_Hagan4;
    if (eventData == null)
    {
      return null;
    }

    //パニック対象の敵のスキルアセットを取得
    SkillData[] AllPanicEnemyDataList = eventData.enemyPanicSkillDatas;
    List<AssetFileDataForSkill> eventAssetList = new List<AssetFileDataForSkill>();
    for (int i = 0, iCnt = AllPanicEnemyDataList.Length; i < iCnt; i++)
    {
      eventAssetList.AddRange(BattleSkillManager.GetAssetFileDataListFromSkillData(AllPanicEnemyDataList[i]));
    }

    return eventAssetList;
  }

  /// <summary>
  /// Turns one SkillData into SpecialSkill entries that all share its astVerId. Names come from
  /// SkillData.GetSpSkillAssetBundleNameList for the type and attributes. A through-break name is
  /// added when the skill has one, and the charge-skill names are added when it is a charge skill.
  /// A null skillData yields an empty list, never null.
  /// </summary>
  private static List<AssetFileDataForSkill> GetAssetFileDataListFromSkillData(SkillData skillData, int attr = -1, int subAttr = -1)
  {
    List<AssetFileDataForSkill> downloadList = new List<AssetFileDataForSkill>();
    if (skillData != null)
    {
      List<string> spSkillAssetBundleNameList = new List<string>();  // すでに重複削除されている
      spSkillAssetBundleNameList.AddRange(SkillData.GetSpSkillAssetBundleNameList(skillData.type, attr, subAttr));

      // 貫通スキルの場合はスキル名文字破壊が出る
      if (SkillData.HasThroughSkill(skillData))
      {
        string breakBundleName = SkillData.GetThroughBreakBundleName(SkillData.GetThroughType(skillData));
        if (!string.IsNullOrEmpty(breakBundleName))
        {
          spSkillAssetBundleNameList.Add(breakBundleName);
        }
      }

      // チャージスキルの場合はスキル名文字破壊、演出で使用するアセットを追加で読み込む
      if (SkillData.IsChargeSkill(skillData))
      {
        List<string> chargeBundleList = SkillData.GetChargeSkillBundleName();
        spSkillAssetBundleNameList.AddRange(chargeBundleList);
      }

      //存在したリストだけ処理を続行する
      foreach (string assetName in spSkillAssetBundleNameList)
      {
        AssetFileDataForSkill addAssetFileData = new AssetFileDataForSkill(assetName, skillData.astVerId, (int)AssetFileDataForSkill.SkillKind.SpecialSkill);
        //　デバフ性能是正対応パッチ：自前のリソースを生成して以下の条件に合致する場合、バンドルエフェクトオブジェクトのマージを行う
        //  属性弱体：EF_CH_WeakenAttr_6nnui8y1やEF_CH_WeakenAttrArea_arsw29doなどの各属性コピー版
        //　ターゲットとして属性が理合するもの
        if (BattleSkillManager.IsUsedForSpecialSkill(assetName))
        {
          AssetFileDataForSkill enemyAssetForSkill = GetEnemyAssetUsedForSpecialSkill(skillData);
          if (enemyAssetForSkill != null)
          {
            downloadList.Add(enemyAssetForSkill);
          }
        }

        if (addAssetFileData != null)
        {
          downloadList.Add(addAssetFileData);
        }
      }
    }

    return downloadList;
  }

  /// <summary>
  /// Maps the skill's attribute bits to a single enemy weaken asset. The code's own comments label
  /// bits 1, 2, 4, 8 and 16 as fire, water, thunder, dark and light, and 31 as all attributes,
  /// which returns null. Each later check overwrites the earlier result, so the highest set bit
  /// decides. For example, 5 (bits 1 and 4) gives the thunder asset, and 0 gives null.
  /// </summary>
  private static AssetFileDataForSkill GetEnemyAssetUsedForSpecialSkill(SkillData skillData)
  {
    int attrBit = skillData.MakeAttributeBit();

    AssetFileDataForSkill addAssetFileData = null;

    // 全属性の場合
    if (attrBit == 31)
    {
      // 属性指定の存在しない実行型スキルアセットがあるかもしれないので
      // 全属性の場合はなにもしない。
      return addAssetFileData;
    }

    if ((attrBit & 1) > 0)
    {
      //火
      addAssetFileData = new AssetFileDataForSkill("EF_EN_WeakenAttr_Fire_woapymhn", skillData.astVerId, (int)BattleSkillManager.AssetFileDataForSkill.SkillKind.EnemySkill);
    }

    if ((attrBit & 2) > 0)
    {
      //水
      addAssetFileData = new AssetFileDataForSkill("EF_EN_WeakenAttr_Water_9xfodjk4", skillData.astVerId, (int)BattleSkillManager.AssetFileDataForSkill.SkillKind.EnemySkill);
    }

    if ((attrBit & 4) > 0)
    {
      //雷
      addAssetFileData = new AssetFileDataForSkill("EF_EN_WeakenAttr_Thunder_h5trbvjc", skillData.astVerId, (int)BattleSkillManager.AssetFileDataForSkill.SkillKind.EnemySkill);
    }

    if ((attrBit & 8) > 0)
    {
      //闇
      addAssetFileData = new AssetFileDataForSkill("EF_EN_WeakenAttr_Dark_vwmpx8ga", skillData.astVerId, (int)BattleSkillManager.AssetFileDataForSkill.SkillKind.EnemySkill);
    }

    if ((attrBit & 16) > 0)
    {
      //光
      addAssetFileData = new AssetFileDataForSkill("EF_EN_WeakenAttr_Light_d9dsx73i", skillData.astVerId, (int)BattleSkillManager.AssetFileDataForSkill.SkillKind.EnemySkill);
    }

    return addAssetFileData;
  }

  /// <summary>
  /// Same name lookup as GetAssetFileDataListFromSkillData, but from raw type and version numbers.
  /// It adds none of the through, charge or weaken extras.
  /// </summary>
  private List<AssetFileDataForSkill> GetAssetFileDataListFromMemberData(int type, int assetVer, int cardAttr = -1, int subAttr = -1)
  {
    List<AssetFileDataForSkill> downloadList = new List<AssetFileDataForSkill>();
    
    List<string> spSkillAssetBundleNameList = new List<string>();  // すでに重複削除されている
    spSkillAssetBundleNameList.AddRange(SkillData.GetSpSkillAssetBundleNameList(type, cardAttr, subAttr));
    
    //存在したリストだけ処理を続行する
    foreach (string assetName in spSkillAssetBundleNameList)
    {
      AssetFileDataForSkill addAssetFileData = new AssetFileDataForSkill(assetName, assetVer, (int)AssetFileDataForSkill.SkillKind.SpecialSkill);
      if (addAssetFileData != null)
      {
        downloadList.Add(addAssetFileData);
      }
    }
    
    return downloadList;
  }

  /// <summary>
  /// Returns true as soon as one non-null entry with a nonzero astVerId has a type listed here.
  /// This list must match the cases in GetAwakeSkillBundleList. A type listed only here produces no
  /// entries, and a type handled only in the builder is never reached unless some other skill on
  /// the card passes this check.
  /// </summary>
  private bool NeedBundleAwakeSkill(SkillData[] awakes)
  {
    if (awakes != null)
    {
      foreach (SkillData awake in awakes)
      {
        if (awake == null)
        { continue; }

        if (awake.astVerId == 0)
        { continue; }

        SkillData.AwakeType awakeType = (SkillData.AwakeType)awake.type;

        switch (awakeType)
        {
          case SkillData.AwakeType.ChainProtection:
          case SkillData.AwakeType.LegendGringlard:
          case SkillData.AwakeType.LegendAcacia:
          case SkillData.AwakeType.LegendIgunima:
          case SkillData.AwakeType.LegendEclair:
          case SkillData.AwakeType.LegendDragonMode:
          case SkillData.AwakeType.QuestStartDragonEffect:
          case SkillData.AwakeType.LegendMusicRecoverHpAfterBattle:
          case SkillData.AwakeType.LegendAtkUpRecoverDamageBlock:
          case SkillData.AwakeType.LegendAttackUpRecover:
          case SkillData.AwakeType.LegendDamageBlock:
          case SkillData.AwakeType.LegendDelay:
          case SkillData.AwakeType.LegendHpReduseAttackUp:
          case SkillData.AwakeType.LegendAtkUpPassiveDmgUpDmgBlck:
          case SkillData.AwakeType.LegendDeathWarrant:
          case SkillData.AwakeType.RarelyLegendMode:
          case SkillData.AwakeType.GateDefenders:
          case SkillData.AwakeType.RewindQuiz:
          case SkillData.AwakeType.LegendCriticalUp:
          case SkillData.AwakeType.KillEnemyRecover:
          case SkillData.AwakeType.KillEnemyDamageEnhance:
          case SkillData.AwakeType.KillEnemyChainProtection:
          case SkillData.AwakeType.KillEnemyChainBoost:
          case SkillData.AwakeType.KillEnemyHPReduce:
            return true;
        }
      }
    }

    return false;
  }

  /// <summary>
  /// Emits fixed asset names for each awake type, all with the skill's own astVerId and
  /// SpecialSkill kind. Null entries and entries with astVerId 0 are skipped. Some types emit
  /// several names, and two types emit the same name, so one name can appear with different
  /// versions.
  /// </summary>
  private List<AssetFileDataForSkill> GetAwakeSkillBundleList(SkillData[] awakes)
  {
    List<AssetFileDataForSkill> downloadList = new List<AssetFileDataForSkill>();

    int skillKind = (int)AssetFileDataForSkill.SkillKind.SpecialSkill;

    if (awakes != null)
    {
      foreach (SkillData awake in awakes)
      {
        if (awake == null)
        { continue; }

        if (awake.astVerId == 0)
        { continue; }

        SkillData.AwakeType awakeType = (SkillData.AwakeType)awake.type;

        switch (awakeType)
        {
          case SkillData.AwakeType.ChainProtection:
            downloadList.Add(new AssetFileDataForSkill("EF_ChainProtection_Guard_iwn355sgif", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.LegendGringlard:
            downloadList.Add(new AssetFileDataForSkill("EF_SchoolEmblem_Gringlard_9bfc360srn", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.LegendAcacia:
            downloadList.Add(new AssetFileDataForSkill("EF_SchoolEmblem_Acacia_wdnbq8as6a", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.LegendIgunima:
            downloadList.Add(new AssetFileDataForSkill("EF_SchoolEmblem_Igunima_ea0Ibg87kb", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.LegendEclair:
            downloadList.Add(new AssetFileDataForSkill("EF_SchoolEmblem_Eclair_dza4nz1qam", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.LegendDragonMode:
            downloadList.Add(new AssetFileDataForSkill("EF_ChangeMode_DragonBoost_loxmyjruux", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.QuestStartDragonEffect:
            downloadList.Add(new AssetFileDataForSkill("EF_Fast_DragonChain_x1yc63vwjy", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.LegendMusicRecoverHpAfterBattle:
            downloadList.Add(new AssetFileDataForSkill("EF_MusicHznMk_4d7v3lx2an", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.LegendAtkUpRecoverDamageBlock:
            downloadList.Add(new AssetFileDataForSkill("EF_DominationEyes_Dual_c2u92wdk", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.LegendAttackUpRecover:
            downloadList.Add(new AssetFileDataForSkill("EF_DominationEyes_AtkUp_Heal_ui50gmykaj", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.LegendDamageBlock:
            downloadList.Add(new AssetFileDataForSkill("EF_DominationEyes_DamageBlock_7j9etd0b2k", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.LegendAtkUpPassiveDmgUpDmgBlck:
            downloadList.Add(new AssetFileDataForSkill("EF_DominationEyes_Dual_c2u92wdk", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.LegendDelay:
            downloadList.Add(new AssetFileDataForSkill("EF_DominationEyes_Delay_2ez3bj3abo", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.LegendHpReduseAttackUp:
            downloadList.Add(new AssetFileDataForSkill("EF_DominationEyes_HpReduse_ry9d3g79qm", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.LegendDeathWarrant:
            downloadList.Add(new AssetFileDataForSkill("EF_DominationEyes_Gae_xcnbduyy", awake.astVerId, skillKind));
            downloadList.Add(new AssetFileDataForSkill("EF_DeathWarrant_zqa5yalkgh", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.RarelyLegendMode:
            downloadList.Add(new AssetFileDataForSkill("EF_rarelyLegendMode_ng8p0kx3", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.GateDefenders:
            downloadList.Add(new AssetFileDataForSkill("EF_GateDefenders_0g4hpw5e", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.RewindQuiz:
            downloadList.Add(new AssetFileDataForSkill("EF_RedoAnswer_s558u2ay", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.LegendCriticalUp:
            downloadList.Add(new AssetFileDataForSkill("EF_Excalibur_CriticalUp_ixw5y426", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.KillEnemyRecover:
            downloadList.Add(new AssetFileDataForSkill("EF_MarelessReverie_Recover_atquu9xd", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.KillEnemyDamageEnhance:
            downloadList.Add(new AssetFileDataForSkill("EF_MarelessReverie_AttackBoost_4rxu1fru", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.KillEnemyChainProtection:
            // This type also pulls the chain-protection start, loop, end and guard assets. The
            // guard asset has the same name that ChainProtection emits.
            downloadList.Add(new AssetFileDataForSkill("EF_MarelessReverie_ChainProtection_gcgu4y5z", awake.astVerId, skillKind));
            downloadList.Add(new AssetFileDataForSkill("EF_ChainProtection_Start_fjeatumii6", awake.astVerId, skillKind));
            downloadList.Add(new AssetFileDataForSkill("EF_ChainProtection_Loop_3r9nfv31s7", awake.astVerId, skillKind));
            downloadList.Add(new AssetFileDataForSkill("EF_ChainProtection_End_tjmweqvitp", awake.astVerId, skillKind));
            downloadList.Add(new AssetFileDataForSkill("EF_ChainProtection_Guard_iwn355sgif", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.KillEnemyChainBoost:
            downloadList.Add(new AssetFileDataForSkill("EF_MarelessReverie_ChainPlus_vw0ulrm8", awake.astVerId, skillKind));
            break;

          case SkillData.AwakeType.KillEnemyHPReduce:
            downloadList.Add(new AssetFileDataForSkill("EF_MarelessReverie_HpReduce_k257t0rw", awake.astVerId, skillKind));
            break;
        }
      }
    }

    return downloadList;
  }

  /// <summary>
  /// Builds entries for one enemy skill: names for its type and main attribute from EnemySkillData,
  /// plus attribute-specific extras from GetAssetFileDataListFromEnemySkillAttrData. All entries
  /// use the skill's astVerId. A null skill gives an empty list.
  /// </summary>
  private List<AssetFileDataForSkill> GetAssetFileDataListFromEnemySkillData(EnemySkillData enemySkillData, int mainAttr = -1)
  {
    List<AssetFileDataForSkill> assetFileDataForSkillList = new List<AssetFileDataForSkill>();

    if (enemySkillData != null)
    {
      List<string> assetList = new List<string>();

      //Type属性から必要なアセットを取得
      assetList.AddRange(EnemySkillData.GetEnemySkillAssetBundleNameList(enemySkillData.type, mainAttr));

      //属性を参照する必要がある場合
      assetList.AddRange(GetAssetFileDataListFromEnemySkillAttrData(enemySkillData));

      //実際に使用される可能性のあるアセットのみ表示
      foreach (string assetName in assetList)
      {
        int kind = (int)AssetFileDataForSkill.SkillKind.EnemySkill;     // 変更無し
        // Names matched by IsUsedForEnemySkill switch to SpecialSkill kind, so
        // RequestDownloadBattleSkill builds their bundle name with MakeSpSkillString. At play time
        // they are then found through the special-skill key, as in SearchSSResourceAndInstantiate
        // or SearchBundleEffectObject, not through the enemy-skill key.
        if (IsUsedForEnemySkill(assetName))
        {
          kind = (int)AssetFileDataForSkill.SkillKind.SpecialSkill;   // 敵実行型一元化に伴いSpecialSkillに変更
        }

        AssetFileDataForSkill assetFileData = new AssetFileDataForSkill(assetName, enemySkillData.astVerId, kind);
        if (assetFileData != null)
        {
          assetFileDataForSkillList.Add(assetFileData);
        }
      }
    }

    return assetFileDataForSkillList;
  }

  /// <summary>
  /// Only two enemy skill types add extras here; every other type returns an empty list.
  /// </summary>
  private List<string> GetAssetFileDataListFromEnemySkillAttrData(EnemySkillData enemySkillData)
  {
    List<string> assetList = new List<string>();

    // 属性ガード(補正フラグを見て処理する)
    if (enemySkillData.type == (int)EnemySkillData.Type.AttrIncreaseGuard)
    {
      //補正系で判定
      int attrIndex = -1;

      if (enemySkillData.fire != 0)
      {
        attrIndex = 0;
      }
      else if (enemySkillData.water != 0)
      {
        attrIndex = 1;
      }
      else if (enemySkillData.thunder != 0)
      {
        attrIndex = 2;
      }
      else if (enemySkillData.dark != 0)
      {
        attrIndex = 3;
      }
      else if (enemySkillData.light != 0)
      {
        attrIndex = 4;
      }

      string effectAssetName = EnemySkillData.GetAttrIncreaseGuardEffectAssetName(attrIndex);
      //存在チェック
      if (!String.IsNullOrEmpty(effectAssetName))
      {
        assetList.Add(effectAssetName);
        // The gauge asset is added alongside every guard effect that resolves to a name.
        assetList.Add("EF_EN_AttrIncreaseGuard_Gauge_7rcxs0a8");
      }
    }
    // 全弱体化
    else if (enemySkillData.type == (int)EnemySkillData.Type.WeakenAttribute)
    {
      // Unlike GetEnemyAssetUsedForSpecialSkill, each set bit adds its own asset. For example,
      // flag 5 adds both the fire asset and the thunder asset, as labelled by the comments below.
      int attrBit = enemySkillData.MakeAttributeFlag();

      if ((attrBit & 1) > 0)
      {
        //火
        assetList.Add("EF_EN_WeakenAttr_Fire_woapymhn");
      }

      if ((attrBit & 2) > 0)
      {
        //水
        assetList.Add("EF_EN_WeakenAttr_Water_9xfodjk4");
      }

      if ((attrBit & 4) > 0)
      {
        //雷
        assetList.Add("EF_EN_WeakenAttr_Thunder_h5trbvjc");
      }

      if ((attrBit & 8) > 0)
      {
        //闇
        assetList.Add("EF_EN_WeakenAttr_Dark_vwmpx8ga");
      }

      if ((attrBit & 16) > 0)
      {
        //光
        assetList.Add("EF_EN_WeakenAttr_Light_d9dsx73i");
      }
    }
    return assetList;
  }
  
  /// <summary>
  /// Collects sub-effect names from every SpSupportData the GameManager reports and tags them all
  /// with one version from GetLatestDancingAssetVer. Returns an empty list, never null, when there
  /// is nothing to add. The HashSet pass runs only for two or more entries, because a single entry
  /// can't repeat.
  /// </summary>
  private List<AssetFileDataForSkill> GetExtraDancingAssetList()
  {
    List<AssetFileDataForSkill> downloadList = new List<AssetFileDataForSkill>();

    List<string> assetNameList = new List<string>();
    SpSupportData[] supDatas = EL_Singleton<GameManager>.I.GetCharSpSupportDataList();
    if (supDatas == null || supDatas.Length < 1)
    {
      return downloadList;
    }

    for (int i = 0, iCnt = supDatas.Length; i < iCnt; ++i)
    {
      assetNameList.AddRange(SkillData.GetSpSupportSubEffects(supDatas[i]));
    }

    if (assetNameList.Count < 1)
    {
      return downloadList;
    }

    int danceAssetVer = GetLatestDancingAssetVer();

    for (int i = 0, iCnt = assetNameList.Count; i < iCnt; ++i)
    {
      downloadList.Add(new AssetFileDataForSkill(assetNameList[i], danceAssetVer, (int)AssetFileDataForSkill.SkillKind.SpecialSkill));
    }

    if (downloadList.Count < 2)
    {
      return downloadList;
    }

    HashSet<AssetFileDataForSkill> hashSet = new HashSet<AssetFileDataForSkill>(downloadList);
    return hashSet.ToList();
  }

  /// <summary>
  /// Returns the highest astVerId among the deck's SpSupport special skills, base and advanced,
  /// with a floor of 1. For example, versions 3 and 5 give 5, and a deck with no SpSupport skill
  /// gives 1. Because of Mathf.Max, a version of 0 or below can't pull the result under 1.
  /// </summary>
  private int GetLatestDancingAssetVer()
  {
    int latestAssetVer = 1;

    for (int i = 0, iCnt = m_deckCardList.Count; i < iCnt; ++i)
    {
      SkillData spSkill = m_deckCardList[i].spSkillData;
      if (spSkill != null && spSkill.type == (int)SkillData.Type.SpSupport)
      {
        latestAssetVer = Mathf.Max(latestAssetVer, spSkill.astVerId);
      }

      // The advanced skill is considered only when the card reports HasAdvancedSpSkill.
      if (m_deckCardList[i].HasAdvancedSpSkill)
      {
        SkillData advSpSkill = m_deckCardList[i].m_advancedSpSkillData;
        if (advSpSkill != null && advSpSkill.type == (int)SkillData.Type.SpSupport)
        {
          latestAssetVer = Mathf.Max(latestAssetVer, advSpSkill.astVerId);
        }
      }
    }

    return latestAssetVer;
  }

  /// <summary>
  /// Adds one fixed EnemySkill entry at version 1 if any registered enemy has at least one
  /// death-after gambit; the break keeps it to one entry. Only m_enemyList is scanned, not endless
  /// enemies or unsupporters.
  /// </summary>
  private void AddDeathAfterActionAsset(ref List<AssetFileDataForSkill> downloadList)
  {
    for (int i = 0; i < m_enemyList.Count; i++)
    {
      var enemyData = m_enemyList[i];

      if (enemyData == null || enemyData.ai == null)
        continue;

      // 死亡後に行動する敵が存在するか判定する。
      if (enemyData.ai.deathAfterGambits != null && enemyData.ai.deathAfterGambits.Length > 0)
      {
        downloadList.Add(new AssetFileDataForSkill("EF_DeathAfterAction_lzwr3rvn", 1, (int)AssetFileDataForSkill.SkillKind.EnemySkill));
        break;
      }
    }

    return;
  }

  /// <summary>
  /// Relation entries: one cutin per NPC in the current step, then the SingleQTE assets from the
  /// step's list and from the GameManager's whole list. Returns an empty list when there is no
  /// current step.
  /// </summary>
  private List<AssetFileDataForSkill> GetAssetFileDataListFromRerationData()
  {
    List<AssetFileDataForSkill> downloadList = new List<AssetFileDataForSkill>();

    // クエストは必須のリレーション情報が取れるはず。リレーション情報のある箇所でしか使われないはず
    if (EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData() != null)
    {
      QuestStepData questStepData = EL_Singleton<GameManager>.GetInstance().GetCurrentQuestStepData();

      // NPC用の各シーンの演出
      List<NpcData> list = questStepData.npcDataList;
      foreach (NpcData npcData in list)
      {
        AssetFileDataForSkill assetData = new AssetFileDataForSkill(npcData.assetName, npcData.assetVer
          , (int)AssetFileDataForSkill.SkillKind.RelaationSkill, (int)AssetFileDataForSkill.RerationKind.Cutin);
        downloadList.Add(assetData);
      }

      // SingleQTE用演出リレーション登録
      GetAssetFileDataListFromRerationData_SingleQTE(downloadList, questStepData.singleQteList);
      GetAssetFileDataListFromRerationData_SingleQTE(downloadList, EL_Singleton<GameManager>.I.GetWholeSingleQteList());
    }

    return downloadList;
  }

  // SingleQTE演出リレーション情報を登録する
  private void GetAssetFileDataListFromRerationData_SingleQTE(List<AssetFileDataForSkill> dataList, List<SingleQteData> singleQteList)
  {
    // Appends to dataList instead of returning a list. A null or empty QTE list adds nothing.
    if (singleQteList == null || singleQteList.Count < 1)
    {
      return;
    }

    // 同時再生禁止対象のため、すべてリレーション識別として
    for (int i = 0; i < singleQteList.Count; i++)
    {
      SingleQteData singleQte = singleQteList[i];
      // The effect asset and the extra asset names both use SingleQteEffect, so they go through
      // MakeSingleQteEffectString; only uiAsset uses SingleQteUI. All three share the QTE's
      // assetVer.
      if ( !string.IsNullOrEmpty( singleQte.effectAsset ) )
      {
        AssetFileDataForSkill dataEffect = new AssetFileDataForSkill( singleQte.effectAsset, singleQte.assetVer
          , (int)AssetFileDataForSkill.SkillKind.RelaationSkill
          , (int)AssetFileDataForSkill.RerationKind.SingleQteEffect );
        dataList.Add( dataEffect );
      }

      if ( !string.IsNullOrEmpty( singleQte.uiAsset ) )
      {
        AssetFileDataForSkill dataUi = new AssetFileDataForSkill( singleQte.uiAsset, singleQte.assetVer
          , (int)AssetFileDataForSkill.SkillKind.RelaationSkill
          , (int)AssetFileDataForSkill.RerationKind.SingleQteUI);
        dataList.Add( dataUi );
      }

      foreach( KeyValuePair<string, string> fl in singleQte.otherAssetNames )
      {
        // Empty values in otherAssetNames are skipped. The dictionary keys are not used.
        if ( !string.IsNullOrEmpty( fl.Value ) )
        {
          AssetFileDataForSkill dataAsset = new AssetFileDataForSkill( fl.Value, singleQte.assetVer
            , (int)AssetFileDataForSkill.SkillKind.RelaationSkill
            , (int)AssetFileDataForSkill.RerationKind.SingleQteEffect );
          dataList.Add( dataAsset );
        }
      }
    }
  }

  /// <summary>
  /// バトルで使用するスキル素材をバックグラウンドダウンロードで取得する
  /// </summary>
  /// <param name="downloadList"></param>
  /// <param name="onComplete"></param>
  public void RequestDownloadBattleSkill(List<AssetFileDataForSkill> downloadList, System.Action<int> onComplete)
  {
    // A second request while one is running is refused at once with FAILED. The running request's
    // callback is left in place.
    if (m_isDownloadBattleSkill)
    {
      onComplete(SKILL_DOWNLOAD_FAILED);
      return;
    }

    // An empty list reports SUCCEEDED synchronously, without calling the ResourceManager.
    if (downloadList == null || downloadList.Count == 0)
    {
      onComplete(SKILL_DOWNLOAD_SUCCEEDED);
      return;
    }

    // Stored before the filtering below. The early returns after this point call onComplete
    // directly instead of going through CallbackDownloadCompleteBattleSkill.
    m_onCompleteDownloadBattleSkill = onComplete;

    // 通常ダウンロードの実行
    List<LoadCommand> commandList = new List<LoadCommand>();

    // Entries with an empty FileName or an unhandled kind are dropped. For example, kind
    // RelaationSkill with RerationKind None gives an empty bundle name and is skipped.
    foreach (AssetFileDataForSkill data in downloadList)
    {
      if (string.IsNullOrEmpty(data.FileName))
      {
        continue;
      }

      string bundleName = string.Empty;

      AssetFileDataForSkill.SkillKind kind = (AssetFileDataForSkill.SkillKind)data.SkillKindType;
      switch (kind)
      {
        case AssetFileDataForSkill.SkillKind.SpecialSkill:
        case AssetFileDataForSkill.SkillKind.AwakeSkill:
          bundleName = Utils.MakeSpSkillString(data.FileName);
          break;

        case AssetFileDataForSkill.SkillKind.EnemySkill:
          bundleName = Utils.MakeEnemySkillString(data.FileName);
          break;

        case AssetFileDataForSkill.SkillKind.RelaationSkill:
          bundleName = MakeRerationSkillString(data.FileName, data.RerationKindType);
          break;
      }

      if (string.IsNullOrEmpty(bundleName))
      {
        continue;
      }
      commandList.Add(new LoadCommand(bundleName, data.VersionId, string.Empty));
    }

    // When every entry was filtered out, the request still counts as a success.
    if (commandList.Count == 0)
    {
      // ダウンロードするものがないので成功

      onComplete(SKILL_DOWNLOAD_SUCCEEDED);
      return;
    }

    // リソースマネージャー
    ResourceManager mgr = EL_Singleton<ResourceManager>.GetInstance();
    // While a full download is in progress, the request is refused with FAILED instead of being
    // queued.
    if (mgr.IsDownloadingAll)
    {
      // ダウンロード中は失敗にする
      onComplete(SKILL_DOWNLOAD_FAILED);
      return;
    }

    // The flag is raised only here, right before handing off, so every earlier return leaves it
    // false. CallbackDownloadCompleteBattleSkill lowers it again.
    m_isDownloadBattleSkill = true;
    // ダウンロード開始

    mgr.Load(commandList, OnCompleteDownloadBattleSkill);
  }

  // リレーション用アセットのファイル名作成
  private string MakeRerationSkillString(string fileName, int kind)
  {
    // Only the three relation kinds have a builder; None or any other value gives an empty string.
    switch ((AssetFileDataForSkill.RerationKind)kind)
    {
      case AssetFileDataForSkill.RerationKind.Cutin:
        return Utils.MakeSkillCutinString(fileName);

      case AssetFileDataForSkill.RerationKind.SingleQteEffect:
        return Utils.MakeSingleQteEffectString(fileName);

      case AssetFileDataForSkill.RerationKind.SingleQteUI:
        return Utils.MakeSingleQteUIString(fileName);
    }

    return string.Empty;
  }

  /// <summary>
  /// 取得完了時のコールバック
  /// </summary>
  /// <param name="resourceHolderList"></param>
  void OnCompleteDownloadBattleSkill(Dictionary<string, ResourceHolder> resourceHolderList)
  {
    // 取得したリソースを保持
    if (resourceHolderList == null || resourceHolderList.Count <= 0)
    {
      // 取得失敗
      CallbackDownloadCompleteBattleSkill(SKILL_DOWNLOAD_FAILED);
      return;
    }

    // Replaces the dictionary outright instead of merging into it. ReleaseBattleSkillHolderAll
    // disposes only the holders in the current dictionary.
    m_skillHolderList = resourceHolderList;

    CallbackDownloadCompleteBattleSkill(SKILL_DOWNLOAD_SUCCEEDED);
  }

  // ダウンロード完了通知
  void CallbackDownloadCompleteBattleSkill(int state)
  {
    // The callback runs before the flag drops, so a new request made from inside the callback is
    // still refused with FAILED.
    if (m_onCompleteDownloadBattleSkill != null)
    {
      m_onCompleteDownloadBattleSkill(state);
      m_onCompleteDownloadBattleSkill = null;
    }

    m_isDownloadBattleSkill = false;
  }

  // バトルで使用しているスキル素材を開放する
  public void ReleaseBattleSkillHolderAll()
  {
    // Destroys the cached roots, disposes every holder and nulls the dictionary, clears the
    // registered cards and enemies, then destroys the indexed children. Destroy is deferred to the
    // end of the frame, so children of roots destroyed above still compare non-null here and get
    // their own Destroy call.
    if (m_bundleEffectList != null)
    {
      foreach (string key in m_bundleEffectList.Keys)
      {
        if (m_bundleEffectList[key] != null)
        {
          GameObject.Destroy(m_bundleEffectList[key]);
        }
      }

      m_bundleEffectList.Clear();
    }

    if (m_skillHolderList != null)
    {
      foreach (ResourceHolder holder in m_skillHolderList.Values)
      {
        if (holder != null)
        {
          holder.Dispose();
        }
      }

      m_skillHolderList.Clear();
      // Left null instead of empty. Readers check for null, and the next download completion
      // assigns a new dictionary.
      m_skillHolderList = null;
    }

    m_deckCardList.Clear();
    m_enemyList.Clear();

    if (m_bundleObjectList != null)
    {
      foreach (string key in m_bundleObjectList.Keys)
      {
        if (m_bundleObjectList[key] != null)
        {
          GameObject.Destroy(m_bundleObjectList[key]);
        }
      }
      m_bundleObjectList.Clear();
    }
  }

  public bool IsDeckCardList()
  {
    // True only when at least one card has been registered since the last release.
    return (m_deckCardList != null) && (m_deckCardList.Count > 0);
  }

  /// <summary>
  /// 0座標にダウンロードした素材の演出を再生する
  /// 第1引数にアセットバンドルの名前を指定する
  /// </summary>
  public void PlayEffectOnZero(string assetName)
  {
    // Uses the indexed bundle children, so the matching Make...BundleResourceList call must have
    // run first. The instance is left unparented where Instantiate places it, explicitly
    // activated, and tracked for DeleteEffectGameObjectList.
    GameObject gobj = SearchAndInstantiate(assetName);
    if (gobj == null)
    {
      // 再生に失敗
      return;
    }
    m_effectGameObjectList.Add(gobj);

    gobj.SetActive(true);
    Utils.AttachNotifyObject(gobj, this.gameObject, false);
  }

  // ダウンロードした素材の敵向けの演出を再生する
  public void PlayEnemySkillOnEnemy(string assetName, Enemy enemy)
  {
    // Instantiates directly from the enemy-skill holder on every call, bypassing the bundle cache.
    // Assigning the parent first keeps the world pose; the local position and scale set next then
    // override it with the enemy's origin and unit scale.
    GameObject gobj = SearchESResourceAndInstantiate(assetName);
    if (gobj == null)
    {
      // 再生に失敗
      return;
    }
    m_effectGameObjectList.Add(gobj);

    gobj.transform.parent = enemy.transform;
    gobj.transform.localPosition = Vector3.zero;
    gobj.transform.localScale = Vector3.one;
  }

  // ダウンロードした素材の敵向けの演出をマージ済みのエフェクトから取得して再生する
  public void PlayEnemySkillOnEnemyFromBundleList(string assetName, Enemy enemy)
  {
    // Bundle-child counterpart of PlayEnemySkillOnEnemy. SetupEnemySkillOnEnemy also attaches the
    // notify object, which the holder-based version does not.
    GameObject gobj = SearchAndInstantiate(assetName);
    if (gobj == null)
    {
      // 再生に失敗
      return;
    }
    m_effectGameObjectList.Add(gobj);

    SetupEnemySkillOnEnemy(gobj, enemy);
  }

  public void SetupEnemySkillOnEnemy(GameObject target, Enemy enemy)
  {
    // Public so callers that create their own instance can apply the same notify attachment and
    // local pose.
    Utils.AttachNotifyObject(target, this.gameObject, false);

    target.transform.parent = enemy.transform;
    target.transform.localPosition = Vector3.zero;
    target.transform.localScale = Vector3.one;
  }

  // ダウンロードした素材のカードに対する演出を再生する
  public void PlayEffectOnCard(string assetName, Card card)
  {
    // Holder-based like PlayEnemySkillOnEnemy, but the card effect is offset by -0.1 on its local
    // z axis.
    GameObject gobj = SearchESResourceAndInstantiate(assetName);
    if (gobj == null)
    {
      // 再生に失敗
      return;
    }
    m_effectGameObjectList.Add(gobj);

    gobj.transform.parent = card.transform;
    gobj.transform.localPosition = new Vector3(0, 0, -0.1f);
    gobj.transform.localScale = Vector3.one;
  }

  // ダウンロードした素材のカードに対する演出を再生しGameObjectを返す
  public GameObject PlayEffectOnCardAndGetObject(string assetName, Card card)
  {
    // This instance is not tracked in m_effectGameObjectList, so DeleteEffectGameObjectList won't
    // remove it; the caller owns it.
    GameObject gobj = SearchESResourceAndInstantiate(assetName);
    if (gobj == null)
    {
      // 再生に失敗
      return null;
    }

    gobj.transform.parent = card.transform;
    gobj.transform.localPosition = new Vector3(0, 0, -0.1f);
    gobj.transform.localScale = Vector3.one;

    return gobj;
  }

  // ダウンロードした素材のカードに対する演出を遅延して再生する
  public void DelayPlayEffectOnCard(string assetName, Card card, float delayTime_sec) 
  {
    // Runs as a coroutine on this manager, so disabling or destroying the manager before the delay
    // ends cancels the effect. The card is read only when the delay expires.
    StartCoroutine(DelayMethod(delayTime_sec, ()=> 
      {
        PlayEffectOnCard(assetName, card);
      }
    ));
  }

  // ダウンロードした素材のデッキに対する演出を再生する
  public void PlayEffectOnDeck(string assetName, DeckManager deck)
  {
    // Deck effects sit at -1 on the deck's local z axis, with unit scale.
    GameObject gobj = SearchESResourceAndInstantiate(assetName);
    if (gobj == null)
    {
      // 再生に失敗
      return;
    }
    m_effectGameObjectList.Add(gobj);

    gobj.transform.parent = deck.transform;
    gobj.transform.localPosition = new Vector3(0, 0, -1);
    gobj.transform.localScale = Vector3.one;
  }

  // ダウンロードした素材の味方デッキにマージ済みのエフェクトから取得して再生する
  public void PlayEffectOnDeckFromBundleList(string assetName, DeckManager deck)
  {
    // Bundle-child counterpart of PlayEffectOnDeck; it also attaches the notify object through
    // SetupEffectOnDeck.
    GameObject gobj = SearchAndInstantiate(assetName);
    if (gobj == null)
    {
      // 再生に失敗
      return;
    }
    m_effectGameObjectList.Add(gobj);

    SetupEffectOnDeck(gobj, deck);
  }

  public void SetupEffectOnDeck(GameObject target, DeckManager deck)
  {
    Utils.AttachNotifyObject(target, this.gameObject, false);

    target.transform.parent = deck.transform;
    target.transform.localPosition = new Vector3(0, 0, -1);
    target.transform.localScale = Vector3.one;
  }

  // 指定カメラにダウンロードした素材の演出を再生する
  public void PlayEffectOnCamera(string assetName, GameObject camera)
  {
    // Unlike the card and deck versions, this one also resets local rotation, so the effect takes
    // the camera's orientation.
    GameObject gobj = SearchESResourceAndInstantiate(assetName);
    if (gobj == null)
    {
      // 再生に失敗
      return;
    }
    m_effectGameObjectList.Add(gobj);

    gobj.transform.parent = camera.transform;
    gobj.transform.localPosition = Vector3.zero;
    gobj.transform.localScale = Vector3.one;
    gobj.transform.localRotation = Quaternion.identity;
  }

  // ダウンロードした素材のカメラにマージ済みのエフェクトから取得して再生する
  public void PlayEffectOnCameraFromBundleList(string assetName, GameObject camera)
  {
    // Bundle-child counterpart of PlayEffectOnCamera; it also attaches the notify object through
    // SetupEffectOnCamera.
    GameObject gobj = SearchAndInstantiate(assetName);
    if (gobj == null)
    {
      // 再生に失敗
      return;
    }
    m_effectGameObjectList.Add(gobj);

    SetupEffectOnCamera(gobj, camera);
  }

  public void SetupEffectOnCamera(GameObject target, GameObject camera)
  {
    Utils.AttachNotifyObject(target, this.gameObject, false);

    target.transform.parent = camera.transform;
    target.transform.localPosition = Vector3.zero;
    target.transform.localScale = Vector3.one;
    target.transform.localRotation = Quaternion.identity;
  }

  public bool IsUsedForEnemySkill(string bundleName)
  {
    // String == is an exact ordinal comparison, so only these five names, with matching case,
    // switch an enemy-skill asset to SpecialSkill kind in GetAssetFileDataListFromEnemySkillData.
    bool isUsed = false;

    //判定条件は今のところ ダメージフィールド絡みだけ
    if (
      bundleName == "EF_PowerUp_2D_Face_HPDown_9sgychbj9a" ||
      bundleName == "EF_PowerUp_2D_Face_HPDownLoop_3spxla82v0" ||
      bundleName == "EF_PowerUp_2D_HPtxt_Down_ume8obmv7p" ||
      bundleName == "EF_PowerUp_2D_Face_ATKDown_8ynm78trp4" ||
      bundleName == "EF_PowerUp_2D_Face_ATKDownLoop_pnwm2yhoxg"
      )
    {
      isUsed = true;
    }

    return isUsed;
  }

  public static bool IsUsedForSpecialSkill(string bundleName)
  {
    // Static so the static GetAssetFileDataListFromSkillData can call it. A match triggers the
    // extra enemy weaken asset.
    bool isUsed = false;

    //判定条件は今のところ ダメージフィールド絡みだけ　必要な物はアセット名を個別に対応する。
    if (bundleName == "EF_CH_WeakenAttack_6zmjyj8z" )
    {
      isUsed = true;
    }

    return isUsed;
  }


  private IEnumerator DelayMethod(float delayTime_sec, System.Action action)
  {
    // WaitForSeconds counts scaled time, so a changed Time.timeScale stretches or shrinks the
    // delay.
    yield return new WaitForSeconds(delayTime_sec);
    action();
  }

  #region バンドル対策用追加メソッド
  public GameObject SearchBundleEffectObject(string assetName)
  {
    // Returns the cached root if there is one. Otherwise it instantiates the root from the
    // special-skill holder key, names it assetName, deactivates it and parents it under this
    // manager before caching, so later calls get the same inactive template. Returns null when the
    // holders are null or empty, the key is missing, or the resource is null or not a GameObject.
    if (m_bundleEffectList != null && m_bundleEffectList.ContainsKey(assetName))
    {
      return m_bundleEffectList[assetName];
    }

    if (m_skillHolderList == null || m_skillHolderList.Count <= 0)
    {
      return null;
    }

    string key = Utils.MakeSpSkillString(assetName);
    if (!m_skillHolderList.ContainsKey(key))
    {
      return null;
    }

    UnityEngine.Object obj = m_skillHolderList[key].Resource;
    if (obj == null)
    {
      return null;
    }

    GameObject go = Instantiate(obj) as GameObject;
    if (go == null)
    {
      return null;
    }

    go.name = assetName;
    go.SetActive(false);
    go.transform.parent = this.transform;

    // This Add can't meet an existing key, because a cache miss was confirmed at the top.
    m_bundleEffectList.Add(assetName, go);

    return go;
  }

  public GameObject SearchBundleEffectObject(string assetName, string holderKey)
  {
    // The caller supplies the holder key directly. The cache is still keyed by assetName alone and
    // is shared with the other overload, so whichever overload caches a name first decides its
    // root.
    if (m_bundleEffectList != null && m_bundleEffectList.ContainsKey(assetName))
    {
      return m_bundleEffectList[assetName];
    }

    if (m_skillHolderList == null || m_skillHolderList.Count <= 0)
    {
      return null;
    }

    string key = holderKey;
    if (!m_skillHolderList.ContainsKey(key))
    {
      return null;
    }

    UnityEngine.Object obj = m_skillHolderList[key].Resource;
    if (obj == null)
    {
      return null;
    }

    GameObject go = Instantiate(obj) as GameObject;
    if (go == null)
    {
      return null;
    }

    go.name = assetName;
    go.SetActive(false);
    go.transform.parent = this.transform;

    m_bundleEffectList.Add(assetName, go);

    return go;
  }

  public void CreateAssetEffect(string effectRootName, string effectName, GameObject effectParentObj, Vector3 pos)
  {
    // Clearing first stops Dictionary.Add in MakeESBundleResourceList from meeting names left over
    // from an earlier root. The result is not tracked, so it lives until its parent or other code
    // destroys it.
    ClearBundleResourceList();
    MakeESBundleResourceList(effectRootName);
    GameObject resultGo = SearchAndInstantiate(effectName);
    if (resultGo != null)
    {
      resultGo.transform.parent = effectParentObj.transform;
      resultGo.transform.localPosition = pos;
      resultGo.transform.localRotation = Quaternion.identity;
      resultGo.transform.localScale = Vector3.one;
      Utils.AttachNotifyObject(resultGo, this.gameObject, false);
    }
  }

  /// <summary>
  /// 再生したスキル演出のエフェクトをまとめて消す
  /// </summary>
  public void DeleteEffectGameObjectList()
  {
    foreach (GameObject effect in m_effectGameObjectList)
    {
      // Unity's overloaded null check skips effects already destroyed elsewhere, such as with
      // their parent.
      if (effect != null)
      {
        Destroy(effect);
      }
    }
    m_effectGameObjectList.Clear();
  }

  #region インスタンス生成

  public GameObject SearchAndInstantiate(string resName)
  {
    GameObject resourceGo = null;
    GameObject retGo = null;

    // Copies an indexed child and adds VoteResultEffAudioCtrl, whose AdjustVolume runs on every
    // instance created by these search methods. The copy keeps the template child's own active
    // state.
    resourceGo = SearchBundleResource(resName);
    if (resourceGo == null)
    {
      return null;
    }

    retGo = Instantiate(resourceGo) as GameObject;

    if (retGo == null)
    {
      return null;
    }

    var voteResultEffAudio = retGo.AddComponent<VoteResultEffAudioCtrl>();
    if (voteResultEffAudio != null)
    {
      voteResultEffAudio.AdjustVolume();
    }

    return retGo;
  }

  public GameObject SearchAndInstantiate(string resName, string assetName)
  {
    GameObject resourceGo = null;
    GameObject retGo = null;

    resourceGo = SearchBundleResource(resName);
    // When the child is not indexed, the index is rebuilt from assetName through the special-skill
    // key and the lookup is retried once. This discards whatever was indexed before.
    if (resourceGo == null)
    {
      //参照用アセットバンドルを持っていない場合があるので
      //セットアップを行う
      ClearBundleResourceList();
      MakeBundleResourceList(assetName);
      resourceGo = SearchBundleResource(resName);
      if (resourceGo == null)
      {
        return null;
      }
    }

    retGo = Instantiate(resourceGo) as GameObject;

    if (retGo == null)
    {
      return null;
    }

    var voteResultEffAudio = retGo.AddComponent<VoteResultEffAudioCtrl>();
    if (voteResultEffAudio != null)
    {
      voteResultEffAudio.AdjustVolume();
    }

    return retGo;
  }

  public GameObject SearchSSResourceAndInstantiate(string assetName)
  {
    // Instantiates directly from the special-skill holder on every call, without caching or the
    // child index. Returns null when the holders are null, the key is missing, or the resource is
    // null or not a GameObject.
    if (m_skillHolderList == null)
    {
      return null;
    }

    UnityEngine.Object resource = null;
    GameObject go = null;

    string key = string.Empty;
    key = Utils.MakeSpSkillString(assetName);
    ResourceHolder tempResHolder = null;
    if (m_skillHolderList.TryGetValue(key, out tempResHolder))
    {
      resource = tempResHolder.Resource;
    }

    if (resource == null)
    {
      return null;
    }

    go = Instantiate(resource) as GameObject;
    if (go == null)
    {
      return null;
    }
    var voteResultEffAudio = go.AddComponent<VoteResultEffAudioCtrl>();
    if (voteResultEffAudio != null)
    {
      voteResultEffAudio.AdjustVolume();
    }

    return go;
  }

  public GameObject SearchESResourceAndInstantiate(string assetName)
  {
    // Same as SearchSSResourceAndInstantiate, but keyed with MakeEnemySkillString. The card, deck,
    // camera and enemy Play methods that don't use the bundle list go through here.
    if (m_skillHolderList == null)
    {
      return null;
    }

    UnityEngine.Object resource = null;
    GameObject go = null;

    string key = string.Empty;
    key = Utils.MakeEnemySkillString(assetName);
    ResourceHolder tempResHolder = null;
    if (m_skillHolderList.TryGetValue(key, out tempResHolder))
    {
      resource = tempResHolder.Resource;
    }

    if (resource == null)
    {
      return null;
    }

    go = Instantiate(resource) as GameObject;
    if (go == null)
    {
      return null;
    }

    var voteResultEffAudio = go.AddComponent<VoteResultEffAudioCtrl>();
    if (voteResultEffAudio != null)
    {
      voteResultEffAudio.AdjustVolume();
    }

    return go;
  }

  #endregion

  /// <summary>
  /// 連続収集 オブジェクトをコントロールするクラスで使用する
  /// </summary>
  /// <param name="chainObj">連続収集オブジェクト</param>
  /// <param name="orthoSize">オルソサイズ</param>
  public void SetChainObject(GameObject chainObj, float orthoSize)
  {
    // Stored even when null, in which case ReleaseChainObject has no object to restore. Otherwise
    // origPos records the local position before any change.
    m_continuityCollectNum = chainObj;
    if (m_continuityCollectNum == null)
    {
      return;
    }

    Transform transform = m_continuityCollectNum.transform;

    origPos = transform.localPosition;

    // Scale is multiplied, not set, so a second call without ReleaseChainObject compounds it;
    // orthoSize 1.5 twice gives 2.25.
    transform.localScale *= orthoSize;
    transform.position = Utils.GetSameOriginalPosition(transform.position, orthoSize);
    // The battle UI chain scale and the three chain field-buff positions follow the same orthoSize
    // and the object's new world position.
    EL_Singleton<GameManager>.GetInstance().battleUI.GetComponent<BattleUI>().SetChainScale(orthoSize);

    //バフ系のバンドルはこのタイミングでロードされてアタッチされるのでここで位置を取る
    FieldBuffManager fbMgr = EL_Singleton<FieldBuffManager>.GetInstance();
    if (fbMgr != null)
    {
      //ステルア連撃
      fbMgr.SetFieldBuffPosForChain(FieldBuff.BuffType.ChainProtection, orthoSize, transform.position);
      fbMgr.SetFieldBuffPosForChain(FieldBuff.BuffType.ChainStun, orthoSize, transform.position);
      fbMgr.SetFieldBuffPosForChain(FieldBuff.BuffType.ChainEnhance, orthoSize, transform.position);
    }
  }

  /// <summary>
  /// 連続収集の成功回数を表示する
  /// </summary>
  public void ShowChainIcon()
  {
    if (m_continuityCollectNum == null)
    {
      return;
    }

    // Does nothing until SetChainObject has stored a non-null object.
    m_continuityCollectNum.SetActive(true);
  }

  /// <summary>
  /// 連続収集の成功回数の絵を表示しない
  /// </summary>
  public void HideChainIcon()
  {
    if (m_continuityCollectNum == null)
    {
      return;
    }

    m_continuityCollectNum.SetActive(false);
  }


  /// <summary>
  /// マネージャーで持っているアセットを開放する
  /// </summary>
  public void ReleaseChainObject()
  {
    Transform transform = null;

    if (m_continuityCollectNum != null)
    {
      transform = m_continuityCollectNum.transform;

      // Restores the local position but sets scale to exactly one instead of dividing out
      // orthoSize.
      transform.localPosition = origPos;
      transform.localScale = Vector3.one;
      m_continuityCollectNum = null;
    }

    GameObject battleUI = EL_Singleton<GameManager>.GetInstance().battleUI;
    if (battleUI != null)
    {
      battleUI.GetComponent<BattleUI>().ResetChainScale();
    }

    FieldBuffManager fbMgr = EL_Singleton<FieldBuffManager>.GetInstance();
    if (fbMgr != null)
    {
      // Field buffs are reset to origPos even when no chain object was set; origPos then holds the
      // value stored by the last SetChainObject, or zero.
      fbMgr.ResetFieldBuffPosForChain(FieldBuff.BuffType.ChainProtection, origPos);
      fbMgr.ResetFieldBuffPosForChain(FieldBuff.BuffType.ChainStun, origPos);
      fbMgr.ResetFieldBuffPosForChain(FieldBuff.BuffType.ChainEnhance, origPos);
    }

  }

  private void OnRecvValueString(string value)
  {
    // Splits on '|' and dispatches each part by its leading keyword; parts that match no keyword
    // are ignored. For example, 'CAMSHAKE-50-15|SE-3' shakes the camera and then plays sound
    // effect 3. Each handler splits its part on '-', so arguments can't contain '-' or '|', which
    // rules out negative numbers. int.Parse and float.Parse throw on malformed numbers.
    if (string.IsNullOrEmpty(value))
    {
      return;
    }

    string[] eventGroup = value.Split('|');

    foreach (string eventText in eventGroup)
    {
      // IndexOf returning 0 means the part starts with the keyword. 'USE' parts don't start with
      // 'SE', so the two branches don't overlap.
      if (eventText.IndexOf("CAMSHAKE") == 0)
      {
        EventFuncCameraShake(eventText);
      }
      else if (eventText.IndexOf("USE") == 0)
      {
        EventFuncPlayUniqueSE(eventText);
      }
      else if (eventText.IndexOf("SE") == 0)
      {
        EventFuncPlaySE(eventText);
      }
      else if (eventText.IndexOf("BGCOLOR") == 0)
      {
        EventFuncBgColor(eventText);
      }
      else if (eventText.IndexOf("INVERSEATTR") == 0)
      {
        EventFuncInverseAttr(false);
      }
      else if (eventText.IndexOf("RESETATTR") == 0)
      {
        EventFuncInverseAttr(true);
      }
      else if (eventText.IndexOf("PLAYASSETSOUND") == 0)
      {
        EventFuncPlayAssetSound(eventText);
      }
      else if (eventText.IndexOf("STOPASSETSOUND") == 0)
      {
        EventFuncStopAssetSound(eventText);
      }
    }
  }

  private void EventFuncCameraShake(string scriptText)
  {
    string[] cmdGroup = scriptText.Split('-');
    if (cmdGroup.Length < 3) {
      return;
    }

    // Fields are amount in hundredths and duration in frames at 30 per second. For example,
    // 'CAMSHAKE-50-15' shakes by 0.5 on local x and y for 0.5 seconds.
    float amount = float.Parse(cmdGroup[1]) / 100f;
    float time = float.Parse(cmdGroup[2]) * (1.0f / 30.0f);
    iTween.ShakePosition(EL_Singleton<GameManager>.GetInstance().BattleCamera.gameObject, iTween.Hash("x", amount, "y", amount, "islocal", true, "time", time));
  }

  private void EventFuncPlayUniqueSE(string scriptText)
  {
    string[] cmdGroup = scriptText.Split('-');
    if (cmdGroup.Length < 2)
    {
      return;
    }

    // Non-positive ids are ignored. 'USE-12' looks up 'RSE_0012' in the GameManager's sound
    // holder; D4 is a minimum width, so ids above 9999 print in full. A missing holder or key
    // returns silently.
    int soundId = int.Parse(cmdGroup[1]);
    if (soundId <= 0)
    {
      return;
    }

    string soundKey = string.Format("RSE_{0,0:D4}", soundId);

    AudioClip clip = null;

    if (clip == null)
    {
      ResourceHolder resourceHolder = EL_Singleton<GameManager>.GetInstance().ResourceHolderSe;
      if (resourceHolder == null)
      {
        return;
      }

      if (!resourceHolder.IsContains(soundKey))
      {
        return;
      }

      //キーがあったらキャッシュから取得
      clip = resourceHolder.Load(soundKey) as AudioClip;
    }

    if (clip != null)
    {
      EL_Singleton<SoundManager>.GetInstance().PlaySE(clip, false);
    }
  }

  private void EventFuncPlaySE(string scriptText)
  {
    string[] cmdGroup = scriptText.Split('-');
    if (cmdGroup.Length < 2)
    {
      return;
    }

    // The id is cast to SoundManager.SE and must fall in the range from Decide up to, but not
    // including, Max. What happens next depends on the field count.
    SoundManager.SE se = (SoundManager.SE)int.Parse(cmdGroup[1]);
    if (se < SoundManager.SE.Decide || SoundManager.SE.Max <= se)
    {
      return;
    }

    // Four or more fields: the third is the channel and the fourth is a flag. A positive flag
    // skips the sound when it is already playing; zero or below plays it regardless.
    if (cmdGroup.Length > 3)
    {
      int channel = -1;
      int chkid = int.Parse(cmdGroup[2]);
      // A channel field of 999 keeps the default channel of -1. For example, 'SE-5-999-1' plays SE
      // 5 on channel -1 only if it is not already playing.
      if (chkid != 999)
      {
        channel = chkid;
      }
      bool isSpecial = true;
      int chkspecial = int.Parse(cmdGroup[3]);
      if (chkspecial > 0 && EL_Singleton<SoundManager>.I.IsPlayingSE(se))
      {
        isSpecial = false;
      }

      if (isSpecial)
      {
        EL_Singleton<SoundManager>.I.PlaySE(se, channel);
      }
    }
    //鳴らしていなかったらならす
    else if (cmdGroup.Length < 3)
    {
      // Two fields: the sound plays on the default channel, only if it is not already playing.
      if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(se))
      {
        EL_Singleton<SoundManager>.GetInstance().PlaySE(se);
      }
    }
    else
    {
      // Three fields: the third gives the channel, with the same not-already-playing rule.
      int channel = int.Parse(cmdGroup[2]);
      //鳴らしていなかったらならす
      if (!EL_Singleton<SoundManager>.GetInstance().IsPlayingSE(se))
      {
        EL_Singleton<SoundManager>.GetInstance().PlaySE(se, channel);
      }
    }
  }

  private void EventFuncBgColor(string scriptText)
  {
    string[] cmdGroup = scriptText.Split('-');
    // Needs six numbers after the keyword: change, stay and reset frames at 30 per second, then
    // red, green and blue from 0 to 255.
    if (cmdGroup.Length < 7)
    {
      return;
    }

    // For example, 'BGCOLOR-15-30-15-255-0-0' fades to red over 0.5 seconds, holds for 1 second,
    // then fades back over 0.5 seconds.
    float changeTime = float.Parse(cmdGroup[1]) * (1.0f / 30.0f);
    float stayTime = float.Parse(cmdGroup[2]) * (1.0f / 30.0f);
    float resetTime = float.Parse(cmdGroup[3]) * (1.0f / 30.0f);

    var targetColor = Color.black;
    targetColor.r = float.Parse(cmdGroup[4]) / 255f;
    targetColor.g = float.Parse(cmdGroup[5]) / 255f;
    targetColor.b = float.Parse(cmdGroup[6]) / 255f;

    GameManager tGameManager = EL_Singleton<GameManager>.GetInstance();
    // iTween calls the onupdate method by name on this object with each interpolated colour, so
    // that string must match OnUpdateSendMulBGColor.
    var parameter = iTween.Hash("from", tGameManager.defaultMulBGColor, "to", targetColor, "time", changeTime, "onupdate", "OnUpdateSendMulBGColor");
    iTween.ValueTo(gameObject, parameter);

    // The return tween is delayed by stayTime plus changeTime, so it begins after the fade-in and
    // the hold. In the example above it starts at 1.5 seconds.
    parameter = iTween.Hash( "from", targetColor, "to", tGameManager.defaultMulBGColor, "delay", stayTime + changeTime, "time", resetTime, "onupdate", "OnUpdateSendMulBGColor" );
    iTween.ValueTo(gameObject, parameter);
  }

  void OnUpdateSendMulBGColor(Color col)
  {
    // Receives each interpolated colour from both tweens. Renaming this method would silently stop
    // the fades, because the tweens refer to it by string.
    EL_Singleton<GameManager>.GetInstance().mulBGColor = col;
  }

  private void EventFuncInverseAttr(bool _isReset)
  {
    List<Card> cardList = EL_Singleton<DeckManager>.I.GetCardList();
    if (cardList == null || cardList.Count < 1)
    {
      return;
    }

    // Dead cards are skipped. Setting applies the inverse view to every living card. Resetting
    // restores the view only on living cards whose IsInverseAttr is false, so cards still inverted
    // keep their view.
    for (int i = 0, iCnt = cardList.Count; i < iCnt; ++i)
    {
      if (cardList[i].IsDead())
      {
        continue;
      }

      if (_isReset)
      {
        if (!cardList[i].IsInverseAttr())
        {
          cardList[i].ResetInverseAttrView();
        }
      }
      else
      {
        cardList[i].SetInverseAttrView();
      }
    }
  }

  private void EventFuncPlayAssetSound(string scriptText)
  {
    string[] cmdGroup = scriptText.Split('-');
    // Fields are label, volume, 3D flag, loop flag and force flag; each flag is true only when it
    // equals 1. For example, 'PLAYASSETSOUND-X-1.5-1-0-1' plays X at volume 1 after clamping, in
    // 3D, without looping, forced.
    if (cmdGroup.Length < 6)
    {
      return;
    }

    string labelKey = cmdGroup[1];
    float volumeScale = Mathf.Clamp01(float.Parse(cmdGroup[2]));
    bool is3dMode = int.Parse(cmdGroup[3]) == 1;
    bool isLoop = int.Parse(cmdGroup[4]) == 1;
    bool isForce = int.Parse(cmdGroup[5]) == 1;

    if (SoundManager.IsValid())
    {
      EL_Singleton<SoundManager>.I.PlayAssetAudio(labelKey, volumeScale, is3dMode, isLoop, isForce);
    }
  }

  private void EventFuncStopAssetSound(string scriptText)
  {
    string[] cmdGroup = scriptText.Split('-');
    if (cmdGroup.Length < 2)
    {
      return;
    }

    // The label is everything between the first and second '-'. Nothing happens when
    // SoundManager.IsValid is false.
    string labelKey = cmdGroup[1];

    if (SoundManager.IsValid())
    {
      EL_Singleton<SoundManager>.I.StopAssetAudio(labelKey);
    }
  }

  public void ReleaseEnemySkillBundleObject(string assetName)
  {
    // Acts only on roots already cached; the overload below then returns that cached root. Each
    // direct child is destroyed and its bare name removed from the child index, then the root is
    // destroyed and forgotten. Entries added under the 'asset/child' prefix form are not removed
    // by this.
    if (HasBundleEffectObject(assetName))
    {
      string holderKey = Utils.MakeEnemySkillString(assetName);
      GameObject assetObject = SearchBundleEffectObject(assetName, holderKey);
      if (assetObject == null)
      {
        return;
      }

      Transform tran = assetObject.transform;
      int childCount = tran.childCount;
      // childCount is read once before the loop. Destroy is deferred, so GetChild indices stay
      // valid while the loop runs.
      for (int i = 0; i < childCount; i++)
      {
        GameObject go = tran.GetChild(i).gameObject;
        if (go != null)
        {
          GameObject.Destroy(go);
          // go.name is still readable after Destroy, because destruction happens at the end of the
          // frame.
          m_bundleObjectList.Remove(go.name);
        }
      }

      GameObject.Destroy(assetObject);
      m_bundleEffectList.Remove(assetName);
    }
  }

  #endregion
}
