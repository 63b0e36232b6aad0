/// <summary>
/// Values are explicit, so these members keep their numbers if reordered; NONE is 0 and therefore
/// the default value.
/// </summary>
public enum SYMBOLID
{
    NONE = 0,

    /// @brief プロトタイプ宣言
    PROTOTYPE = 1,
    /// @brief 関数宣言
    FUNCTION = 2,
    /// @brief 変数宣言
    VARIABLE = 3,
    /// @brief パラメータ宣言
    PARAMETER = 4,
}

/// <summary>
/// Ids are implicit and sequential from 0, so each member's value is its position. Inserting,
/// removing or moving a member renumbers all that follow, and any id already stored or compiled
/// would then select a different function.
/// </summary>
public enum SYSFUNCID
{
    /// <summary>
    /// NONE is 0, the default; LOGS is 1, LOGM 2, EXIT 3, RANDOM 4 and ENEMY_GET_HP 5.
    /// </summary>
    NONE,

    //----------------------------------------------
    //  共用見取の機能
    LOGS,                       //!< システムログ出し.
    LOGM,                       //!< デバッグ用ログ出し.
    EXIT,                       //!< AIの強制終了.
    RANDOM,                     //!< ランダム関数.
    //----------------------------------------------
    //  敵系の機能
    ENEMY_GET_HP,               //!< 敵のHPを獲得.
    ENEMY_GET_TURN,             //!< 敵が行動可能かどうかを獲得.
    ENEMY_ANGRY_STATE,          //!< 敵がアングリー状態かを取得.
    ENEMY_STUN_STATE,           //!< 敵がスタン状態かを取得.
    ENEMY_PLAY_MOTION,          //!< 敵のモーション再生.
    ENEMY_ATTACK,               //!< 単体攻撃.
    ENEMY_ATTACK_ALL,           //!< 無差別全体攻撃.
    ENEMY_CHANGE_ATTR,          //!< 属性変更.
    ENEMY_ANGRY,                //!< アングリー状態を強制継続.
    ENEMY_SKILL,                //!< 敵のスキル発動フラグ.
    //----------------------------------------------
    //  DIRE連勝
    ENEMY_SET_TURN,             //!< 敵の行動を設定.
    //----------------------------------------------
    //  表示系
    MENU_SHOW_TEXT,             //!< テキストウインドウ表示
    /// <summary>
    /// Sits among the display entries rather than beside ENEMY_ATTACK; moving it would shift every
    /// later id.
    /// </summary>
    ENEMY_ATTACK_MULTI,         //!< ターゲット複数ダメージ
    //----------------------------------------------
    //  敵取得効果追加
    ENEMY_GET_MAXHP,            //!< 敵の最大HPを獲得.
    ENEMY_CHECK_BUFF,           //!< 敵が所定のバフを掛けているかどうかを獲得.
    //----------------------------------------------
    //  RTCquestで追加
    ENEMY_SET_ATK,              //!< ATKを再計算
    ENEMY_GET_ATK,              //!< ATKを取得
    ENEMY_SET_STUNVALUE,        //!< スタン値を設定
    ENEMY_GET_STUNVALUE,        //!< スタン値を取得
    ENEMY_GET_ATTR,             //!< 属性を取得
    //----------------------------------------------
    //  召喚対応
    ENEMY_SUMMON_ATTACK,        //!< 召喚後攻撃
    //----------------------------------------------
    //  パーツHP対応
    ENEMY_GET_PARTS_HP,         //!< 敵のパーツのHPを獲得
    //----------------------------------------------
    //  表示命令追加
    ENEMY_SET_MOTION_NAME,          //!< モーションデータを変更
    ENEMY_SET_MATPRO_COLOR,         //!< カラー
    ENEMY_SET_MATPRO_ADDCOLOR,      //!< アドカラー
    ENEMY_SET_MATPRO_MULCOLOR,      //!< 乗算カラー
    ENEMY_SET_MATPRO_MATCAP,        //!< マットキャップ
    ENEMY_SET_MATPRO_FASTRIM,       //!< 高速足切り
    ENEMY_SET_MATPRO_FLASH,         //!< フラッシュ
    //----------------------------------------------
    //  他の敵用機能
    ENEMY_OTHERENEMYSTUNSTATUS,     //!< 他の敵のスタンゲージを取得
    ENEMY_GET_OTHERENEMY_HP,        //!< 別の敵のHPを取得.
    ENEMY_GET_OTHERENEMY_GLOBALPARAM, //!< 別の敵のグローバル変数を取得.
    ENEMY_GET_OTHERENEMY_DEADSTATE, //!< 別の敵が死亡中かを取得.
    ENEMY_GET_PREEMPTIVE_ATTACK_FLAG, //!< 先制攻撃メッセージ表示フラグを取得.
    ENEMY_DEACTIVATE_OTHERENEMY,    //!< 別の敵を非アクティブに.
    ENEMY_ATTACH_ENEMY_OBJECT,      //!< 敵アタッチオブジェクトの作成
    ENEMY_PLAY_MOTION_OTHER,        //!< 別の敵配置物の指定モーションの再生
    ENEMY_SET_REPOP_ID,             //!< 死亡時に共存できない敵ID, 赤ランダム復活
    ENEMY_CHECK_CONTAINS_PREDATION_ENEMYID, //!< スキルにて食べる対象だったかチェック
    ENEMY_CLEAR_PREDATION_ENEMYID_LIST,     //!< 食べる対象だったことかチェックをクリア
    ENEMY_SKILL_NO_RETURN_IDlE_MOTION, //!< 帰更待機選択を強制破棄してスキルを発動するフラグ
    ENEMY_SET_SELF_BUFF,          //!< 自身のバフ設定
    ENEMY_REMOVE_SELF_BUFF,       //!< 自身のバフを解除
    ENEMY_CHECK_SELF_BUFF,        //!< 自身のバフ状態取得
    ENEMY_SET_STUNMAGNIFICATION,        //!< スタン倍率設定
    ENEMY_SET_ANSWER_DAMAGE_LOCATOR_SPECIFIC_QUIZ, //!< 特定の設問だけに間違えたタイミングのダメージ作成ロケータを使用するフラグを設定
    ENEMY_ADD_DAMAGE_SELF, //!< 自分自身にダメージを与えます
    /// <summary>
    /// Reserve entries keep ids open. Give a block a new function by renaming its first reserve
    /// entry in place, not by inserting a member.
    /// </summary>
    ENEMY_RESERVE28,            //!< 予約
    ENEMY_RESERVE29,            //!< 予約
    ENEMY_RESERVE30,            //!< 予約
    ENEMY_RESERVE31,            //!< 予約
    ENEMY_RESERVE32,            //!< 予約
    //----------------------------------------------
    //  表示命令追加
    UI_SHOW_TOPINFO,            //!< タイムロケータのトップ表示
    UI_SHOW_NPCWINDOW,            //!< NPCウィンドウ
    UI_SHOW_CHANGEABLE_NPCWINDOW,            //!< NPCウィンドウ
    UI_RESERVE04,               //!< 予約
    UI_RESERVE05,               //!< 予約
    UI_RESERVE06,               //!< 予約
    UI_RESERVE07,               //!< 予約
    UI_RESERVE08,               //!< 予約
    UI_RESERVE09,               //!< 予約
    UI_RESERVE10,               //!< 予約
    UI_RESERVE11,               //!< 予約
    UI_RESERVE12,               //!< 予約
    UI_RESERVE13,               //!< 予約
    UI_RESERVE14,               //!< 予約
    UI_RESERVE15,               //!< 予約
    UI_RESERVE16,               //!< 予約
    UI_RESERVE17,               //!< 予約
    UI_RESERVE18,               //!< 予約
    UI_RESERVE19,               //!< 予約
    //----------------------------------------------
    //  背景変更命令
    BTF_CHANGE,                 //!< バトルマップを変更
    BTF_GET_CURRENT_BATTLEMAP,  //!< 現在のバトルマップIDを取得
    BTF_RESERVE02,              //!< 予約
    BTF_RESERVE03,              //!< 予約
    BTF_RESERVE04,              //!< 予約
    BTF_RESERVE05,              //!< 予約
    BTF_RESERVE06,              //!< 予約
    BTF_RESERVE07,              //!< 予約
    BTF_RESERVE08,              //!< 予約
    BTF_RESERVE09,              //!< 予約
    BTF_RESERVE10,              //!< 予約
    BTF_RESERVE11,              //!< 予約
    BTF_RESERVE12,              //!< 予約
    //----------------------------------------------
    //  その他の描画操作
    EFFECT_ANGRY,               //!< アングリー状態の隈取りエフェクトを鳴らす
    EFFECT_DELETE,              //!< エフェクト削除.
    EFFECT_SET_DEATH_ANIMATION_RATE, //!< 死亡 アニメーションの再生速度の割合を設定する
    EFFECT_CREATE_UNIQUE_EFFECT,     //!< 特殊なエフェクトを生成
    EFFECT_RESERVE05,           //!< 予約
    EFFECT_RESERVE06,           //!< 予約
    EFFECT_RESERVE07,           //!< 予約
    EFFECT_RESERVE08,           //!< 予約
    EFFECT_RESERVE09,           //!< 予約
    EFFECT_RESERVE10,           //!< 予約
    EFFECT_RESERVE11,           //!< 予約
    EFFECT_RESERVE12,           //!< 予約
    EFFECT_RESERVE13,           //!< 予約
    EFFECT_RESERVE14,           //!< 予約
    EFFECT_RESERVE15,           //!< 予約
    EFFECT_RESERVE16,           //!< 予約
    //----------------------------------------------
    //  プレイヤースキル判定
    PLAYER_CHECK_USED_SPSKILL,  //!< 特定のスーパースキルが使用されたかを取得
    PLAYER_CHECK_ALIVE,         //!< 配置カードの生存状況を取得
    PLAYER_CHECK_USED_SPSKILL_ONESHOT,  //!< 特定のスーパースキルが使用されたかを取得
    PLAYER_CHECK_CHARGE_SKILL,  //!< スーパースキルチャージ時に利用するAI命令
    PLAYER_CHECK_LAST_SELECT_QUIZ_GENRE, //!< 直前の設問のジャンルを取得
    PLAYER_CHECK_LAST_CORRECT_MEMBER_NUM, //!< 直前の設問の正解パーセントを取得
    PLAYER_CHECK_MEMBER_NUM_LOWER_HP_RATIO, //!< 体力の少ない味方の数を取得
    PLAYER_CHECK_CARD_NUM_DEAD, //!< 死んだ味方の数を取得
    PLAYER_RESERVE09,           //!< 予約
    PLAYER_RESERVE10,           //!< 予約
    PLAYER_RESERVE11,           //!< 予約
    PLAYER_RESERVE12,           //!< 予約
    PLAYER_RESERVE13,           //!< 予約
    PLAYER_RESERVE14,           //!< 予約
    PLAYER_RESERVE15,           //!< 予約
    PLAYER_RESERVE16,           //!< 予約
    //----------------------------------------------
    //  Global機能
    GLOBAL_WAIT,                //!< ウェイトを掛ける.
    /// <summary>
    /// Belongs to the Global block despite its name; its id comes from this position, not the
    /// prefix.
    /// </summary>
    CHANGE_GAME_OVER,                  //!< 即座にゲームオーバー
    GLOBAL_RESERVE03,           //!< 予約
    GLOBAL_RESERVE04,           //!< 予約
    GLOBAL_RESERVE05,           //!< 予約
    GLOBAL_RESERVE06,           //!< 予約
    GLOBAL_RESERVE07,           //!< 予約
    GLOBAL_RESERVE08,           //!< 予約
    GLOBAL_RESERVE09,           //!< 予約
    GLOBAL_RESERVE10,           //!< 予約
    GLOBAL_RESERVE11,           //!< 予約
    GLOBAL_RESERVE12,           //!< 予約
    GLOBAL_RESERVE13,           //!< 予約
    GLOBAL_RESERVE14,           //!< 予約
    GLOBAL_RESERVE15,           //!< 予約
    GLOBAL_RESERVE16,           //!< 予約
    //----------------------------------------------
    //  カメラ制御
    CAMERA_SET_MOTION_NAME,     //!< カメラのモーション名を指定
    CAMERA_RESERVE02,           //!< 予約
    CAMERA_RESERVE03,           //!< 予約
    CAMERA_RESERVE04,           //!< 予約
    CAMERA_RESERVE05,           //!< 予約
    CAMERA_RESERVE06,           //!< 予約
    CAMERA_RESERVE07,           //!< 予約
    CAMERA_RESERVE08,           //!< 予約
    CAMERA_RESERVE09,           //!< 予約
    CAMERA_RESERVE10,           //!< 予約
    CAMERA_RESERVE11,           //!< 予約
    CAMERA_RESERVE12,           //!< 予約
    CAMERA_RESERVE13,           //!< 予約
    CAMERA_RESERVE14,           //!< 予約
    CAMERA_RESERVE15,           //!< 予約
    CAMERA_RESERVE16,           //!< 予約
    //----------------------------------------------
    //  ＢＧＭ制御
    BGM_PLAY,                   //!< バトルBGM再生.
    BGM_STOP,                   //!< バトルBGMストップ.
    BGM_PLAY_WITH_INTRO,        //!< イントロ付きバトルBGM再生.
    BGM_PLAY_SE,                //!< SEの再生.
    BGM_RESERVE05,              //!< 予約
    BGM_RESERVE06,              //!< 予約
    BGM_RESERVE07,              //!< 予約
    BGM_RESERVE08,              //!< 予約
    BGM_RESERVE09,              //!< 予約
    BGM_RESERVE10,              //!< 予約
    BGM_RESERVE11,              //!< 予約
    BGM_RESERVE12,              //!< 予約
    BGM_RESERVE13,              //!< 予約
    BGM_RESERVE14,              //!< 予約
    BGM_RESERVE15,              //!< 予約
    BGM_RESERVE16,              //!< 予約
    //----------------------------------------------
    //  設問演出
    QUIZ_CHGCHARA_START,                //!< 指定キャラの追加敵を必要なだけ出す。
    QUIZ_CHGCHARA_SET_PARAM_CORRECT,    //!< 正解数に応じて回数と待機と力を設定する
    QUIZ_CHGCHARA_SET_PARAM_INCORRECT,  //!< 不正解数に応じて回数と待機と力を設定する
    QUIZ_CHGCHARA_NUM_QUESTION,         //!< 設問IDに応じて回数と待機と力を設定する
    QUIZ_CHGCHARA_SETUP_EFFECT,         //!< 召喚時に実行するエフェクトを表示する
    QUIZ_MULTIANSWER_START,             //!< マルチプルアンサーを行う設問を開始する。
    QUIZ_ENABLEQTEAFTIDLE,              //!< 回答画面要求待機中だけQTE入力を有効にする
    /// <summary>
    /// Has a QTE_ prefix but is numbered with the quiz block by its position.
    /// </summary>
    QTE_OTHER_ENEMY_SET_START,                  //!< 敵がQTEマルチアンサー演出に参加したことを記録する
    QTE_OTHER_ENEMY_SET_PARAM_CORRECT,          //!< 正解数に応じて力を設定
    QTE_OTHER_ENEMY_SET_PARAM_INCORRECT,        //!< 不正解数に応じて力を設定
    QUIZ_YESNOANSWER_START,                     //!< YesNoアンサーを行う設問を開始する。
    QUIZ_YESNOANSWER_SETUP,                     //!< YesNoアンサーを行う設問の。ＮＧパネル不正解数に応じた係数を設定する
    QUIZ_YESNOANSWER_CORRECT_SETUP,            //!< YesNoアンサーを行う設問の。ＯＫパネル不正解数に応じた係数を設定する
    QUIZ_BRAINANSWER_START,                    //!< 脳力演出開始.
    QUIZ_CHGCHARA_SET_PARAM_INCORRECT_SINGLETARGET,  //!< ターゲットが存在する敵 不正解数に応じて回数と待機と力を設定する
    QUIZ_SET_QTEANSWER_LOOP_ANIMTION,   //!< 解答後のループモーションを指定する
    QUIZ_BRAINANSWER_IS_HKT,            //!< 脳力演出はHKTです。
    QUIZ_MEMORY_START,                  //!< 暗記演出開始。
    QUIZ_MEMORY_ADD,                    //!< 暗記演出に追加。
    QUIZ_MEMORY_LOOP_MOTION_ADD,        //!< 暗記演出ループモーション追加
    QUIZ_MEMORY_CORRECT_CONNECT_LOOP_MOTION, //!< 暗記ループモーションを正解した限りにおいて継続する
    QUIZ_HIDE_ANSWERWINDOW_RESULTMOTION,    //!< 回答後のシーン遷移時にAnswerWindowが表示されないようにする
    QUIZ_HIDE_DECK_AFTER_QTE,   //!< 回答後のシーン遷移時に配置しているカードが表示されないようにする
    QUIZ_OVERRIDE_SPOT_PICTURE_PANEL,   //!< 絵合わせの設問を上書きして特定のリアクションパネルを出したフラグを立てる
    //----------------------------------------------
    //  プレイヤー操作
    SUPPORT_PLAYER_RECOVER,     //!< SS用. プレイヤーのHP回復
    SUPPORT_PLAYER_RESURRECTION, //!< プレイヤーの復活
    SUPPORT_PLAYER_ADD_CHAIN,   //!< 連鎖回数の追加
    SUPPORT_PLAYER_RESURRECTION_GUARD, //!< 指定したGuardPatternでガードさせて復活させる
}
