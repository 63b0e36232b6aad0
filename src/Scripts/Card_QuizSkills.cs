/*
 * Two nested special-skill classes of Card run the scripted battle effects for quiz skills.
 * SpecialSkill_QuizAttack maps attributes to effect bundles and finds per-hit locators under the
 * enemy group object. It picks a final target through a chain of filter delegates and places
 * magic-circle effects on each correct answer. SpecialSkill_QuizMeteor stores its attributes,
 * awakening bonus and GUI position in PreCalculate, which must run before CreateCommandList reads
 * them. CreateCommandList then builds a list of timed SpCommands. When no quiz can be answered, it
 * schedules rank, camera, per-hit attack and damage, fade and end commands directly; otherwise it
 * starts the quiz and blocks Action.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using UnityEngine.Rendering;
using System.Linq;

#region 説明
/*
  キャラクターカードクラス
  */
#endregion

public partial class Card : Character
{
    #region 特殊スキルコマンドリストクラス
    /// <summary>
    /// ナレッジアタック特殊スキル管理クラス
    /// </summary>
    private partial class SpecialSkill_QuizAttack : SpecialSKill_CmdBase
    {
        /// <summary>
        /// カメラアニメ種別
        /// </summary>
        private enum CAMERA_ANIM_TYPE
        {
            /// <summary>
            /// ChangeCameraAnimation casts each value to int to index CAMERA_ANIM_NAMELIST, so the
            /// order here must match that list; MAX is the count, not a clip.
            /// </summary>
            START = 0,
            LOOP,
            FINISH1,
            FINISH2,
            MAX
        }

        /// <summary>
        /// 魔法陣攻撃アニメ種別
        /// </summary>
        private enum ATK_S_ANIM_TYPE
        {
            /// <summary>
            /// Cast to int to index ATK_S_ANIM_NAMELIST; SetupEffectS plays the LOOP entry on every
            /// new circle.
            /// </summary>
            LOOP = 0,
            FINISH,
            MAX
        }

        /// <summary>
        /// アセットバンドル名取得
        /// </summary>
        /// <param name="attr">属性</param>
        /// <returns>アセットバンドル名</returns>
        private string GetAssetBundleName( int attr )
        {
            // Attributes 0 to 4 each select their own bundle; any other value, including -1 for
            // "no attribute", falls to default and gets the same bundle as case 0.
            string attrStr = string.Empty;
            switch ( attr )
            {
                case 0: attrStr = "EF_CH_QuizAttack_Attack_Fire_nelb1vjnw8"; break;
                case 1: attrStr = "EF_CH_QuizAttack_Attack_Water_r0yg1kawxx"; break;
                case 2: attrStr = "EF_CH_QuizAttack_Attack_Thunder_pkss9327fk"; break;
                case 3: attrStr = "EF_CH_QuizAttack_Attack_Dark_zoot67nv6o"; break;
                case 4: attrStr = "EF_CH_QuizAttack_Attack_Light_gf42giuohe"; break;
                default: attrStr = "EF_CH_QuizAttack_Attack_Fire_nelb1vjnw8"; break;
            }

            return attrStr;
        }

        /// <summary>
        /// ロケータ取得
        /// </summary>
        /// <param name="targetName">敵名</param>
        /// <param name="cnt">ヒット数(正解回数)</param>
        /// <returns>ロケータ</returns>
        private GameObject GetLocatorObj( string targetName, int cnt )
        {
            // Returns null when the enemy group object is unset or the child path is not found.
            GameObject locator = null;

            if ( m_enemyAllObj != null )
            {
                // Hit counts past the end of LOCATOR_LIST wrap around by repeated subtraction. For
                // example, with 3 locators, cnt 7 becomes 4 and then 1, so the second locator is
                // used.
                if ( cnt < LOCATOR_LIST.Count )
                {
                    // The search path is "<enemy name>/<locator name>" below m_enemyAllObj, so
                    // targetName must be a direct child's name.
                    var findTarget = m_enemyAllObj.transform.FindChild( targetName + "/" + LOCATOR_LIST[cnt] );
                    if ( findTarget != null )
                    {
                        locator = findTarget.gameObject;
                    }
                }
                else
                {
                    cnt -= LOCATOR_LIST.Count;
                    locator = GetLocatorObj( targetName, cnt );
                }
            }

            return locator;
        }

        /// <summary>
        /// ロケータ(最終演出用)のゲームオブジェクト取得
        /// </summary>
        /// <returns>ロケータのゲームオブジェクト</returns>
        private GameObject GetFinishLocatorObj()
        {
            GameObject locator = null;

            // メイン属性が設定されている場合は敵２ロケータを返す
            if ( -1 != m_mainAttr && m_enemyAllObj != null )
            {
                var findTarget = m_enemyAllObj.transform.FindChild( "Enemy2" );
                if ( null != findTarget )
                {
                    locator = findTarget.gameObject;
                }
            }

            return locator;
        }

        /// <summary>
        /// 必殺カメラアニメ変換
        /// </summary>
        /// <param name="type">カメラアニメ種別</param>
        private void ChangeCameraAnimation( CAMERA_ANIM_TYPE type )
        {
            if ( null != m_camRootObj )
            {
                Animation anim = m_camRootObj.GetComponent<Animation>();
                if ( null != anim )
                {
                    // Stopping first restarts the clip from its beginning even when the same clip
                    // is already playing. Nothing happens if the root or its Animation component
                    // is absent.
                    anim.Stop();
                    anim.Play( CAMERA_ANIM_NAMELIST[(int)type] );
                }
            }
        }

        /// <summary>
        /// 魔法陣攻撃アセット名作成
        /// </summary>
        /// <param name="isSub">メイン、サブ判定フラグ(true:サブ, false:メイン)</param>
        /// <returns>魔法陣攻撃アセット名</returns>
        private string MakeATKAssetNameS( bool isSub )
        {
            // Unlike MakeATKAssetNameL, this does not check HasSubAttribute, so isSub picks
            // m_subAttr outright. If that is -1, GetAssetBundleName's default returns the case-0
            // bundle.
            int attr = m_mainAttr;
            if ( isSub )
            {
                attr = m_subAttr;
            }

            var attrStr = GetAssetBundleName( attr );
            return attrStr + "/" + QUIZATTACK_ATK_S;
        }

        private string MakeATKAssetNameL( bool isSub )
        {
            // The sub attribute is used only when the card has one and isSub is set. The asset
            // switches from L1 to L2 when IsEffectMax reports true, giving "<bundle>/<L1 or L2>".
            int attr = m_mainAttr;
            if ( HasSubAttribute() )
            {
                if ( isSub )
                {
                    attr = m_subAttr;
                }
            }

            var attrStr = GetAssetBundleName( attr );
            string l = QUIZATTACK_ATK_L1;
            if ( IsEffectMax() )
            {
                l = QUIZATTACK_ATK_L2;
            }
            return attrStr + "/" + l;
        }

        /// <summary>
        /// 最終ダメージ対象の敵情報を取得
        /// </summary>
        /// <param name="isSub">メイン、サブ判定フラグ(true:サブ, false:メイン)</param>
        /// <returns>敵情報</returns>
        private Enemy GetAttackFinalTarget( bool isSub )
        {
            // Starts from the manually chosen target; isTargetDead mirrors the card's isTargeting
            // flag.
            Enemy target = _card.ManualTarget;
            bool isTargetDead = !_card.isTargeting;

            // Copy skills keep the main target's dead flag even when they switch to the sub target
            // for a sub attack.
            if ( _card.param != null && _card.param.IsCopyActionSkill() )
            {
                //コピースキルの場合はサブ攻撃時にサブターゲットが存在すればそちらを使う
                if ( isSub && _card.ManualSubTarget != null )
                {
                    target = _card.ManualSubTarget;
                }
            }
            else
            {
                //攻撃属性がカードのサブ属性と一致する場合はサブターゲットで判定
                int attr = isSub ? m_subAttr : m_mainAttr;
                if ( attr != -1 && attr == _card.GetSubAttr() )
                {
                    target = _card.ManualSubTarget;
                    isTargetDead = !_card.isSubTargeting;
                }
            }

            // Any unusable manual target sends selection through the automatic filter chain: null,
            // marked as dead-on-construct, unable to take damage, or flagged as no longer
            // targeted.
            if ( target == null || target.IsDeathContruct() || !target.IsValidDamage() || isTargetDead )
            {
                target = null;
                Enemy[] enemies = EL_Singleton<EnemyManager>.GetInstance().GetAllEnemy();

                //ターゲットチェック用に記憶
                m_isSubForTarget = isSub;

                //ナレッジアタックの判定は以下の順でターゲットを決める
                List<Enemy> targetEnemies = new List<Enemy>( enemies );
                // Each Check narrows the list in place and returns the next filter, or null to
                // stop. The chain runs alive-and-damageable, then strong affinity, then neutral
                // affinity, then _card.GetMinTurnList.
                Check targetCheck = new Check( GetAttackAliveList );
                while ( targetCheck != null )
                    targetCheck = targetCheck( ref targetEnemies );

                //ダメージエフェクトを出せる対象がいないなら死んでいる対象でもよいから抽選
                if ( targetEnemies.Count > 0 )
                {
                    if ( targetEnemies.Count > 1 )
                        return targetEnemies[UnityEngine.Random.Range( 0, targetEnemies.Count )];
                    else
                        return targetEnemies[0];
                }
                else if ( target == null )
                {
                    return EL_Singleton<EnemyManager>.GetInstance().GetRandomEnemy();
                }
            }
            // Reached only when the manual or sub target passed every check above.
            return target;
        }

        /// <summary>
        /// 生存していてダメージを受けられる敵に絞り込みます.
        /// </summary>
        private Check GetAttackAliveList( ref List<Enemy> enemys )
        {
            // Keeps non-null enemies that are not dead and can take damage.
            List<Enemy> list = new List<Enemy>();
            foreach ( var enem in enemys )
            {
                if ( enem == null )
                    continue;

                //生きてるでしょ？
                if ( enem.IsDead() )
                    continue;

                if ( !enem.IsValidDamage() )
                    continue;

                list.Add( enem );
            }

            //生きてる敵が1体しかいないなら強制ブレイク
            if ( list.Count == 1 )
            {
                enemys = list;
                return null;
            }

            enemys = list;
            return new Check( GetAttackGoodAISHOUList );
        }

        /// <summary>
        /// 生存している配列対象から相性のいいものを探します.
        /// </summary>
        private Check GetAttackGoodAISHOUList( ref List<Enemy> enemys )
        {
            // Uses the sub attribute when the current attack is a sub attack, as recorded in
            // GetAttackFinalTarget.
            int selfAttr = m_isSubForTarget ? m_subAttr : m_mainAttr;
            var goodList = new List<Enemy>();
            foreach ( var enem in enemys )
            {
                if ( enem == null )
                    continue;

                if ( enem.IsDead() )
                    continue;

                // Enemies without an attribute (-1) cannot be strong targets; the neutral filter
                // accepts them instead.
                if ( enem.param.attr == -1 )
                    continue;

                // An AISHOU table value of 1.5 counts as a favourable match; exact float equality
                // is used.
                if ( Consts.AISHOU[selfAttr, enem.param.attr] == 1.5f )
                    goodList.Add( enem );
            }

            // With no favourable match, the list is passed unchanged to the neutral-affinity
            // filter.
            if ( goodList.Count == 0 )
            {
                return new Check( GetAttackNormalAISHOUList );
            }

            //勝てる相手が1体しかいないなら強制ブレイク
            if ( goodList.Count == 1 )
            {
                enemys = goodList;
                return null;
            }
            else
            {
                enemys = goodList;
                return new Check( _card.GetMinTurnList );
            }
        }

        private Check GetAttackNormalAISHOUList( ref List<Enemy> enemys )
        {
            int selfAttr = m_isSubForTarget ? m_subAttr : m_mainAttr;
            var normalList = new List<Enemy>();
            foreach ( var enem in enemys )
            {
                if ( enem == null )
                    continue;

                if ( enem.IsDead() )
                    continue;

                // Neutral means the enemy has no attribute or the AISHOU value is exactly 1.0.
                if ( enem.param.attr == -1 || Consts.AISHOU[selfAttr, enem.param.attr] == 1.0f )
                    normalList.Add( enem );
            }

            //対象が1体しかいないなら強制ブレイク
            if ( normalList.Count == 1 )
            {
                enemys = normalList;
                return null;
            }
            else if ( normalList.Count > 1 )
            {
                enemys = normalList;
            }

            return new Check( _card.GetMinTurnList );
        }

        /// <summary>
        /// 全体攻撃かどうか
        /// </summary>
        /// <returns>全体攻撃ならtrue</returns>
        private bool IsTargetAll()
        {
            // Value 3 in spSkillData.target is treated as an attack on all enemies. It throws if
            // _card.param or spSkillData is null.
            return (_card.param.spSkillData.target == 3);
        }

        /// <summary>
        /// 戦闘 UI を退避させる
        /// </summary>
        private void OutBattleUI()
        {
            // 退避させれ
            GameObject guiObj = EL_Singleton<GameManager>.GetInstance().GuiManager;
            if ( null != guiObj )
            {
                // The offset is applied to the stored default position rather than the current
                // one, so repeated calls do not push the GUI further away.
                guiObj.transform.localPosition = new Vector3( m_defaultGuiPosition.x, m_defaultGuiPosition.y + OUT_BATTLEUI_OFFSET_Y, m_defaultGuiPosition.z );
            }

            // オーラ類のエフェクトを消せれ
            var fieldBuffManager = EL_Singleton<FieldBuffManager>.GetInstance();
            if ( null != fieldBuffManager )
            {
                // Field buff auras are hidden while the battle UI is out of view.
                fieldBuffManager.SetActiveBuffAll( false );
            }
        }

        /// <summary>
        /// Counterpart of OutBattleUI: returns the GUI root to the stored default position and
        /// shows the field buff effects again.
        /// </summary>
        private void InBattleUI()
        {
            // 戻せれ
            GameObject guiObj = EL_Singleton<GameManager>.GetInstance().GuiManager;
            if ( null != guiObj )
            {
                guiObj.transform.localPosition = m_defaultGuiPosition;
            }

            // オーラ類のエフェクトを出せれ
            var fieldBuffManager = EL_Singleton<FieldBuffManager>.GetInstance();
            if ( null != fieldBuffManager )
            {
                fieldBuffManager.SetActiveBuffAll( true );
            }
        }

        /// <summary>
        /// 正解時の魔法陣エフェクト開始処理を行う.
        /// </summary>
        /// <param name="correctCnt">正解回数</param>
        private void SetupCorrectEffect( int correctCnt )
        {
            // isSub is true whenever the card has a sub attribute, whatever the answer count.
            bool isSub = false;
            if ( HasSubAttribute() )
            {
                isSub = true;
            }
            // Circles alternate with the count: odd counts (1, 3, …) use the sub-attribute asset
            // and even counts use the main one, but only when a sub attribute exists.
            bool s = isSub && (correctCnt % 2 == 1);

            // An attack on all enemies places the circle on the "Enemy2" group instead of one
            // enemy.
            if ( IsTargetAll() )
            {
                SetupEffectS( "Enemy2", correctCnt, s );
            }
            else
            {
                // A single-target attack resolves its target with the sub flag whenever a sub
                // attribute exists, and adds no circle if that target is null or dead.
                var enemy = GetAttackFinalTarget( isSub );
                if ( enemy != null && enemy.IsDead() == false )
                {
                    SetupEffectS( enemy.name, correctCnt, s );
                }
            }
        }

        /// <summary>
        /// 魔法陣エフェクト開始処理を行う.
        /// </summary>
        /// <param name="name">敵名</param>
        /// <param name="correctCnt">正解回数</param>
        /// <param name="isSub">メインかサブか</param>
        private void SetupEffectS( string name, int correctCnt, bool isSub )
        {
            var bsm = EL_Singleton<BattleSkillManager>.I;
            // The locator index is the answer count, wrapped by GetLocatorObj, so successive
            // answers spread over different locators.
            GameObject locator = GetLocatorObj( name, correctCnt );

            //汎用エフェクトのインスタンス化
            var attackSObj = bsm.SearchAndInstantiate( MakeATKAssetNameS( isSub ) );
            // Activating, parenting and playing happen only when both the effect and the locator
            // were found.
            if ( attackSObj != null && locator != null )
            {
                attackSObj.SetActive( true );
                // Parenting and then resetting the local transform puts the effect exactly on the
                // locator at unit scale.
                attackSObj.transform.parent = locator.transform;
                attackSObj.transform.localPosition = Vector3.zero;
                attackSObj.transform.localRotation = Quaternion.identity;
                attackSObj.transform.localScale = Vector3.one;

                //アタッチされているアニメーションを一通りリストに追加しておく
                SetupAEVListener( attackSObj );

                //演出開始
                var attackSObjAnim = attackSObj.GetComponent<Animation>();
                if ( attackSObjAnim != null )
                {
                    attackSObjAnim.Stop();
                    attackSObjAnim.Play( ATK_S_ANIM_NAMELIST[(int)ATK_S_ANIM_TYPE.LOOP] );
                    // Each playing circle is kept in m_correctEffAnimList so later steps can reach
                    // every circle created so far.
                    m_correctEffAnimList.Add( attackSObjAnim );
                }
            }
        }

        /// <summary>
        /// 状態に応じて特殊スキルパラメータを切り替える
        /// </summary>
        private void ApplyCondition()
        {
            // A null param or an incomplete charge selects the normal condition switch; a
            // completed charge selects the charge variant.
            if ( _card.param == null || !_card.param.isChargeComplete )
            {
                SwitchSpecialSkillParamByCondition();
            }
            else
            {
                SwitchSpecialSkillParamByConditionByCharge();
            }
        }
    }

    #region クイズメテオ
    /// <summary>
    /// クイズメテオの特殊スキルリスト
    /// </summary>
    private partial class SpecialSkill_QuizMeteor : SpecialSKill_CmdBase
    {
        /// <summary>
        /// Values used as SpCommand invokeTime: the pre-action at 0, and the camera change and quiz
        /// start at 1.3.
        /// </summary>
        private const float INVOKE_TIME_PREACTION = 0.0f;
        private const float INVOKE_TIME_QUIZ_CHANGE_CAMERA = 1.3f;

        /// <summary>
        /// 毎回の脳力の値の最小値
        /// </summary>
        private const int SS_RIGHT_BRAIN_NUMBER_MIN = 1;
        /// <summary>
        /// 毎回の脳力の値の最大値
        /// </summary>
        private const int SS_RIGHT_BRAIN_NUMBER_MAX = 150;
        /// <summary>
        /// 脳力取得数
        /// </summary>
        private const int SS_RIGHT_BRAIN_NUMBER_SPAN = 40;

        /// <summary>
        /// ランク２アップカメラのアニメ再生時間
        /// </summary>
        private const float RANK_UP_02_CAMERA_ANIM_TIME = 0.630f;

        /// <summary>
        /// ランク３アップカメラのアニメ再生時間
        /// </summary>
        private const float RANK_UP_03_CAMERA_ANIM_TIME = 0.967f;

        /// <summary>
        /// アタックカメラのアニメ再生時間
        /// </summary>
        private const float ATTACK_CAMERA_ANIM_TIME = 1.967f;

        /// <summary>
        /// 各メテオ攻撃の間隔
        /// </summary>
        private const float METEOR_ATTACK_SPAN = 0.1f;

        /// <summary>
        /// 各メテオ攻撃が当たるまでのディレイ
        /// </summary>
        private const float METEOR_ATTACK_DAMAGE_DELAY = 0.0f;

        /// <summary>
        /// すべての攻撃が終わられて演出終了までの時間
        /// </summary>
        private const float METEOR_ATTACK_END_AFTER_TIME = 1.0f;

        /// <summary>
        /// エフェクト終了時にフェードするまでの時間
        /// </summary>
        private const float FINISH_FADE_TIME = 0.5f;

        /// <summary>
        /// エフェクト終了時にフェード後に残る時間
        /// </summary>
        private const float FINISH_FADE_REMAIN_TIME = 0.5f;

        /// <summary>
        /// 戦闘ＵＩを退避させるときのオフセット値
        /// </summary>
        private const float OUT_BATTLEUI_OFFSET_Y = -2000f;


        #region メンバ
        /// <summary>
        /// カメラエフェクトルートオブジェクト
        /// </summary>
        private GameObject m_camRootObj;

        /// <summary>
        /// 敵オブジェクト一式
        /// </summary>
        private GameObject m_enemyAllObj;

        /// <summary>
        /// 背景のルートオブジェクト
        /// </summary>
        private GameObject m_bgRoot;

        /// <summary>
        /// 正解エフェクトの生成先
        /// </summary>
        private GameObject m_correctEffectRoot;

        /// <summary>
        /// 画面フェード用オブジェクト
        /// </summary>
        private GameObject m_fadeScreenObj;

        /// <summary>
        /// 画面フェード用オブジェクトのマテリアル
        /// </summary>
        private Material m_fadeScreenMat;

        /// <summary>
        /// サブ属性チェック用
        /// </summary>
        private bool m_isSubForTarget;

        /// <summary>
        /// クイズ中かどうか
        /// </summary>
        private bool m_isQuizState;

        /// <summary>
        /// 脳力クイズコントローラオブジェクト
        /// </summary>
        private GameObject m_ssQuizControllerObj;

        /// <summary>
        /// 正解数
        /// </summary>
        private int m_correctCnt;

        /// <summary>
        /// 戦闘カメラの位置を記憶しておくバッファ
        /// </summary>
        private Vector3 m_defaultGuiPosition;

        /// <summary>
        /// デフォルトの BGM 音量を記憶しておくバッファ
        /// </summary>
        private float m_defaultBGMVolume;

        /// <summary>
        /// スキルレベルにより強化されたスキル情報
        /// </summary>
        private SkillData m_awakeAddSkill;

        /// <summary>
        /// 最終攻撃の回数
        /// </summary>
        private int m_finalAttackNum;

        /// <summary>
        /// ランク２上昇の閾値
        /// </summary>
        private int m_thrsRank02;

        /// <summary>
        /// ランク３上昇の閾値
        /// </summary>
        private int m_thrsRank03;

        /// <summary>
        /// コンボの表示エフェクトオブジェクト
        /// </summary>
        private GameObject m_comboEffectObj;

        /// <summary>
        /// コンボエフェクトオブジェクトのアニメーションコンポーネント
        /// </summary>
        private Animation m_comboEffectAnim;

        /// <summary>
        /// コンボエフェクトオブジェクトのフォント
        /// </summary>
        private exSpriteFont m_comboEffectFont;

        /// <summary>
        /// 現在のコンボアニメの状態
        /// </summary>
        private ComboAnimId m_currentComboAnimId;

        /// <summary>
        /// 魔方陣コントローラエフェクトのルートオブジェクト
        /// </summary>
        private GameObject m_mhjObj;

        /// <summary>
        /// 魔方陣コントローラオブジェクトのアニメーションコンポーネント
        /// </summary>
        private Animation m_mhjAnim;

        /// <summary>
        /// ブラーロケータリスト
        /// </summary>
        private List<Transform> m_blurLocatorList;


        /// <summary>
        /// スペシャルスキル用クイズコントローラ
        /// </summary>
        private SSRightBrainQuizController m_ssQuizController;

        /// <summary>
        /// 魔方陣制御用
        /// </summary>
        // アニメ名リスト
        private readonly ReadOnlyCollection<string> MHG_CTRL_ANIM_NAMELIST = Array.AsReadOnly<string>( new string[]
            {
                "QuizMeteor_mhgCtrl_In",
                "QuizMeteor_mhgCtrl_Loop01",
                "QuizMeteor_mhgCtrl_Loop02",
                "QuizMeteor_mhgCtrl_Loop03",
                "QuizMeteor_mhgCtrl_Rankup02",
                "QuizMeteor_mhgCtrl_Rankup03",
                "QuizMeteor_mhgCtrl_Attack",
                "QuizMeteor_mhgCtrl_Attack2",
                "QuizMeteor_mhgCtrl_AttackLoop",
            } );

        /// <summary>
        /// 脳力クイズカメラ用
        /// </summary>
        // アニメ名リスト
        private readonly ReadOnlyCollection<string> CAMERA_ANIM_NAMELIST = Array.AsReadOnly<string>( new string[]
            {
                "QuizMeteor_cam_In",
                "QuizMeteor_cam_Loop01",
                "QuizMeteor_cam_Loop02",
                "QuizMeteor_cam_Loop03",
                "QuizMeteor_cam_Rankup02",
                "QuizMeteor_cam_Rankup03",
                "QuizMeteor_cam_Attack",
                "QuizMeteor_cam_Attack2",
                "QuizMeteor_cam_AttackLoop",
            } );

        /// <summary>
        /// -1 means "no attribute". PreCalculate sets both fields from the card before the commands
        /// are built.
        /// </summary>
        private int m_mainAttr = -1;
        private int m_subAttr = -1;

        /// <summary>
        /// Object names passed to BattleSkillManager.SearchAndInstantiate after CommandPreAction
        /// has loaded the bundles.
        /// </summary>
        const string EF_SS_QUIZMETEOR_CAMERA_ROOT = "QuizMeteor_camRoot";
        const string EF_SS_QUIZMETEOR_COMBO_FONT = "ComboFont";
        const string EF_SS_QUIZMETEOR_BG = "BG";
        const string EF_SS_QUIZMETEOR_CHARA = "Card";
        const string EF_SS_QUIZMETEOR_SCREEN = "Screen";
        const string EF_SS_QUIZMETEOR_MHG_CTRL = "QuizMeteor_mhgCtrl";
        const string EF_SS_QUIZMETEOR_CORRECT_EFFECT = "CorrectEffect";
        const string EF_SS_QUIZMETEOR_MHG_LOC_PREFIX_MAIN = "main_";
        const string EF_SS_QUIZMETEOR_MHG_LOC_PREFIX_SUB = "sub_";
        const string EF_SS_QUIZMETEOR_MHG_LOC_01 = "01_";
        const string EF_SS_QUIZMETEOR_MHG_LOC_02 = "02_";
        const string EF_SS_QUIZMETEOR_MHG_LOC_03 = "03_";
        /// <summary>
        /// Name of the child under the root effect that holds the blur locators, and the prefix
        /// PartialMatchTransformFind matches them by.
        /// </summary>
        static readonly string EF_SS_QUIZMETEOR_LOCATOR_BLUR_ROOT = "BlurLocator";
        static readonly string EF_SS_QUIZMETEOR_LOCATOR_BLUR = "locator_blur_";
        static readonly string EF_SS_QUIZMETEOR_ATTACK = "Attack";
        #endregion

        #region オーバーライドメソッド

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpecialSkill_QuizMeteor( Card card )
            : base( card )
        {
        }

        /// <summary>
        /// スキルパラメータ 2 ：クイズ解答人数
        /// （スキルによって実体クラスが異なるため、途中で実体を参照するような実装を避ける）
        /// </summary>
        private int GetMaxQuizNum()
        {
            // The base skill parameter plus the awakening bonus, with 0 added when no bonus
            // exists. For example, SSParam2 10 and bonus 2 give 12.
            return (SSParam2 + (m_awakeAddSkill == null ? 0 : m_awakeAddSkill.param2));
        }

        /// <summary>
        /// スキルパラメータ 3 ：クイズの制限時間
        /// （スキルによって実体クラスが異なるため、途中で実体を参照するような実装を避ける）
        /// </summary>
        private int GetQuizTime()
        {
            return (SSParam3 + (m_awakeAddSkill == null ? 0 : m_awakeAddSkill.param3));
        }

        /// <summary>
        /// スキルパラメータ 4 ：クイズのペナルティ時間
        /// （スキルによって実体クラスが異なるため、途中で実体を参照するような実装を避ける）
        /// </summary>
        private int GetQuizPenaltyTime()
        {
            return (SSParam4 + (m_awakeAddSkill == null ? 0 : m_awakeAddSkill.param4));
        }

        /// <summary>
        /// 事前計算
        /// </summary>
        /// <param name="card">呼び出し元カードクラス</param>
        protected override void PreCalculate( Card card )
        {
            // Clears any remaining quiz time left from a previous activation.
            EL_Singleton<QuizManager>.GetInstance().SSQuizRemainTime = 0;

            // Must run before CreateCommandList, which calls GetMaxQuizNum through these bonus
            // values.
            m_awakeAddSkill = _card.CalcSpecialSkillParamUp( SkillData.Type.QuizMeteor );

            m_mainAttr = card.param.attr;
            m_subAttr = card.param.GetSubAttributeForChainSlash();

            //戦闘用カメラの位置をデフォルト状態で記憶しておく
            var guiObj = EL_Singleton<GameManager>.GetInstance().GuiManager;
            if ( guiObj != null )
            {
                // Kept as the baseline that OutBattleUI offsets from and InBattleUI restores; it
                // stays at its default value when no GUI object exists.
                m_defaultGuiPosition = guiObj.transform.localPosition;
            }
        }

        /// <summary>
        /// コマンドリスト作成
        /// </summary>
        protected override void CreateCommandList()
        {
            BattleSkillManager bsm = EL_Singleton<BattleSkillManager>.GetInstance();
            GameManager gameManager = EL_Singleton<GameManager>.GetInstance();

            // ここで使用するリソースを頭に積む
            bsm.ClearBundleResourceList();

            //ランク閾値の算出
            this.m_thrsRank02 = this.GetRankThreshold( MHG_CTRL_RANK_TYPE.RANK02 );
            this.m_thrsRank03 = this.GetRankThreshold( MHG_CTRL_RANK_TYPE.RANK03 );

            SpCommand command = new SpCommand();
            command.invokeTime = INVOKE_TIME_PREACTION;
            command.funcAction = CommandPreAction;
            // The pre-action comes first in both branches, so the camera root, controller and blur
            // locators exist before later commands run.
            m_commandList.Add( command );

            // クイズ解答があるか、ないか、画面の構成が違うのでここで動作を分ける
            if ( gameManager.IsDefender() || gameManager.IsCoop2P() || IsErrorData() )
            {
                // 正解数は最大クイズ数の半分とする
                m_correctCnt = GetMaxQuizNum() / 2;

                float timeRankUp = INVOKE_TIME_QUIZ_CHANGE_CAMERA;
                // 魔方陣のランク状態を設定する
                command = new SpCommand();
                command.invokeTime = timeRankUp;
                // Example: thresholds 3 and 6 with 4 correct answers select RANK02; 6 or more
                // select RANK03.
                if ( m_correctCnt < this.m_thrsRank02 )
                {
                    command.funcAction = () => { ChangeMahoujinRankState( MHG_CTRL_RANK_TYPE.RANK01 ); };
                }
                else if ( m_correctCnt < this.m_thrsRank03 )
                {
                    command.funcAction = () => { ChangeMahoujinRankState( MHG_CTRL_RANK_TYPE.RANK02 ); };
                }
                else
                {
                    command.funcAction = () => { ChangeMahoujinRankState( MHG_CTRL_RANK_TYPE.RANK03 ); };
                }
                m_commandList.Add( command );

                // Because m_correctCnt is half the maximum, this holds only when the maximum is 0
                // or less. Any positive maximum takes the normal attack branch.
                if ( this.m_correctCnt >= this.GetMaxQuizNum() )
                {
                    // 全問正解なので終了時演出に
                    command = new SpCommand();
                    command.invokeTime = timeRankUp;
                    command.funcAction = CommandChangeCameraAndMahoujinAttack2;
                    m_commandList.Add( command );
                }
                else
                {
                    // 全問正解ではないので通常演出
                    command = new SpCommand();
                    command.invokeTime = timeRankUp;
                    command.funcAction = CommandChangeCameraAndMahoujinAttack;
                    m_commandList.Add( command );
                }

                // A clip length of zero or less, meaning none is available, is replaced by the
                // fixed attack camera time.
                float timeAttack = GetCameraAnimationLength( CAMERA_ANIM_TYPE.ATTACK );
                if ( timeAttack <= 0 )
                {
                    timeAttack = ATTACK_CAMERA_ANIM_TIME;
                }

                // ループを開始する
                command = new SpCommand();
                command.invokeTime = timeRankUp + timeAttack;
                command.funcAction = CommandChangeCameraAndMahoujinAttackLoop;
                m_commandList.Add( command );

                // 攻撃開始
                this.m_finalAttackNum = this.m_correctCnt;
                // At least one hit is scheduled even with zero correct answers.
                if ( this.m_finalAttackNum <= 0 )
                {
                    this.m_finalAttackNum = 1;
                }

                // Hit i starts at timeRankUp + timeAttack + i × 0.1 s. For 3 hits the offsets
                // after the attack camera are 0, 0.1 and 0.2, and i = 1 is a sub hit when a sub
                // attribute exists.
                for ( int i = 0; i < this.m_finalAttackNum; i++ )
                {
                    bool s = (i % 2 == 1);
                    command = new SpCommand();
                    command.invokeTime = timeRankUp + timeAttack + (i * METEOR_ATTACK_SPAN);
                    if ( s && HasSubAttribute() )
                    {
                        command.funcAction = CommandSetupAttackSub;
                    }
                    else
                    {
                        command.funcAction = CommandSetupAttackMain;
                    }
                    m_commandList.Add( command );

                    command = new SpCommand();
                    command.invokeTime = timeRankUp + timeAttack + (i * METEOR_ATTACK_SPAN);
                    // Every hit except the last two gets a plain damage command of its own side.
                    if ( i != this.m_finalAttackNum - 1 && i != this.m_finalAttackNum - 2 )
                    {
                        if ( s && HasSubAttribute() )
                        {
                            command.funcAction = CommandCalcDamageSub;
                        }
                        else
                        {
                            command.funcAction = CommandCalcDamageMain;
                        }
                    }
                    else if ( i == this.m_finalAttackNum - 2 )
                    {
                        if ( false == HasSubAttribute() )
                        {
                            command.funcAction = CommandCalcDamageMain;
                        }
                        else if ( false == IsSameTargetAttribute() )
                        {
                            if ( s )
                            {
                                command.funcAction = CommandCalcDamageSubLast;
                            }
                            else
                            {
                                command.funcAction = CommandCalcDamageMainLast;
                            }
                        }
                        else if ( s )
                        {
                            command.funcAction = CommandCalcDamageSub;
                        }
                        else
                        {
                            command.funcAction = CommandCalcDamageMain;
                        }
                    }
                    else if ( i == this.m_finalAttackNum - 1 )
                    {
                        if ( s && HasSubAttribute() )
                        {
                            command.funcAction = CommandCalcDamageSubLast;
                        }
                        else
                        {
                            command.funcAction = CommandCalcDamageMainLast;
                        }
                    }

                    m_commandList.Add( command );
                }

                // 終了演出の開始
                command = new SpCommand();
                // The fade screen starts in the slot right after the last hit.
                command.invokeTime = timeRankUp + timeAttack + (this.m_finalAttackNum * METEOR_ATTACK_SPAN);
                command.funcAction = CommandCreateFadeScreen;
                m_commandList.Add( command );

                // 攻撃の終了
                command = new SpCommand();
                // Clearing the enemy hit flag and CommandEnd share one time, 1 s after the fade
                // starts; the clear command is added first.
                command.invokeTime = timeRankUp + timeAttack + (this.m_finalAttackNum * METEOR_ATTACK_SPAN) + METEOR_ATTACK_END_AFTER_TIME;
                command.funcAction = CommandClearFlagEnemyHittingSkill;
                m_commandList.Add( command );

                // 特殊演出コマンド終了
                command = new SpCommand();
                command.invokeTime = timeRankUp + timeAttack + (this.m_finalAttackNum * METEOR_ATTACK_SPAN) + METEOR_ATTACK_END_AFTER_TIME;
                command.funcAction = CommandEnd;
                m_commandList.Add( command );

                // Nothing to wait for, so Action is not held back by the quiz flag.
                m_isQuizState = false;
            }
            else
            {
                // Action returns false while this flag is set.
                m_isQuizState = true;

                //クイズ問題スタートの演出終了と同時にカメラズーム変更
                float changeCameraTime = INVOKE_TIME_QUIZ_CHANGE_CAMERA;

                command = new SpCommand();
                command.invokeTime = changeCameraTime;
                // The loop camera and the quiz controller start together at 1.3 s, when the quiz
                // intro finishes.
                command.funcAction = CommandChangeCameraLoop01;
                m_commandList.Add( command );

                //脳力クイズ作成
                command = new SpCommand();
                command.invokeTime = changeCameraTime;
                command.funcAction = CommandCreateSSQuizController;
                m_commandList.Add( command );
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public override void Update()
        {
            // Base update runs first, then the combo display watchdog.
            base.Update();

            // コンボアニメの監視
            if ( m_currentComboAnimId != ComboAnimId.NONE && m_currentComboAnimId != ComboAnimId.Finish && m_currentComboAnimId != ComboAnimId.Finish2 )
            {
                // 再生が途切れた場合はループアニメを再生する
                if ( null != m_comboEffectAnim && m_comboEffectAnim.gameObject.activeSelf )
                {
                    // If a combo clip has ended while its object is still active, Loop restarts so
                    // the combo counter keeps animating.
                    if ( false == m_comboEffectAnim.isPlaying )
                    {
                        PlayComboAnim( ComboAnimId.Loop );
                    }
                }
            }
        }

        /// <summary>
        /// スキルデータが不正かどうか
        /// </summary>
        /// <returns>不正ならtrue</returns>
        private bool IsErrorData()
        {
            bool isError = false;
            // Any missing link in card, param or special-skill data counts as an error and selects
            // the no-quiz branch in CreateCommandList.
            if ( _card == null || _card.param == null || _card.param.spSkillData == null )
            {
                isError = true;
            }
            return isError;
        }

        /// <summary>
        /// 行動有効フラグ判定
        /// </summary>
        /// <returns>行動有効フラグ</returns>
        protected override bool Action()
        {
            // The base check is applied first; the quiz state can only block further.
            if ( !base.Action() )
                return false;

            if ( m_isQuizState )
                return false;

            return true;
        }

        #endregion

        #region コマンドディスパッチャ
        /// <summary>
        /// クイズメテオ第１アクション（カメラ・オーラの初期化）
        /// </summary>
        private void CommandPreAction()
        {
            BattleSkillManager bsm = EL_Singleton<BattleSkillManager>.GetInstance();

            // キャラコンボ画面の時はスキルを受け付けない設定にする
            GameManager gameManager = EL_Singleton<GameManager>.I;
            // In defender or single 3D battle, the quiz manager's enemy UI activation flag is
            // turned off for the duration.
            if ( gameManager.IsDefender() || gameManager.IsSingle3dBattle() )
            {
                EL_Singleton<QuizManager>.I.SetEnemyUIActivateFlag( false );
            }

            // 属性ごとのアセットバンドル名取得
            string attrStr = GetAssetBundleName( m_mainAttr );
            // Rebuilds the bundle list: the shared effect bundle first, then the main attribute
            // bundle, then the sub attribute bundle when one exists.
            bsm.ClearBundleResourceList();
            // 使用するバンドルリソースを積む
            if ( false == string.IsNullOrEmpty( "EF_QuizMeteor_69x8ht5h" ) )
            {
                bsm.MakeBundleResourceList( "EF_QuizMeteor_69x8ht5h", false );
            }
            if ( false == string.IsNullOrEmpty( attrStr ) )
            {
                bsm.MakeBundleResourceList( attrStr, true );
            }
            if ( HasSubAttribute() )
            {
                string subAttrStr = GetAssetBundleName( m_subAttr );
                bsm.MakeBundleResourceList( subAttrStr, true );
            }

            // Everything below depends on the shared root effect. Without it nothing is
            // instantiated and StartEffectUI is told an error occurred.
            m_rootEffectObject = bsm.SearchBundleEffectObject( "EF_QuizMeteor_69x8ht5h" );
            bool isSpecialSkillError = false;

            if ( m_rootEffectObject != null )
            {
                // カメラルートのインスタンス化=============================================================
                m_camRootObj = bsm.SearchAndInstantiate( EF_SS_QUIZMETEOR_CAMERA_ROOT );
                if ( m_camRootObj != null )
                {
                    // The camera root is attached to the card object and starts on the intro
                    // camera clip.
                    SetupAEVListener( m_camRootObj );
                    m_camRootObj.SetActive( true );

                    // キャラの子供として紐付け
                    Utils.AttachNotifyObject( m_camRootObj, _card.gameObject, false );

                    // カメラアニメーション変更
                    ChangeCameraAnimation( CAMERA_ANIM_TYPE.IN );

                    //戦闘用カメラを取り出して、スペシャルスキル用カメラが負けないためにdepthを変更する
                    var deckCamera = m_camRootObj.GetComponentInChildren<Camera>();
                    // The special-skill camera becomes DeckManager's external camera and is
                    // registered for post effects. The special-skill layer is then removed from
                    // its culling mask.
                    if ( null != deckCamera )
                    {
                        EL_Singleton<DeckManager>.I.SetExternalCamera( deckCamera );
                        EL_Singleton<PostEffectController>.I.Register( deckCamera );

                        //描画負荷軽減
                        Utils.DisableCullingMaskForSpecialSkillLayer( deckCamera );
                    }
                    deckCamera.depth = -1;
                }

                //BGのインスタンス化=======
                m_bgRoot = bsm.SearchAndInstantiate( EF_SS_QUIZMETEOR_BG );
                if ( m_bgRoot != null )
                {
                    SetupAEVListener( m_bgRoot );
                    m_bgRoot.SetActive( true );
                }

                //キャラのインスタンス化=======
                var cardObj = bsm.SearchAndInstantiate( EF_SS_QUIZMETEOR_CHARA );
                if ( null != cardObj )
                {
                    var cardRenderer = cardObj.GetComponent<Renderer>();
                    // Renderer.materials returns per-renderer material instances. The card's big
                    // texture is set on the first one so the card art shows on the scene model.
                    if ( null != cardRenderer && null != cardRenderer.materials && 0 < cardRenderer.materials.Length )
                    {
                        cardRenderer.materials[0].SetTexture( "_MainTex", _card.param.bigTexture );
                    }
                }

                // コントローラオブジェクトのインスタンス化
                m_mhjObj = bsm.SearchAndInstantiate( EF_SS_QUIZMETEOR_MHG_CTRL );
                if ( m_mhjObj != null )
                {
                    // The controller starts with the intro animation at rank 1. It is then
                    // attached to the card so it follows it.
                    m_mhjAnim = m_mhjObj.GetComponent<Animation>();

                    // コントローラ
                    ChangeMahoujinAnimation( MHG_CTRL_ANIM_TYPE.IN );
                    ChangeMahoujinRankState( MHG_CTRL_RANK_TYPE.RANK01 );

                    Utils.AttachNotifyObject( m_mhjObj, _card.gameObject, false );
                }

                // The blur locators are collected from children of the blur root whose names match
                // the locator prefix.
                var ro = m_rootEffectObject.transform.Find( EF_SS_QUIZMETEOR_LOCATOR_BLUR_ROOT );
                if ( null != ro )
                {
                    this.m_blurLocatorList = PartialMatchTransformFind( ro, EF_SS_QUIZMETEOR_LOCATOR_BLUR );
                }

                //マテリアルポストエフェクトフラグ設定
                GraphicsUtils.SetPostEffectSetting( m_rootEffectObject );
            }
            else
            {
                isSpecialSkillError = true;
            }

            //エフェクト開始演出.
            StartEffectUI( isSpecialSkillError );

            //BGMを0.2秒で現在の0.2倍の音量に変更する指令をだす
            var soundMgr = EL_Singleton<SoundManager>.GetInstance();
            // The current BGM volume is saved before fading it to 20% over 0.2 s, so the original
            // level is kept.
            m_defaultBGMVolume = soundMgr.GetBGMVolume();
            soundMgr.ChangeBGMVolumeWithFade( m_defaultBGMVolume * 0.2f, 0.2f );
        }

        /// <summary>
        /// クイズメテオカメラ変換ループ01再生
        /// </summary>
        private void CommandChangeCameraLoop01()
        {
            // Switches the camera to the first rank loop when the quiz begins.
            ChangeCameraAnimation( CAMERA_ANIM_TYPE.LOOP01 );
        }

        /// <summary>
        /// クイズメテオカメラと魔方陣変換(ランク2移行演出)
        /// </summary>
        private void CommandChangeCameraAndMahoujinRankUp02()
        {
            // The camera, rank state and controller animation switch together so the rank-up
            // effect stays in sync; the Loop02 command then switches both to the steady rank-2
            // loop.
            ChangeCameraAnimation( CAMERA_ANIM_TYPE.RANK_UP_02 );
            ChangeMahoujinRankState( MHG_CTRL_RANK_TYPE.RANK02 );
            ChangeMahoujinAnimation( MHG_CTRL_ANIM_TYPE.RANK_UP_02 );
        }

        /// <summary>
        /// クイズメテオカメラと魔方陣変換(ランク2)
        /// </summary>
        private void CommandChangeCameraAndMahoujinLoop02()
        {
            ChangeCameraAnimation( CAMERA_ANIM_TYPE.LOOP02 );
            ChangeMahoujinAnimation( MHG_CTRL_ANIM_TYPE.LOOP02 );
        }

        /// <summary>
        /// クイズメテオカメラと魔方陣変換(ランク3移行演出)
        /// </summary>
        private void CommandChangeCameraAndMahoujinRankUp03()
        {
            // Same three-part switch as the rank-2 transition, for rank 3.
            ChangeCameraAnimation( CAMERA_ANIM_TYPE.RANK_UP_03 );
            ChangeMahoujinRankState( MHG_CTRL_RANK_TYPE.RANK03 );
            ChangeMahoujinAnimation( MHG_CTRL_ANIM_TYPE.RANK_UP_03 );
        }
        #endregion
    }
    #endregion
    #endregion
}
