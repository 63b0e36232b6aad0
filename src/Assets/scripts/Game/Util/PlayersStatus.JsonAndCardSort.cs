/*
 * Converts deck cards and quiz lists to and from flat JSONObject key/value objects, and stores
 * experience and card-list sort and filter preferences. Each entry is written into one shared
 * object with the entry index appended to every key, so many cards or quizzes fit side by side.
 * Reading a quiz list walks indices 0 to the stored count minus one and looks up the same suffixed
 * keys. Missing fields fall back to per-field defaults through the JsonTo* helpers. Most optional
 * deck-card sections carry a 0/1 flag key beside their data. The preference methods are
 * getter/setter pairs over Game.SaveData, and the card-list settings are stored through its
 * NotEncrypt variants.
 */
using System;
using System.Collections.Generic;

public partial class PlayersStatus : EL_Singleton<PlayersStatus>
{
    /// <summary>
    /// Writes one deck card into json under keys suffixed with i, so several cards can share one
    /// object: for i = 2 the keys become "ID2", "HEALTH2" and so on. When is_encryption is true,
    /// only health, initial max health and attack pass through GetEncryptionInt. Current HP, SP
    /// turn and all other values are always written plain. Each skill section is written either as
    /// a JSON array of SkillData.ToJson results or as flattened prefixed fields.
    /// </summary>
    private void SetDeckCardToJSon(JSONObject json, int i, UserDeckData tmp, bool is_encryption)
    {
        // PrepareMakeJsonData runs before any field is read, so every value written below is taken
        // after that preparation.
        tmp.PrepareMakeJsonData();

        // ID is written as a string, unlike the other numeric values, which are written as
        // numbers.
        json.AddField("ID" + i, tmp.id.ToString());
        json.AddField("HEALTH" + i, (is_encryption == false) ? (int)tmp.health : GetEncryptionInt((int)tmp.health));
        json.AddField("HP" + i, (int)tmp.currentHp);
        // INIT_HPMAX is written only when m_initHealth is non-null, and it has no flag key, so its
        // absence is the only sign of a missing initial health value.
        if (null != tmp.m_initHealth)
        {
            json.AddField("INIT_HPMAX" + i, (is_encryption == false) ? (int)tmp.m_initHealth : GetEncryptionInt(((int)tmp.m_initHealth)));
        }
        json.AddField("ATTACK" + i, (is_encryption == false) ? (int)tmp.attack : GetEncryptionInt((int)tmp.attack));
        json.AddField("ATTR" + i, tmp.BasisAttr);
        json.AddField("SP_TURN" + i, (int)tmp.currentSPTurn);
        json.AddField("SP_USAGE_COUNT" + i, (int)tmp.specialSkillUsageCount);
        json.AddField("STEX_NAME" + i, tmp.smallImg);
        json.AddField("BTEX_NAME" + i, tmp.bigImg);
        json.AddField("BREED_NAME" + i, tmp.breedName);
        json.AddField("BREED_NUM" + i, tmp.breedNum);
        json.AddField("RARITY" + i, tmp.BasisRarity);
        json.AddField("ENABLE_HASTE" + i, tmp.isSkillCharged);
        json.AddField("IS_ADD_SSACTIVE" + i, tmp.IsBasisAdSSActiveFlag);
        json.AddField("IS_ADVANCED_STATUS" + i, tmp.m_isAdvancedStatus);
        json.AddField("SUB_ATTR" + i, tmp.BasisSubAttr);
        json.AddField("CARD_ID" + i, tmp.cardId);

        // コピー情報をセットする
        JSONObject copy_action_info_json = tmp.CopyActionInfoListToJson();
        // The copy-action object is added only when non-null, but the flag written next is always
        // present: 1 when COPYACT_INFO exists for this index, 0 otherwise.
        if (null != copy_action_info_json)
        {
            json.AddField(UserDeckData.COPYACT_INFO + i, copy_action_info_json);
        }
        json.AddField(UserDeckData.COPYACT_EXIST_COPYACT_LIST + i, (copy_action_info_json == null) ? 0 : 1);

        // Answer skills prefer the list form. Only when GetAnswerSkillList returns null does the
        // code fall back to the single answerSkillData, flattened into AS_ keys. HASANSWERSKILLS
        // records which form was used.
        SkillData[] tmpSkillDatas = tmp.GetAnswerSkillList();
        if (null != tmpSkillDatas)
        {
            json.AddField("HASANSWERSKILLS" + i, 1);
            JSONObject skills = new JSONObject(JSONObject.Type.ARRAY);
            foreach (SkillData skillData in tmpSkillDatas)
            {
                skills.Add(skillData.ToJson());
            }
            json.AddField("ANSWERSKILLS" + i, skills);
        }
        else
        {
            json.AddField("HASANSWERSKILLS" + i, 0);
            // Reached only when there is no list. ANSWERSKILL then records whether the single
            // skill's flattened fields follow (1) or nothing follows (0).
            if (tmp.answerSkillData != null)
            {
                json.AddField("ANSWERSKILL" + i, 1);
                json.AddField("AS_ID" + i, tmp.answerSkillData.id);
                json.AddField("AS_NAME" + i, tmp.answerSkillData.name);
                json.AddField("AS_TEXT" + i, tmp.answerSkillData.text);
                json.AddField("AS_TYPE" + i, tmp.answerSkillData.type);
                json.AddField("AS_COMBONUM" + i, tmp.answerSkillData.comboNum);
                json.AddField("AS_CONDITION" + i, tmp.answerSkillData.condition);
                json.AddField("AS_CONDITION_PARAM" + i, tmp.answerSkillData.conditionParam);
                json.AddField("AS_CONDITION_PARAM2" + i, tmp.answerSkillData.conditionParam2);
                json.AddField("AS_CONDITION_PARAM3" + i, tmp.answerSkillData.conditionParam3);
                json.AddField("AS_PARAMTYPE" + i, tmp.answerSkillData.paramType);
                json.AddField("AS_PARAM" + i, tmp.answerSkillData.param);
                json.AddField("AS_PARAM_2_" + i, tmp.answerSkillData.param2);
                json.AddField("AS_PARAM_3_" + i, tmp.answerSkillData.param3);
                json.AddField("AS_PARAM_4_" + i, tmp.answerSkillData.param4);
                json.AddField("AS_PARAM_5_" + i, tmp.answerSkillData.param5);
                json.AddField("AS_PARAM_6_" + i, tmp.answerSkillData.param6);
                json.AddField("AS_PARAM_7_" + i, tmp.answerSkillData.param7);
                json.AddField("AS_PARAM_SUB" + i, tmp.answerSkillData.paramSub);
                json.AddField("AS_PARAM_SUB_2_" + i, tmp.answerSkillData.paramSub2);
                json.AddField("AS_PARAM_SUB_3_" + i, tmp.answerSkillData.paramSub3);
                json.AddField("AS_PARAM_SUB_4_" + i, tmp.answerSkillData.paramSub4);
                json.AddField("AS_PARAM_SUB_5_" + i, tmp.answerSkillData.paramSub5);
                json.AddField("AS_PARAM_SUB_6_" + i, tmp.answerSkillData.paramSub6);
                json.AddField("AS_PARAM_EXT" + i, tmp.answerSkillData.paramExt);
                json.AddField("AS_PARAM_EXT_2_" + i, tmp.answerSkillData.paramExt2);
                json.AddField("AS_PARAM_EXT_3_" + i, tmp.answerSkillData.paramExt3);
                json.AddField("AS_PARAM_EXT_4_" + i, tmp.answerSkillData.paramExt4);
                json.AddField("AS_PARAM_EXT_5_" + i, tmp.answerSkillData.paramExt5);
                json.AddField("AS_PARAM_EXT_6_" + i, tmp.answerSkillData.paramExt6);
                json.AddField("AS_TARGET" + i, tmp.answerSkillData.target);
                json.AddField("AS_FIRE" + i, tmp.answerSkillData.fire);
                json.AddField("AS_WATER" + i, tmp.answerSkillData.water);
                json.AddField("AS_THUNDER" + i, tmp.answerSkillData.thunder);
                json.AddField("AS_TIME" + i, (int)tmp.answerSkillData.timing);
                json.AddField("AS_BREEDS" + i, tmp.answerSkillData.breedsText);
                // This key has no AS_ prefix, unlike the other flattened answer-skill fields, yet
                // it is written only when answerSkillData exists.
                json.AddField("ABSORPTION_RATIO" + i, tmp.answerSkillData.absorptionRatio);
            }
            else
            {
                json.AddField("ANSWERSKILL" + i, 0);
            }
        }

        // The base special skill is flattened under SS_ prefixes and flagged by SPECIALSKILL.
        // Compared with the flattened answer-skill layout, it adds SS_MINVERSION and has no
        // absorption ratio.
        if (tmp.m_baseSpSkillData != null)
        {
            json.AddField("SPECIALSKILL" + i, 1);
            json.AddField("SS_ID" + i, tmp.m_baseSpSkillData.id);
            json.AddField("SS_NAME" + i, tmp.m_baseSpSkillData.name);
            json.AddField("SS_TEXT" + i, tmp.m_baseSpSkillData.text);
            json.AddField("SS_TYPE" + i, tmp.m_baseSpSkillData.type);
            json.AddField("SS_COMBONUM" + i, tmp.m_baseSpSkillData.comboNum);
            json.AddField("SS_CONDITION" + i, tmp.m_baseSpSkillData.condition);
            json.AddField("SS_CONDITION_PARAM" + i, tmp.m_baseSpSkillData.conditionParam);
            json.AddField("SS_CONDITION_PARAM2" + i, tmp.m_baseSpSkillData.conditionParam2);
            json.AddField("SS_CONDITION_PARAM3" + i, tmp.m_baseSpSkillData.conditionParam3);
            json.AddField("SS_PARAMTYPE" + i, tmp.m_baseSpSkillData.paramType);
            json.AddField("SS_PARAM" + i, tmp.m_baseSpSkillData.param);
            json.AddField("SS_PARAM_2_" + i, tmp.m_baseSpSkillData.param2);
            json.AddField("SS_PARAM_3_" + i, tmp.m_baseSpSkillData.param3);
            json.AddField("SS_PARAM_4_" + i, tmp.m_baseSpSkillData.param4);
            json.AddField("SS_PARAM_5_" + i, tmp.m_baseSpSkillData.param5);
            json.AddField("SS_PARAM_6_" + i, tmp.m_baseSpSkillData.param6);
            json.AddField("SS_PARAM_7_" + i, tmp.m_baseSpSkillData.param7);
            json.AddField("SS_TARGET" + i, tmp.m_baseSpSkillData.target);
            json.AddField("SS_FIRE" + i, tmp.m_baseSpSkillData.fire);
            json.AddField("SS_WATER" + i, tmp.m_baseSpSkillData.water);
            json.AddField("SS_THUNDER" + i, tmp.m_baseSpSkillData.thunder);
            // The cast to int stores timing as a whole number rather than as its own type.
            json.AddField("SS_TIME" + i, (int)tmp.m_baseSpSkillData.timing);
            json.AddField("SS_BREEDS" + i, tmp.m_baseSpSkillData.breedsText);
            json.AddField("SS_MINVERSION" + i, tmp.m_baseSpSkillData.minVersion);
            json.AddField("SS_PARAM_SUB" + i, tmp.m_baseSpSkillData.paramSub);
            json.AddField("SS_PARAM_SUB_2_" + i, tmp.m_baseSpSkillData.paramSub2);
            json.AddField("SS_PARAM_SUB_3_" + i, tmp.m_baseSpSkillData.paramSub3);
            json.AddField("SS_PARAM_SUB_4_" + i, tmp.m_baseSpSkillData.paramSub4);
            json.AddField("SS_PARAM_SUB_5_" + i, tmp.m_baseSpSkillData.paramSub5);
            json.AddField("SS_PARAM_SUB_6_" + i, tmp.m_baseSpSkillData.paramSub6);
            json.AddField("SS_PARAM_EXT" + i, tmp.m_baseSpSkillData.paramExt);
            json.AddField("SS_PARAM_EXT_2_" + i, tmp.m_baseSpSkillData.paramExt2);
            json.AddField("SS_PARAM_EXT_3_" + i, tmp.m_baseSpSkillData.paramExt3);
            json.AddField("SS_PARAM_EXT_4_" + i, tmp.m_baseSpSkillData.paramExt4);
            json.AddField("SS_PARAM_EXT_5_" + i, tmp.m_baseSpSkillData.paramExt5);
            json.AddField("SS_PARAM_EXT_6_" + i, tmp.m_baseSpSkillData.paramExt6);
        }
        else
        {
            json.AddField("SPECIALSKILL" + i, 0);
        }

        // The advanced special skill uses the same field set as the base one under AdSS_ prefixes,
        // with ADVANCEDSPECIALSKILL as its flag. The two branches are independent, so a card may
        // carry either, both or neither.
        if (tmp.m_advancedSpSkillData != null)
        {
            json.AddField("ADVANCEDSPECIALSKILL" + i, 1);
            json.AddField("AdSS_ID" + i, tmp.m_advancedSpSkillData.id);
            json.AddField("AdSS_NAME" + i, tmp.m_advancedSpSkillData.name);
            json.AddField("AdSS_TEXT" + i, tmp.m_advancedSpSkillData.text);
            json.AddField("AdSS_TYPE" + i, tmp.m_advancedSpSkillData.type);
            json.AddField("AdSS_COMBONUM" + i, tmp.m_advancedSpSkillData.comboNum);
            json.AddField("AdSS_CONDITION" + i, tmp.m_advancedSpSkillData.condition);
            json.AddField("AdSS_CONDITION_PARAM" + i, tmp.m_advancedSpSkillData.conditionParam);
            json.AddField("AdSS_CONDITION_PARAM2" + i, tmp.m_advancedSpSkillData.conditionParam2);
            json.AddField("AdSS_CONDITION_PARAM3" + i, tmp.m_advancedSpSkillData.conditionParam3);
            json.AddField("AdSS_PARAMTYPE" + i, tmp.m_advancedSpSkillData.paramType);
            json.AddField("AdSS_PARAM" + i, tmp.m_advancedSpSkillData.param);
            json.AddField("AdSS_PARAM_2_" + i, tmp.m_advancedSpSkillData.param2);
            json.AddField("AdSS_PARAM_3_" + i, tmp.m_advancedSpSkillData.param3);
            json.AddField("AdSS_PARAM_4_" + i, tmp.m_advancedSpSkillData.param4);
            json.AddField("AdSS_PARAM_5_" + i, tmp.m_advancedSpSkillData.param5);
            json.AddField("AdSS_PARAM_6_" + i, tmp.m_advancedSpSkillData.param6);
            json.AddField("AdSS_PARAM_7_" + i, tmp.m_advancedSpSkillData.param7);
            json.AddField("AdSS_TARGET" + i, tmp.m_advancedSpSkillData.target);
            json.AddField("AdSS_FIRE" + i, tmp.m_advancedSpSkillData.fire);
            json.AddField("AdSS_WATER" + i, tmp.m_advancedSpSkillData.water);
            json.AddField("AdSS_THUNDER" + i, tmp.m_advancedSpSkillData.thunder);
            json.AddField("AdSS_TIME" + i, (int)tmp.m_advancedSpSkillData.timing);
            json.AddField("AdSS_BREEDS" + i, tmp.m_advancedSpSkillData.breedsText);
            json.AddField("AdSS_MINVERSION" + i, tmp.m_advancedSpSkillData.minVersion);
            json.AddField("AdSS_PARAM_SUB" + i, tmp.m_advancedSpSkillData.paramSub);
            json.AddField("AdSS_PARAM_SUB_2_" + i, tmp.m_advancedSpSkillData.paramSub2);
            json.AddField("AdSS_PARAM_SUB_3_" + i, tmp.m_advancedSpSkillData.paramSub3);
            json.AddField("AdSS_PARAM_SUB_4_" + i, tmp.m_advancedSpSkillData.paramSub4);
            json.AddField("AdSS_PARAM_SUB_5_" + i, tmp.m_advancedSpSkillData.paramSub5);
            json.AddField("AdSS_PARAM_SUB_6_" + i, tmp.m_advancedSpSkillData.paramSub6);
            json.AddField("AdSS_PARAM_EXT" + i, tmp.m_advancedSpSkillData.paramExt);
            json.AddField("AdSS_PARAM_EXT_2_" + i, tmp.m_advancedSpSkillData.paramExt2);
            json.AddField("AdSS_PARAM_EXT_3_" + i, tmp.m_advancedSpSkillData.paramExt3);
            json.AddField("AdSS_PARAM_EXT_4_" + i, tmp.m_advancedSpSkillData.paramExt4);
            json.AddField("AdSS_PARAM_EXT_5_" + i, tmp.m_advancedSpSkillData.paramExt5);
            json.AddField("AdSS_PARAM_EXT_6_" + i, tmp.m_advancedSpSkillData.paramExt6);
        }
        else
        {
            json.AddField("ADVANCEDSPECIALSKILL" + i, 0);
        }

        {
            // The lists below follow one pattern: when the getter returns non-null, a HAS… flag of
            // 1 is written plus an array of SkillData.ToJson results; otherwise a flag of 0 is
            // written. A non-null but empty list still gives flag 1 with an empty array.
            SkillData[] v = tmp.GetAdvancedAnswerSkillList();
            if (null != v)
            {
                json.AddField("HASADVANCEDANSWERSKILLS" + i, 1);
                JSONObject answerSkills = new JSONObject(JSONObject.Type.ARRAY);
                foreach (SkillData skillData in v)
                {
                    answerSkills.Add(skillData.ToJson());
                }
                json.AddField("ADVANCEDANSWERSKILLS" + i, answerSkills);
            }
            else
            {
                json.AddField("HASADVANCEDANSWERSKILLS" + i, 0);
            }

            // GetAdvancedStatusSkills is called once for the test and again for the loop, so both
            // calls must yield the same list for the flag and the array to agree.
            if (tmp.GetAdvancedStatusSkills() != null)
            {
                json.AddField("HASADVANCEDSTATUSSKILLS" + i, 1);
                JSONObject AdvancedStatusSkills = new JSONObject(JSONObject.Type.ARRAY);
                foreach (SkillData skillData in tmp.GetAdvancedStatusSkills())
                {
                    AdvancedStatusSkills.Add(skillData.ToJson());
                }
                json.AddField("ADVANCEDSTATUSSKILLS" + i, AdvancedStatusSkills);
            }
            else
            {
                json.AddField("HASADVANCEDSTATUSSKILLS" + i, 0);
            }


            if (tmp.AwakeSkills != null)
            {
                json.AddField("HASAWAKESKILLS" + i, 1);
                JSONObject AwakeSkills = new JSONObject(JSONObject.Type.ARRAY);
                foreach (SkillData skillData in tmp.AwakeSkills)
                {
                    AwakeSkills.Add(skillData.ToJson());
                }
                json.AddField("AWAKESKILLS" + i, AwakeSkills);

                // AWAKESKILLLEVEL is written only inside this branch, so a card without awake
                // skills has no level key for this index.
                json.AddField("AWAKESKILLLEVEL" + i, tmp.awakeSkillLevel);
            }
            else
            {
                json.AddField("HASAWAKESKILLS" + i, 0);
            }


            // When present, exceed awake skills are written as an array of SkillData.ToJson
            // results under EXCEEDAWAKESKILLS.
            if (tmp.exceedAwakeSkills != null)
            {
                json.AddField("HASEXCEEDAWAKESKILLS" + i, 1);
                JSONObject ExceedAwakeSkills = new JSONObject(JSONObject.Type.ARRAY);
                foreach (SkillData skillData in tmp.exceedAwakeSkills)
                {
                    ExceedAwakeSkills.Add(skillData.ToJson());
                }
                json.AddField("EXCEEDAWAKESKILLS" + i, ExceedAwakeSkills);
            }
            else
            {
                json.AddField("EXCEEDAWAKESKILLS" + i, 0);
            }

            // Voice entries are copied one by one into a nested object under VOICE. No flag is
            // written, so a missing VOICE key is the only marker of a null voice map. Each
            // dictionary key becomes a JSON key unchanged.
            if (tmp.voice != null)
            {
                JSONObject fileNameDic = new JSONObject(JSONObject.Type.OBJECT);

                foreach (KeyValuePair<string, string> fname in tmp.voice)
                {
                    fileNameDic.AddField(fname.Key, fname.Value);
                }

                json.AddField("VOICE" + i, fileNameDic);
            }
        }
    }

    /// <summary>
    /// Serializes the GameManager's current quiz list into one object: QUIZ_LENGTH holds the count,
    /// and SetQuizDataToJson writes each quiz's fields suffixed with its list index. Returns null,
    /// not an empty object, when the manager has no current list. An empty list gives an object
    /// holding only QUIZ_LENGTH 0.
    /// </summary>
    JSONObject QuizDataListToJson()
    {
        System.Collections.ArrayList list = EL_Singleton<GameManager>.GetInstance().GetCurrentQuizDataList();
        if (list == null)
        {
            return null;
        }

        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("QUIZ_LENGTH", list.Count);

        for (int index = 0; index < list.Count; index++)
        {
            // The list is an untyped ArrayList, so every element must be a QuizData, or this cast
            // throws InvalidCastException.
            QuizData quiz = (QuizData)list[index];
            SetQuizDataToJson(json, quiz, index);
        }
        return json;
    }

    /// <summary>
    /// Rebuilds quizzes from a string in the QuizDataListToJson layout. It creates one QuizData for
    /// each index from 0 to QUIZ_LENGTH-1 and fills it through GetQuizDataByJson.
    /// </summary>
    System.Collections.ArrayList JsonToQuizDataList(string str)
    {
        JSONObject json = new JSONObject(str);

        // QUIZ_LENGTH is read directly rather than through JsonToInt, so unlike the per-quiz
        // fields it gets no default value when absent.
        int length = (int)json.GetField("QUIZ_LENGTH").n;
        System.Collections.ArrayList a = new System.Collections.ArrayList(length);

        for (int i = 0; i < length; i++)
        {
            // A fresh QuizData is needed for each index because GetQuizDataByJson reads answers
            // into the existing tmp.answer array, whose length comes from the new object.
            QuizData quiz = new QuizData();
            GetQuizDataByJson(json, ref quiz, i);

            a.Add(quiz);
        }
        return a;
    }

    /// <summary>
    /// Uses the same layout as the quiz list: MULTIANSWER_QUIZ_DATA_LENGTH stores the count, and
    /// each entry is passed to SetMultiAnswerQuizDataToJson with its index. Returns null when there
    /// is no current list.
    /// </summary>
    JSONObject MultiAnswerQuizDataListToJson()
    {
        List<MultiAnswerQuizData> list = EL_Singleton<GameManager>.GetInstance().GetCurrentMultiAnswerQuizDataList();
        if (list == null)
        {
            return null;
        }

        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);

        int Length = list.Count;
        json.AddField("MULTIANSWER_QUIZ_DATA_LENGTH", Length);
        for (int i = 0; i < Length; i++)
        {
            MultiAnswerQuizData quiz = list[i];
            SetMultiAnswerQuizDataToJson(json, quiz, i);
        }
        return json;
    }

    System.Collections.Generic.List<MultiAnswerQuizData> JsonToMultiAnswerQuizDataList(string str)
    {
        JSONObject json = new JSONObject(str);

        // GetInt with a default of 0 means a missing count yields an empty list rather than an
        // error.
        int Length = json.GetInt("MULTIANSWER_QUIZ_DATA_LENGTH", 0);
        System.Collections.Generic.List<MultiAnswerQuizData> rt_list = new System.Collections.Generic.List<MultiAnswerQuizData>();

        for (int i = 0; i < Length; i++)
        {
            MultiAnswerQuizData quiz = new MultiAnswerQuizData();
            GetMultiAnswerQuizDataToJson(json, ref quiz, i);
            rt_list.Add(quiz);
        }
        return rt_list;
    }

    private void SetMultiAnswerQuizDataToJson(JSONObject json, MultiAnswerQuizData quiz, int index)
    {

    }

    private void GetMultiAnswerQuizDataToJson(JSONObject json, ref MultiAnswerQuizData tmp, int index)
    {

    }

    /// <summary>
    /// Field lookups arrive here as JSONObjects that may be null. A null (absent field) returns
    /// default_value; otherwise the numeric value n is cast to int, which drops any fraction toward
    /// zero, so 2.9 becomes 2.
    /// </summary>
    private int JsonToInt(JSONObject j, int default_value)
    {
        if (null == j)
        {
            return default_value;
        }

        return (int)j.n;
    }

    /// <summary>
    /// Same null-to-default rule as JsonToInt, but n is returned as a float with no truncation.
    /// </summary>
    private float JsonToFloat(JSONObject j, float default_value)
    {
        if (null == j)
        {
            return default_value;
        }

        return (float)j.n;
    }

    /// <summary>
    /// A null field gives default_value; otherwise j.str is returned as stored.
    /// </summary>
    private string JsonToString(JSONObject j, string default_value)
    {
        if (null == j)
        {
            return default_value;
        }

        return j.str;
    }

    /// <summary>
    /// A null field gives default_value; otherwise the parsed boolean b is returned.
    /// </summary>
    private bool JsonToBoolean(JSONObject j, bool default_value)
    {
        if (null == j)
        {
            return default_value;
        }

        return j.b;
    }

    /// <summary>
    /// Writes one quiz under keys suffixed with i. Enum-typed members such as state, genre and
    /// subGenre are written as ints, so GetQuizDataByJson can cast them back.
    /// </summary>
    private void SetQuizDataToJson(JSONObject json, QuizData tmp, int i)
    {
        json.AddField("ID" + i, tmp.id);
        json.AddField("TYPE" + i, tmp.type);
        json.AddField("STATE" + i, (int)tmp.state);
        json.AddField("GENREID" + i, tmp.genreId);
        json.AddField("GENRE" + i, (int)tmp.genre);
        json.AddField("SUB_GENREID" + i, tmp.subGenreId);
        json.AddField("SUB_GENRE" + i, (int)tmp.subGenre);
        json.AddField("DIFFICULTY" + i, tmp.difficulty);
        json.AddField("RATIO" + i, tmp.answerRatio);
        json.AddField("LIMIT" + i, tmp.timelimit);
        json.AddField("ATTR" + i, tmp.attr);
        json.AddField("ISBOOSTATTR" + i, tmp.isBoostAttr);
        json.AddField("QUIZ_OVERRIDE_INFO_ID" + i, tmp.quizOverrideInfoID);
        json.AddField("ORG_TYPE" + i, tmp.m_orgType);
        json.AddField("ORG_QTE_NO" + i, tmp.m_orgQteNo);
        // Each special panel type gets three keys. The first panel uses the bare names; later
        // panels add "_" and their 1-based position before the quiz index. For quiz 3, the second
        // panel is written as "SP_PANEL_TYPE_23", "SP_PANEL_RATIOTYPE_23" and
        // "SP_PANEL_RATIOVALUE_23".
        for (int num = 0; num < tmp.spPanelTypes.Count; num++)
        {
            string keyType = "SP_PANEL_TYPE";
            string keyRatioType = "SP_PANEL_RATIOTYPE";
            string keyRatioValue = "SP_PANEL_RATIOVALUE";
            if (num > 0)
            {
                keyType = keyType + "_" + (num + 1);
                keyRatioType = keyRatioType + "_" + (num + 1);
                keyRatioValue = keyRatioValue + "_" + (num + 1); ;
            }
            int type = tmp.spPanelTypes[num];
            json.AddField(keyType + i, type);
            // On a miss, TryGetValue sets rtype to 0, so a panel type with no ratio entry is still
            // written (with 0) rather than skipped. This keeps all three keys present for every
            // panel.
            int rtype = 0;
            tmp.spPanelRatioTypeDic.TryGetValue(type, out rtype);
            json.AddField(keyRatioType + i, rtype);

            int rvalue = 0;
            tmp.spPanelRatioValueDic.TryGetValue(type, out rvalue);
            json.AddField(keyRatioValue + i, rvalue);
        }

        // Newlines in the text are stored as "@@", and a null text is written as an empty string,
        // so TEXT is always present. GetQuizDataByJson reads TEXT back exactly as stored.
        if (tmp.text != null)
        {
            json.AddField("TEXT" + i, tmp.text.Replace("\n", "@@"));
        }
        else
        {
            json.AddField("TEXT" + i, string.Empty);
        }
        // No answer count is written. The reader walks its own tmp.answer.Length, so both sides
        // depend on QuizData allocating the same array size. For quiz 1, answer 2 is stored as
        // "ANSWER1_2".
        for (int j = 0; j < tmp.answer.Length; j++)
        {
            json.AddField("ANSWER" + i + "_" + j, tmp.answer[j]);
        }
    }
    /// <summary>
    /// Fills tmp from keys suffixed with i. Every field goes through a JsonTo* helper, so an absent
    /// key gives a default instead of throwing. Most defaults are 0; ORG_TYPE defaults to -1, and
    /// TEXT and answers default to empty strings.
    /// </summary>
    private void GetQuizDataByJson(JSONObject json, ref QuizData tmp, int i)
    {
        tmp.id = JsonToInt(json.GetField("ID" + i), 0);
        tmp.type = JsonToInt(json.GetField("TYPE" + i), 0);
        tmp.state = (QuizData.State)JsonToInt(json.GetField("STATE" + i), 0);
        tmp.genre = (QuizData.Genre)JsonToInt(json.GetField("GENRE" + i), 0);
        // GENRE is read before GENREID so that, when GENREID is absent, genreId can fall back to
        // the genre's int value.
        tmp.genreId = JsonToInt(json.GetField("GENREID" + i), (int)tmp.genre);
        tmp.subGenre = (QuizData.SubGenre)JsonToInt(json.GetField("SUB_GENRE" + i), 0);
        tmp.subGenreId = JsonToInt(json.GetField("SUB_GENREID" + i), (int)tmp.genre);
        tmp.difficulty = JsonToInt(json.GetField("DIFFICULTY" + i), 0);
        tmp.answerRatio = JsonToInt(json.GetField("RATIO" + i), 0);
        tmp.timelimit = JsonToInt(json.GetField("LIMIT" + i), 0);
        tmp.text = JsonToString(json.GetField("TEXT" + i), string.Empty);
        tmp.attr = JsonToInt(json.GetField("ATTR" + i), 0);
        tmp.isBoostAttr = JsonToBoolean(json.GetField("ISBOOSTATTR" + i), false);
        tmp.quizOverrideInfoID = JsonToInt(json.GetField("QUIZ_OVERRIDE_INFO_ID" + i), 0);
        tmp.m_orgType = JsonToInt(json.GetField("ORG_TYPE" + i), -1);
        tmp.m_orgQteNo = JsonToInt(json.GetField("ORG_QTE_NO" + i), 0);
        // The three panel collections are replaced, not appended to, so any earlier panel data in
        // tmp is discarded.
        tmp.spPanelTypes = new List<int>();
        tmp.spPanelRatioTypeDic = new Dictionary<int, int>();
        tmp.spPanelRatioValueDic = new Dictionary<int, int>();
        // No panel count is stored, so this loop runs until a type key is missing or holds a
        // negative value; the -1 default makes a missing key end it. Key names mirror
        // SetQuizDataToJson: bare for the first panel, then "_2", "_3" and so on.
        for (int num = 0; ; num++)
        {
            string keyType = "SP_PANEL_TYPE";
            string keyRatioType = "SP_PANEL_RATIOTYPE";
            string keyRatioValue = "SP_PANEL_RATIOVALUE";
            if (num > 0)
            {
                keyType = keyType + "_" + (num + 1);
                keyRatioType = keyRatioType + "_" + (num + 1);
                keyRatioValue = keyRatioValue + "_" + (num + 1); ;
            }
            int type = JsonToInt(json.GetField(keyType + i), -1);
            if (type < 0)
            {
                break;
            }

            tmp.spPanelTypes.Add(type);

            int ratiotype = JsonToInt(json.GetField(keyRatioType + i), -1);
            // Dictionary.Add throws ArgumentException if the same panel type appears twice for one
            // quiz. A missing ratio key is stored as -1 here, while the writer emits 0 for a type
            // missing from its dictionaries.
            tmp.spPanelRatioTypeDic.Add(type, ratiotype);

            int ratiovalue = JsonToInt(json.GetField(keyRatioValue + i), -1);
            tmp.spPanelRatioValueDic.Add(type, ratiovalue);
        }

        for (int j = 0; j < tmp.answer.Length; j++)
        {
            // A missing answer key becomes an empty string, and the loop fills exactly
            // tmp.answer.Length slots.
            tmp.answer[j] = JsonToString(json.GetField("ANSWER" + i + "_" + j), string.Empty);
        }
    }

    /// <summary>
    /// 現在の経験値を保存する
    /// </summary>
    public void SaveCurrentExp()
    {
        // Stores Exp through SetInt, the default setter, rather than the NotEncrypt variants used
        // by the card settings below.
        Game.SaveData.SetInt(EXP, Exp);
    }
    /// <summary>
    /// 現在の経験値を読み込む
    /// </summary>
    public int LoadCurrentExp()
    {
        // Returns 0 when nothing has been saved. The value is only returned, not assigned to Exp,
        // so the caller must apply it.
        return Game.SaveData.GetInt(EXP, 0);
    }

    /// <summary>
    /// カードのソートパラメータを暗号化せずに保存する
    /// </summary>
    public void SetCardSortMode(int in_param = 0)
    {
        // With no argument, 0 is stored, which is also the value GetCardSortMode returns when the
        // key is absent.
        Game.SaveData.SetIntNotEncrypt("CARD_SORT_MODE", in_param);
    }
    /// <summary>
    /// カードのソートパラメータを暗号化せずに読み込む
    /// </summary>
    public int GetCardSortMode()
    {
        return Game.SaveData.GetIntNotEncrypt("CARD_SORT_MODE", 0);
    }

    /// <summary>
    /// 昇順／降順のモードを保存する
    /// </summary>
    public void SetCardAscendingMode(bool in_param)
    {
        // The boolean is stored as the int 1 for true and 0 for false.
        Game.SaveData.SetIntNotEncrypt("CARD_SORT_ASCENDING", (in_param == true) ? 1 : 0);
    }
    /// <summary>
    /// 昇順／降順のモードを読み込む
    /// </summary>
    public bool GetCardAscendingMode()
    {
        // Only a stored 1 reads as ascending; 0, a missing key or any other number reads as false.
        return (1 == Game.SaveData.GetIntNotEncrypt("CARD_SORT_ASCENDING", 0));
    }

    /// <summary>
    /// フィルタに表示する属性を保存する
    /// </summary>
    public void SetCardFilterMode(int attr)
    {
        Game.SaveData.SetIntNotEncrypt("CARD_SORT_FILTER_ATTR", attr);
    }
    /// <summary>
    /// フィルタに表示する属性を読み込む
    /// </summary>
    public int GetCardFilterMode()
    {
        // Returns 6 when no filter attribute has been stored.
        return Game.SaveData.GetIntNotEncrypt("CARD_SORT_FILTER_ATTR", 6);
    }

    /// <summary>
    /// サブ属性フィルタに表示する属性を保存する
    /// </summary>
    public void SetCardSubAttrFilterMode(List<int> attrList)
    {
        // The list is stored as comma-separated ints, so [1, 3, 5] becomes "1,3,5". A null or
        // empty list is stored as an empty string.
        string dataString = string.Empty;
        if (attrList == null)
        {
            attrList = new List<int>();
        }

        int count = attrList.Count;
        for (int i = 0; i < count; ++i)
        {
            if (i != 0)
            {
                dataString += ",";
            }
            dataString += attrList[i].ToString();
        }

        Game.SaveData.SetStringNotEncrypt("CARD_SORT_FILTER_SUB_ATTR", dataString);
    }

    /// <summary>
    /// サブ属性フィルタに表示する属性を読み込む
    /// </summary>
    public List<int> GetCardSubAttrFilterMode()
    {
        var res = new List<int>();
        string dataString = Game.SaveData.GetStringNotEncrypt("CARD_SORT_FILTER_SUB_ATTR", string.Empty);
        // The empty string must return early: Split would yield one empty element, and int.Parse
        // would throw on it.
        if (dataString.Length <= 0)
        {
            return res;
        }

        string[] dataStrings = dataString.Split(',');
        int count = dataStrings.Length;
        for (int i = 0; i < count; ++i)
        {
            // int.Parse throws FormatException on any non-numeric piece, so the stored string must
            // keep the exact format written by SetCardSubAttrFilterMode.
            res.Add(int.Parse(dataStrings[i]));
        }

        return res;
    }

    /// <summary>
    /// 種族フィルタに表示する種族を保存する
    /// </summary>
    public void SetCardKindRaceFilterMode(int val)
    {
        Game.SaveData.SetIntNotEncrypt("CARD_SORT_FILTER_KIND_RACE", val);
    }

    public int GetCardKindRaceFilterMode()
    {
        // Returns 1 when no race filter has been stored.
        return Game.SaveData.GetIntNotEncrypt("CARD_SORT_FILTER_KIND_RACE", 1);
    }

    /// <summary>
    /// 種族フィルタに表示する最終進化を保存する
    /// </summary>
    public void SetCardKindFinalEvolutionFilterMode(int val)
    {
        Game.SaveData.SetIntNotEncrypt("CARD_SORT_FILTER_KIND_FINAL_EVOLUTION", val);
    }

    public int GetCardKindFinalEvolutionFilterMode()
    {
        // Returns 1 when nothing is stored, the same default as the race filter.
        return Game.SaveData.GetIntNotEncrypt("CARD_SORT_FILTER_KIND_FINAL_EVOLUTION", 1);
    }
}
