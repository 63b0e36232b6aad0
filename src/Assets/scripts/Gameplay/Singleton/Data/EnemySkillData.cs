using System;
using System.Collections.Generic;

public class EnemySkillData : AbstractData
{
	public  const int EVA_ATFIELD_ID_MIN = 10100;
	public  const int EVA_ATFIELD_ID_MAX = 10200;
	
	public int 		id;
	public string	name;						//title
	public int		type;						//type
	public int		target;						//target:0=player 1=enemy?
	public int		targetNum;					//targetNum
	public int		fire;
	public int		water;
	public int		thunder;
	public int		dark;	
	public int		light;
	public int 		paramType;
	public int 		param1;
	public int 		param2;
	public int 		param3;
	public int 		param4;
	public string 	description;
	// for asset
	public int		astVerId;
	public int      voiceType;
	public bool     isFinishedSkillApply;


    public enum Type {
        Recover                 = 0,    // param1 = times, param2 = hp percent
        MultipleAttack          = 1,    // param1 = times
        HPRatioAttack           = 2,    // param1    = hpRatio
        WeakenAttribute         = 3,    // param1-2: param1 = weakenType, param2 = weakenRatio
        StunPlayer              = 4,    // param1    = stunTurns
        SkillStunPlayer         = 5,    // param1    = skillStunTurns
        Guard                   = 6,    // param1-2: param1 = guard ratio, param2 = guard turn
        AttackCounter           = 7,    // param1:param2 = counter attack damage in percent, times
        SkillCounter            = 8,    // param1:param2 = counter skill damage in percent, times
        ChargeUp                = 9,    // param1:param2 = charge value type, charge value
        Poison                  = 10,   // param1    = poison damage
        AttributeCritical       = 11,   // param1-3  = participated attribute, critical ratio, critical damage
        DamageBlock             = 12,   // param1    = blocked damage
        DispelPlayer            = 13,   // param1    = bit flag, additional SpSkill dispel
        StandGuard              = 14,   // param1:param2:param3 = guard ratio, guard attribute, times
        AttackCounterToAi       = 15,   // param1:param2 = counter attack damage in percent, times
        SkillCounterToAi        = 16,   // param1:param2 = counter skill damage in percent, times
        LoseAttack              = 17,   // param1:param2 = double the ratio of card power, continuous turns
        Resurrection            = 18,   // param1 = resurrection HP ratio
        DeathSend               = 19,   // param1    = damage
        AbsoluteDefense         = 20,   // enterance Defense
        ChainBreak              = 21,   // break user chain by number of param1
        AnswerSkillStun         = 22,   // param1 = damage ratio, param2 = stun turns
        Discharge               = 23,   // param1-5 = decrease attr panel fire-dark
        PanelChange             = 24,   // param1-5 = change panel element fire-dark
        AttackCounterMulti      = 25,   // param1:param2 = damage, times
        ChainStun               = 26,   // param1:param2 = turn, chain count
        Curse                   = 27,   // param1:param2 = ATK up turn decrease ratio, HP up turn decrease ratio
        Zombi                   = 28,   // param1 = HP ratio
        Division                = 29,   // param1 = damage block/increase ratio, param2 = turn
        Confuse                 = 30,   // param1 = confuse type, probability
        PowerUp                 = 31,   // param1 = ATK up turn decrease ratio, HP up turn decrease ratio
        FLDAttack               = 32,   // param1 = prepare attack turn, param2 = damage ratio and multiple, param3 = missions destroy damage ratio and multiple, param4 = mission message index, 0 = func,1 = ene
        HPRatioAbsorbAttack     = 33,   // param1 = HP ratio(100/50)
        AttrAbsorption          = 34,   // param1-2:param1 = source attr, param2 = destination attr
        TimeAttackSnatchScore   = 35,   // param1 = deduction ratio of gain score
        NormalAttack            = 36,   // Normal attack
        SnatchScore             = 37, // param1 = deduction ratio of gain score
        AccumulateDamageBlock   = 38,   // loss damage range(base %), slip damage range(base %), loss count after destroy skill-attr card
        ChainReduce             = 39,   // param1 = reduce layer, param2 = dst card destroy count, param3 = param4 = deduction ratio of gain combo score(base %)
        AbsoluteLayerBlock      = 40,   // param1 = reduce layer (reduce HP = 0)
        Provocation             = 41,   // param1 = Hatred value
        GuardIgnoreAttack       = 42,  // param1 = guard(before return) ignore attack damage layer, param2 = guard(after return) ignore attack damage layer
        InverseAttr             = 43,   // param1 = inverse attr
        ChangeAttrByDamage      = 44,   // param1 = damage absorb rate, param2 = affected attr
        AbsoluteGoldDefense     = 45,   // absolute defense rate, param1 = 警戒モードor通常モード, param2 = 確率
        Escape                  = 46,   // escape from battle
        Predation               = 47,   // param1 = predation layer max(limit max 5), param2 = chance to continue battle to layer max
        PredationFullBurst      = 48,		// param1 : attr card generation
        Hatred                  = 49,  // param1 = Hatred debuff, param2 = is addition max layer
        PredationRePop          = 50,  // param1 = attr type, param2 = destroyShift, param3 = recovery hp rate
        AttrIncreaseGuard       = 51,   // param1 = decrease attr type, param2 = reduce rate to take decreased attr damage
        RaidPredation           = 52,   // param1 = attr type, param2 = cancel taken decreased attr damage rate, param3 = reduce rate to take decreased attr damage, param4 = predation layer max to finish
        RaidPredationRePop      = 53,    // param1 = recovery hp rate
        Fear                    = 54,   //  param1 = probability, param2 = power down turn
        SkillChargeToDeckCard   = 55,  // param1 = skill charge to deck card rate, param2 = deck card layer
        Overheat                = 56,
        SSSteal                 = 57,   // param1 = target damage rate to steal, param2 StealEffectType
        GoForward              = 58, // param1 = play skill count
        BuffSkip                = 59,   // param1 = enemyID, param2 = skillID, param3 = skipCount
        BLANK60                 = 60,
        BLANK61                 = 61,
        BLANK62                 = 62,
        BLANK63                 = 63,
        BLANK64                 = 64,
        BLANK65                 = 65,
        BLANK66                 = 66,
        BLANK67                 = 67,
        BLANK68                 = 68,
        BLANK69                 = 69,
        BLANK70                 = 70,
        BLANK71                 = 71,
        BLANK72                 = 72,
        BLANK73                 = 73,
        BLANK74                 = 74,
        BLANK75                 = 75,
        BLANK76                 = 76,
        BLANK77                 = 77,
        BLANK78                 = 78,
        BLANK79                 = 79,
        BLANK80                 = 80,
        BLANK81                 = 81,
        BLANK82                 = 82,
        BLANK83                 = 83,
        BLANK84                 = 84,
        BLANK85                 = 85,
        BLANK86                 = 86,
        BLANK87                 = 87,
        BLANK88                 = 88,
        BLANK89                 = 89,
        BLANK90                 = 90,
        BLANK91                 = 91,
        BLANK92                 = 92,
        BLANK93                 = 93,
        BLANK94                 = 94,
        BLANK95                 = 95,
        BLANK96                 = 96,
        BLANK97                 = 97,
        BLANK98                 = 98,
        BLANK99                 = 99,
        BLANK100                = 100,
        BLANK101                = 101,
        BLANK102                = 102,
        BLANK103                = 103,
        BLANK104                = 104,
        BLANK105                = 105,
        BLANK106                = 106,
        BLANK107                = 107,
        BLANK108                = 108,
        BLANK109                = 109,
        BLANK110                = 110,
        BLANK111                = 111,
        BLANK112                = 112,
        BLANK113                = 113,
        BLANK114                = 114,
        BLANK115                = 115,
        BLANK116                = 116,
        BLANK117                = 117,
        BLANK118                = 118,
        BLANK119                = 119,
        BLANK120                = 120,
        BLANK121                = 121,
        BLANK122                = 122,
        BLANK123                = 123,
        BLANK124                = 124,
        BLANK125                = 125,
        BLANK126                = 126,
        BLANK127                = 127,
        GreatStab               = 128,  // 捕食攻撃をスキルとして扱う(クライアント側)
    }

    public enum ConfuseType {
        RandomCardAndEnemy      =  -1,
        RandomEnemy             =   0,
        Probability             =   1,
    }

    public enum ParamType {
        None    =   0,
        Percent =   1,
        Value   =   2,
    }

	public enum Target {
		Player,
		Enemy,
	}

    public enum VoiceType {
        None        = 0,
        AttackSkill = 1,
        SupportSkill = 2
    }



	public EnemySkillData(){}

	public void json2Skill( JSONObject jsonObject )
	{
		this.id				= getJsonIntField( jsonObject, "id", 0 );
		this.name 			= AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "name"), false);
		this.type			= getJsonIntField( jsonObject, "type", 0 );
		this.target  			= getJsonIntField( jsonObject, "target", 0 );
		this.targetNum   			= getJsonIntField( jsonObject, "targetNum", 0 );
		this.fire 			= getJsonIntField( jsonObject, "attrFire", 0 );
		this.water 			= getJsonIntField( jsonObject, "attrWater", 0 );
		this.thunder 		= getJsonIntField( jsonObject, "attrThunder", 0 );
		this.dark 			= getJsonIntField( jsonObject, "attrDark", 0 );
		this.light 			= getJsonIntField( jsonObject, "attrLight", 0 );
		this.paramType		= getJsonIntField( jsonObject, "paramType", 0 );
		this.param1 		= getJsonIntField( jsonObject, "param1", 0 );
		this.param2 		= getJsonIntField( jsonObject, "param2", 0 );
		this.param3 		= getJsonIntField( jsonObject, "param3", 0 );
		this.param4 		= getJsonIntField( jsonObject, "param4", 0 );
		this.description 	= AbstractData.convertJSONUnicode2UTF8WithoutEncoding(getJsonStrField(jsonObject, "info"), false);
		this.astVerId      = getJsonIntField( jsonObject, "astVerId", 0 );
        this.voiceType      = getJsonIntField(jsonObject, "vcType", 0);
    }

	public JSONObject ToJson()
	{
		JSONObject o = new JSONObject(JSONObject.Type.OBJECT);
		o.AddField("id", this.id);
		o.AddField("name", this.name);
		o.AddField("type", type);
		o.AddField("target", target);
		o.AddField("targetNum", targetNum);
		o.AddField("attrFire", fire);
		o.AddField("attrWater", water);
		o.AddField("attrThunder", thunder);
		o.AddField("attrDark", dark);
		o.AddField("attrLight", light);
		o.AddField("paramType", paramType);
		o.AddField("param1", param1);
		o.AddField("param2", param2);
		o.AddField("param3", param3);
		o.AddField("param4", param4);
		o.AddField("info", description);
		o.AddField("astVerId",astVerId);
		return o;
	}
	

	public static bool IsEvaATFieldSkill(int targetId)
	{
		if( targetId >= EVA_ATFIELD_ID_MIN && targetId <= EVA_ATFIELD_ID_MAX){
			return true;
		}
		return false;
	}
	
	public void printSkillData()
	{
	
	}
	public override bool validateData(){
		if( id > 0 ) {
			return true;
		}
		return false;
	}

    public int getSpSkillDispelBitFlag()
    {
        if (param1 == 0)
        {
            return (1 << 16) - 1;
        }
        else
        {
            return param1;
        }
    }

    public int MakeAttributeFlag()
    {
        return fire | (water << 1) | (thunder << 2) | (dark << 3) | (light << 4);
    }

    public bool CheckContainAttrByIndex(int targetAttrIndex)
    {
        if (targetAttrIndex == -1)
            return true;
        else
            return (MakeAttributeFlag() & (1 << targetAttrIndex)) != 0;
    }

    public static List<string> GetEnemySkillAssetBundleNameList(int skillType, int mainAttr = -1) {
        List<string> bundleNameList = new List<string>();
        switch ((EnemySkillData.Type)skillType) {
            case Type.Discharge:
                bundleNameList.Add("EF_SkillExtinguish_3D_Enemy_iwlbbw57pp");
                bundleNameList.Add("EF_SkillExtinguish_2D_Face_kmhdmtt8p3");
                break;

            case Type.PanelChange:
                bundleNameList.Add("EF_PanelChange_Start_vv5mk6o9tm");
                bundleNameList.Add("EF_PanelChange_mbadlrdzoe");
               break;

            case Type.ChainStun:
                bundleNameList.Add("EF_ChainStun_Start_nzcjp9jjsh");
                bundleNameList.Add("EF_ChainStun_Loop_pndouro2wk");
                bundleNameList.Add("EF_ChainStun_End_v2jsi91b2i");
                bundleNameList.Add("EF_ChainStun_Guard_ueinerwsyg");
                break;
            case Type.Curse:
                bundleNameList.Add("EF_Curse_3D_Enemy_ab9n1dqntj");
                bundleNameList.Add("EF_Curse_3D_Camera_bd6p79nl6j");
                bundleNameList.Add("EF_Curse_2D_Face_sj1b4mg6zm");
                bundleNameList.Add("EF_Curse_2D_Face_Break_wvomd9d97i");
                bundleNameList.Add("EF_PowerUp_2D_Face_HPDown_9sgychbj9a");
                bundleNameList.Add("EF_PowerUp_2D_Face_HPDownLoop_3spxla82v0");
                bundleNameList.Add("EF_PowerUp_2D_HPtxt_Down_ume8obmv7p");
                bundleNameList.Add("EF_PowerUp_2D_Face_ATKDown_8ynm78trp4");
                bundleNameList.Add("EF_PowerUp_2D_Face_ATKDownLoop_pnwm2yhoxg");
               break;

            case Type.Zombi:
                bundleNameList.Add("EF_EN_Zombie_8tjlm08i");
                bundleNameList.Add("EF_EN_Zombie_2D_Face_Loop_6cysf1th");
                bundleNameList.Add("EF_EN_Zombie_2D_Face_CureDmg_4ar16eo9");
                break;

            case Type.Confuse:
                bundleNameList.Add("EF_Confuse_2D_Face_0m40sy9i6i");
                bundleNameList.Add("EF_Confuse_2D_Face_Act_pf7nifgs2f");
                bundleNameList.Add("EF_Confuse_3D_Enemy_a5exwyoyba");
                bundleNameList.Add("EF_Confuse_2D_Face_Mistake_0yqz5iyq7m");
                break;

            case Type.PowerUp:
                bundleNameList.Add("EF_EN_PowerUp_5hkp6z7k");
                if (GameManager.GetInstance().IsDefender() || GameManager.GetInstance().IsSingle3dBattle()) {
                    bundleNameList.Add ("EF_RaidEnemy_PowerUp_sbgzqdyo");
                }
                break;

            case Type.AttrAbsorption:
                bundleNameList.Add("EF_EN_AttrAbsorb_s1hd69hshm");
                break;

            case Type.TimeAttackSnatchScore:
                bundleNameList.Add("EF_EN_TimeAttackSnatchScore_d1aqpwbyg2");
                break;
            case Type.SnatchScore:
                bundleNameList.Add("EF_EN_SnatchScore_6ng8dpiwky");
                break;

            case Type.AccumulateDamageBlock:
                bundleNameList.Add("EF_EN_DamageStore_egn01tfv1c");
                bundleNameList.Add("EF_EN_DamageStoreAll_z7roy5n6x1");
                break;

            case Type.ChainReduce:
                bundleNameList.Add("EF_EN_ChainReduce_haytzl62hv");
                break;

            case Type.AbsoluteLayerBlock:
                bundleNameList.Add("EF_EN_AbsoluteLayerBlock_6codm9bd7e");
                break;

            case Type.Provocation:
                bundleNameList.Add("EF_Provocation_fnbfq6q9");
                break;

            case Type.GuardIgnoreAttack:
                bundleNameList.Add("EF_guardIgnore_9ulp5iyy");
                break;

            case Type.InverseAttr:
                bundleNameList.Add("EF_EN_AttrInverse_u8dh20ojdd");
                break;

            case Type.AbsoluteGoldDefense:
                bundleNameList.Add("EF_AbsoluteGoldDefense_5zmgfpey");
                break;

            case Type.Escape:
                bundleNameList.Add("EF_escape_o24qugao");
                break;

            case Type.Predation:
                bundleNameList.Add("EF_Predation_uut2xe4u");
                break;

            case Type.PredationRePop:
                bundleNameList.Add("EF_PredationRePop_kueee30b");
                break;

            case Type.PredationFullBurst:
                bundleNameList.Add("EF_PredationFullBurst_n1j811e4");
                break;

            case Type.Hatred:
                bundleNameList.Add("EF_Hatred_9seol682");
                bundleNameList.Add("EF_PowerUp_2D_Face_HPDown_9sgychbj9a");
                bundleNameList.Add("EF_PowerUp_2D_Face_HPDownLoop_3spxla82v0");
                bundleNameList.Add("EF_PowerUp_2D_HPtxt_Down_ume8obmv7p");
                bundleNameList.Add("EF_PowerUp_2D_Face_ATKDown_8ynm78trp4");
                bundleNameList.Add("EF_PowerUp_2D_Face_ATKDownLoop_pnwm2yhoxg");
                break;
	
			case Type.Fear:
				
				bundleNameList.Add ("EF_EN_Fear_ru7vemtz");
				bundleNameList.Add ("EF_EN_Fear_Loop_x3ew05i2");
				bundleNameList.Add ("EF_EN_Fear_c2xe3cw8");
				bundleNameList.Add ("EF_EN_Fear_2_e42o5s23");
				break;

            case Type.Overheat:
                bundleNameList.Add("EF_EN_OverHeat_Single_xe64u96j");
				bundleNameList.Add("EF_EN_OverHeat_Multiple_awzro4nj");
                break;
            case Type.SSSteal:
                bundleNameList.Add("EF_steal_joj74p6v");
                break;
		
			case Type.BuffSkip:
				bundleNameList.Add("EF_EN_BuffSkip_7yd4xyxa");
				break;
        }
        return bundleNameList;
    }

    public static bool IsDownloadEnemySkill(EnemySkillData.Type type) {
        bool isDownload = false;

		if (type == Type.Discharge || type == Type.PanelChange || type == Type.ChainStun || 
            type == Type.Curse || type == Type.Zombi || type == Type.Confuse || 
            type == Type.PowerUp || type == Type.AttrAbsorption || 
            type == Type.TimeAttackSnatchScore || type == Type.SnatchScore || 
            type == Type.AccumulateDamageBlock || type == Type.ChainReduce || 
            type == Type.AbsoluteLayerBlock || type == Type.GuardIgnoreAttack || 
            type == Type.Provocation || type == Type.InverseAttr || 
            type == Type.Escape || type == Type.Hatred || Type.AttrIncreaseGuard == type || type == Type.Fear || type == Type.Overheat 
            || type == Type.BuffSkip) 
        {
            isDownload = true;
        }

        return isDownload;
    }

    public static bool IsNeedlessCheckTarget(EnemySkillData.Type type) {
        bool isNeedless = false;
        switch (type) {
            case Type.ChainBreak:
            case Type.PanelChange:
            case Type.ChainStun:
            case Type.PowerUp:
            case Type.ChainReduce:
            case Type.FLDAttack:
            case Type.TimeAttackSnatchScore:
            case Type.SnatchScore:
                isNeedless = true;
                break;
        }
        return isNeedless;
    }

    public static string GetAttrIncreaseGuardEffectAssetName(int buffAttr) {
        string assetName = string.Empty;
        switch ((Consts.ATTR_INDEX) buffAttr) {
            case Consts.ATTR_INDEX.F:
                assetName = "EF_EN_AttrIncreaseGuard_Fire_q9a3g9x8";
                break;
            case Consts.ATTR_INDEX.W:
                assetName = "EF_EN_AttrIncreaseGuard_Water_ul70etr0";
                break;
            case Consts.ATTR_INDEX.T:
                assetName = "EF_EN_AttrIncreaseGuard_Thunder_xqtzp9bk";
                break;
            case Consts.ATTR_INDEX.L:
                assetName = "EF_EN_AttrIncreaseGuard_Light_2ifu91c2";
                break;
            case Consts.ATTR_INDEX.D:
                assetName = "EF_EN_AttrIncreaseGuard_Dark_gpwjvhr3";
                break;
        }
        return assetName;
    }
}
