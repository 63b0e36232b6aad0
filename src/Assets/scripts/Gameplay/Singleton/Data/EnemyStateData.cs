/*
 * Loads an enemy's list of states from a JSON array and writes it back with the same keys. The
 * top-level Json2Data builds one StateData per array element. Each StateData fills an optional
 * ConditionData from "cond", an optional ActionData from "anim" and any number of BuffData from
 * "buff". After loading, the list is sorted by ascending priority, so code walking m_stateList
 * sees lower priority values first. Data2Json follows the same path in reverse, and each nested
 * Data2Json either appends to an object it is given or creates a new one when passed null.
 */
using System;
using System.Collections.Generic;

public class EnemyStateData : AbstractData
{
    /// <summary>
    /// Stays null until Json2Data receives a non-null object, and in that case Data2Json also
    /// returns null.
    /// </summary>
    public List<StateData> m_stateList = null;

    public class ConditionData
    {
        private readonly string TYPE = "type";
        private readonly string VALUE = "val";
        private readonly string OPERATOR = "op";
        private readonly string CHANGE_NUM = "max";

        /// <summary>
        /// Both enums are read from integers by a plain cast, so a value outside the listed members
        /// passes through unchanged.
        /// </summary>
        public enum Type { HP_PERCENT, PREV_DAMAGE, USED_SKILL, DESTROY, SS_FAST_COUNTER };
        public enum Operator { EQUAL, NOT_EQ, GREATER, GREATER_EQ, LESS, LESS_EQ };

        public Type type;
        public int val;
        public Operator op;
        public int maxCnt;

        /// <summary>
        /// Every key falls back to 0 when absent, which maps to HP_PERCENT and EQUAL.
        /// </summary>
        public void Json2Data(JSONObject obj)
        {
            type = (Type)obj.GetInt(TYPE, 0);
            val = obj.GetInt(VALUE, 0);
            op = (Operator)obj.GetInt(OPERATOR, 0);
            maxCnt = obj.GetInt(CHANGE_NUM, 0);
        }

        public JSONObject Data2Json(JSONObject obj)
        {
            // With null a new object is created; otherwise the fields are added to the caller's
            // object, which is then returned.
            if (obj == null) { obj = new JSONObject(JSONObject.Type.OBJECT); }
            obj.AddField(TYPE, (int)type);
            obj.AddField(VALUE, val);
            obj.AddField(OPERATOR, (int)op);
            obj.AddField(CHANGE_NUM, maxCnt);
            return obj;
        }
    }

    public class ActionData
    {
        public const int CAMERATYPE_NONE = -1;
        public const int ANIMATION_NONE = -1;
        public const int EFFECTTYPE_NONE = -1;

        private readonly string ANIMATION_IN = "in";
        private readonly string ANIMATION_LOOP = "loop";
        private readonly string ANIMATION_OUT = "out";
        private readonly string CAMERA = "cam";
        private readonly string EFFECT = "eff";

        /// <summary>
        /// A value of -1 marks that part as not set.
        /// </summary>
        public int inAnimation = ANIMATION_NONE;
        public int loopAnimation = ANIMATION_NONE;
        public int outAnimation = ANIMATION_NONE;
        public int cameraType = CAMERATYPE_NONE;
        public int effectType = EFFECTTYPE_NONE;

        public void Json2Data(JSONObject obj)
        {
            // Absent keys read as 0 rather than -1. For example, an "anim" object without "cam"
            // yields cameraType 0, and IsSetupCameraType then reports true.
            inAnimation = obj.GetInt(ANIMATION_IN, 0);
            loopAnimation = obj.GetInt(ANIMATION_LOOP, 0);
            outAnimation = obj.GetInt(ANIMATION_OUT, 0);
            cameraType = obj.GetInt(CAMERA, 0);
            effectType = obj.GetInt(EFFECT, 0);
        }
        public JSONObject Data2Json(JSONObject obj)
        {
            if (obj == null) { obj = new JSONObject(JSONObject.Type.OBJECT); }
            obj.AddField(ANIMATION_IN, inAnimation);
            obj.AddField(ANIMATION_LOOP, loopAnimation);
            obj.AddField(ANIMATION_OUT, outAnimation);
            obj.AddField(CAMERA, cameraType);
            obj.AddField(EFFECT, effectType);
            return obj;
        }

        /// <summary>
        /// Each IsSetup property is true for any value other than -1, including 0.
        /// </summary>
        public bool IsSetupCameraType
        {
            get { return (cameraType != CAMERATYPE_NONE); }
        }

        public bool IsSetupInAnimation
        {
            get { return (inAnimation != ANIMATION_NONE); }
        }

        public bool IsSetupLoopAnimation
        {
            get { return (loopAnimation != ANIMATION_NONE); }
        }

        public bool IsSetupOutAnimation
        {
            get { return (outAnimation != ANIMATION_NONE); }
        }
    }

    public class BuffData
    {
        /// <summary>
        /// Stored as its integer index: ChangeAI 0, ChangeAttr 1, Stun 2, ChangeDef 3.
        /// </summary>
        public enum Type
        {
            ChangeAI, // ターゲット指定変更
            ChangeAttr,//属性変更
            Stun,//スタン
            ChangeDef,//防御属性変更
        };
        public Type type;

        public int val;
        public int effect;

        private readonly string TYPE = "type";
        private readonly string VALUE = "val";
        private readonly string EFFECT = "eff";

        public void Json2Data(JSONObject obj)
        {
            type = (Type)obj.GetInt(TYPE, 0);
            val = obj.GetInt(VALUE, 0);
            effect = obj.GetInt(EFFECT, 0);
        }

        public JSONObject Data2Json(JSONObject obj)
        {
            if (obj == null) { obj = new JSONObject(JSONObject.Type.OBJECT); }
            obj.AddField(TYPE, (int)type);
            obj.AddField(VALUE, val);
            obj.AddField(EFFECT, effect);
            return obj;
        }
    }

    public class StateData
    {
        public const string ID = "id";
        public const string CONDITION = "cond";
        public const string ANIMATION = "anim";
        public const string BUFFER = "buff";
        public const string PRIORITY = "prio";
        public const string TURN = "turn";
        public const string RFS = "rfs";
        public const string NAME = "name";
        public const string SHOW_TURN = "sht";

        public const int TURN_INFINITY = -1;
        public const int TURN_NEXT_ACTION = -2;

        public int id;
        public int priority;
        public int turn;
        public string name;
        // プレイヤーがスタンする場合にリバートするかどうか
        public bool isRevertFromStun = false;
        public bool isShowTurn = true;
        public ConditionData condData;
        public ActionData actData;
        public List<BuffData> buffData = new List<BuffData>();

        public int count = 0;

        public void Json2Data(JSONObject _obj)
        {
            id = _obj.GetInt(ID, 0);
            priority = _obj.GetInt(PRIORITY, 0);
            turn = _obj.GetInt(TURN, 0);
            // Only the value 1 under "rfs" sets the flag; an absent key gives false.
            isRevertFromStun = (_obj.GetInt(RFS, 0) == 1) ? true : false;
            name = AbstractData.convertJSONUnicode2UTF8WithoutEncoding(_obj.GetString(NAME, string.Empty), false);
            // Unlike the other flags this one defaults to 1, so a missing "sht" key shows the
            // turn; only an explicit value other than 1 hides it.
            isShowTurn = (_obj.GetInt(SHOW_TURN, 1) == 1) ? true : false;
            if (_obj.HasField(CONDITION))
            {
                condData = new ConditionData();
                JSONObject subObj = _obj.GetField(CONDITION);
                condData.Json2Data(subObj);
            }
            if (_obj.HasField(ANIMATION))
            {
                actData = new ActionData();
                JSONObject subObj = _obj.GetField(ANIMATION);
                actData.Json2Data(subObj);
            }
            if (_obj.HasField(BUFFER))
            {
                System.Collections.ArrayList listDataArray = _obj.GetField(BUFFER).list;

                // Buffs are appended to the list created when the field is initialised, so parsing
                // into the same StateData twice keeps the earlier buffs as well.
                foreach (JSONObject jsonInfo in listDataArray)
                {
                    BuffData buff = new BuffData();
                    buff.Json2Data(jsonInfo);
                    buffData.Add(buff);
                }
            }
        }

        public JSONObject Data2Json(JSONObject obj)
        {
            if (obj == null) { obj = new JSONObject(JSONObject.Type.OBJECT); }
            obj.AddField(ID, id);
            obj.AddField(PRIORITY, priority);
            obj.AddField(TURN, turn);
            obj.AddField(RFS, (isRevertFromStun) ? 1 : 0);
            // The name is re-encoded here to mirror the conversion applied when it is read.
            obj.AddField(NAME, AbstractData.EncodeUTF8ToUnicode(name));
            obj.AddField(SHOW_TURN, (isShowTurn) ? 1 : 0);
            // Condition and animation are written only when present, and buffs only when the list
            // is non-empty, so a round trip keeps absent sections absent.
            if (condData != null)
            {
                obj.AddField(CONDITION, condData.Data2Json(null));
            }
            if (actData != null)
            {
                obj.AddField(ANIMATION, actData.Data2Json(null));
            }
            if (buffData.Count > 0)
            {
                JSONObject buffListJSON = new JSONObject(JSONObject.Type.OBJECT);

                foreach (BuffData data in buffData)
                {
                    buffListJSON.Add(data.Data2Json(null));
                }
                obj.AddField(BUFFER, buffListJSON);
            }
            return obj;
        }
    }

    public void Json2Data(JSONObject _obj)
    {
        // A null argument leaves any existing list in place, and the sort below still runs on it.
        if (_obj != null)
        {
            m_stateList = new List<StateData>();

            System.Collections.ArrayList listDataArray = _obj.list;

            foreach (JSONObject jsonInfo in listDataArray)
            {
                StateData data = new StateData();
                data.Json2Data(jsonInfo);
                m_stateList.Add(data);
            }
        }
        SortByPriority();
    }

    public JSONObject Data2Json()
    {
        if (m_stateList == null) { return null; }
        JSONObject retObj = new JSONObject(JSONObject.Type.OBJECT);
        foreach (StateData data in m_stateList)
        {
            retObj.Add(data.Data2Json(null));
        }
        return retObj;
    }

    private void SortByPriority() {
        // A null or empty list needs no sorting.
        if ( m_stateList == null || m_stateList.Count <= 0 ) { return; }

        // Sorts ascending by priority, so priorities 3, 1, 2 end up as 1, 2, 3. List.Sort is not
        // stable, so states that share a priority may not keep their JSON order.
        m_stateList.Sort((StateData x,StateData y) =>
            {
                return (x.priority > y.priority) ? 1 : ((x.priority < y.priority) ? -1 : 0);
            });
    }

    public override bool validateData(){
        // Loaded state data is accepted without checks.
        return true;
    }
}
