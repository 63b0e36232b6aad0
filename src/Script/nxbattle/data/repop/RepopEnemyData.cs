/*
 * Parses a JSON object whose keys are numeric enemy ids into EnemyData objects; validateData
 * passes only when at least one enemy was read.
 */
using System.Collections.Generic;

public class RepopEnemyData : AbstractData
{
    public Dictionary<int, EnemyData> enemyDatas = new Dictionary<int, EnemyData>();
    public override void json2Data(JSONObject jsonObject)
    {
        for (int i = 0; i < jsonObject.keys.Count; i++)
        {
            string keyString = (string)jsonObject.keys[i];

            JSONObject cardObject = jsonObject.GetField(keyString);
            EnemyData enemyData = new EnemyData();
            enemyData.json2Card(cardObject);
            // int.Parse throws on a non-numeric key, and Add throws if two keys parse to the same
            // number.
            enemyDatas.Add(int.Parse(keyString), enemyData);
        }
    }

    public override bool validateData()
    {
        if (enemyDatas.Count > 0) return true;
        return false;
    }
}
