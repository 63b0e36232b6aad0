/*
 * Parses one story trigger entry from a JSON string. Kind, TutorialID and FileName are read for
 * every entry. The Kind then decides whether stage IDs and a stage state are read, or a quest ID.
 */
using System;
using System.Collections.Generic;

namespace Game.Story
{
    public class Info
    {
        public enum Kind
        {
            INVALID = -1,   // 存在しないID
            AREA,           // エリアID
            BOSS_BEFORE,    // バトル始まる前
            BOSS_AFTER,     // バトル終わった後
            QUEST_START,    // クエスト始めた時
            QUEST_LIST,     // クエストリストの表示の時
        };

        public  Kind                m_Kind;         // 種類
        public  Consts.TUTORIAL_ID  m_TutorialID;   // チュートリアルID
        public  string              m_FileName;     // シナリオ表示
        public  List<int>           m_StageID;      // ステージ
        public  Consts.PROGRESS     m_StageState;   // トリガーポイントが何をした時に反応するか
        public  int                 m_QuestID;      // クエスト

        /// <summary>コンストラクタ.</summary>
        /// <param name="json">Json形式のデータ.</param>
        public Info(string json)
        {
            try {
                JSONObject body = new JSONObject(json);

                // JSON numbers arrive as floats and are truncated to int before the enum casts. A
                // Kind outside the enum matches no case below, so only the three common fields are
                // set.
                this.m_Kind = (Kind)(int)body.GetField("Kind").n;
                this.m_TutorialID = (Consts.TUTORIAL_ID)(int)body.GetField("TutorialID").n;
                this.m_FileName = body.GetField("FileName").str;

                switch (this.m_Kind) {
                case Kind.AREA:
                case Kind.QUEST_LIST:
                    this.m_StageID = new List<int>();
                    // For example, "StageID":[101,102] becomes the list 101, 102.
                    System.Collections.ArrayList temp = body.GetField("StageID").list;
                    foreach(object id in temp) {
                        this.m_StageID.Add((int)(id as JSONObject).n);
                    }
                    this.m_StageState = (Consts.PROGRESS)(int)body.GetField("StageState").n;
                    break;
                case Kind.BOSS_BEFORE:
                case Kind.BOSS_AFTER:
                case Kind.QUEST_START:
                    this.m_QuestID = (int)body.GetField("QuestID").n;
                    break;
                }
            } catch (System.Exception) {
                // Any exception during parsing marks the entry INVALID; fields assigned before the
                // failure keep their values.
                this.m_Kind = Kind.INVALID;
            }
        }

    }
};
