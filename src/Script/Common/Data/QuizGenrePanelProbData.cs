/*
 * Reads one quiz genre panel entry from JSON: an overall probability plus any number of numbered
 * genre types, each with a ratio type and a ratio value stored in dictionaries keyed by that type.
 * json2Data replaces all three collections on every call, so earlier contents are dropped, and
 * validateData accepts any result.
 */
using System.Collections.Generic;

public class QuizGenrePanelProbData : AbstractData {
    public const string PANELDATA_PROB = "prob";
    public const string PANELDATA_TYPE = "type";
    public const string PANELDATA_RATIOTYPE = "ratioType";
    public const string PANELDATA_RATIOVALUE = "ratioValue";

    private int m_prob;
    public int Prob
    {
        get { return m_prob; }
        set { m_prob = value; }
    }

    private List<int> m_types;
    public List<int> Types
    {
        get { return m_types; }
        set { m_types = value; }
    }

    private Dictionary<int, int> m_ratioTypeDic; 
    public Dictionary<int, int> RatioTypeDic
    {
        get { return m_ratioTypeDic; }
        set { m_ratioTypeDic = value; }
    }
    
    private Dictionary<int, int> m_ratioValueDic;
    public Dictionary<int, int> RatioValueDic
    {
        get { return m_ratioValueDic; }
        set { m_ratioValueDic = value; }
    }

    public QuizGenrePanelProbData() : base(){
    }

    public override void json2Data(JSONObject jsonObj) {
        m_prob = jsonObj.GetInt(PANELDATA_PROB, 0);

        m_types = new List<int>();
        m_ratioTypeDic = new Dictionary<int, int>();
        m_ratioValueDic = new Dictionary<int, int>();

        // Key suffixes skip 1: index 0 reads "type", index 1 reads "type2" and index 2 reads
        // "type3", and the ratio keys follow the same pattern. The loop has no upper bound and
        // ends at the first type key that is missing or negative, while a type of 0 is kept.
        for (int i = 0; ; ++i)
        {
            string types_key = PANELDATA_TYPE;
            string ratioTypes_key = PANELDATA_RATIOTYPE;
            string ratioValues_key = PANELDATA_RATIOVALUE;
            if (i > 0)
            {
                types_key += (i + 1).ToString();
                ratioTypes_key += (i + 1).ToString();
                ratioValues_key += (i + 1).ToString();
            }

            int type = jsonObj.GetInt(types_key, -1);
            if (type < 0)
            {
                break;
            }

            m_types.Add(type);

            int ratioType = jsonObj.GetInt(ratioTypes_key, 0);
            // Dictionary.Add throws ArgumentException if the same type value appears under two
            // numbered keys.
            m_ratioTypeDic.Add(type, ratioType);

            int ratioValue = jsonObj.GetInt(ratioValues_key, 0);
            m_ratioValueDic.Add(type, ratioValue);

        }
    }

    /**
     *  検査.
     */
    public override bool validateData() {
        return true;
    }
}
