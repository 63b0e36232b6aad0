/// <summary>
/// Serializes a special panel skill: the panel count, then per panel and per panel type a type,
/// ratio type and ratio value plus optional sub and ext values, then the four panel attributes,
/// rate and change type. Its payload lives in panelData, so RaidSkillModel's data field, which
/// supplies the skill header, has to be filled by the caller.
/// </summary>
public class RaidSkillSpecialPanelModel : RaidSkillModel
{
    // 構造体を組み立ててパケットにして送信

    //----------------------------------
    // Fields
    //----------------------------------
    public RaidSkillSpecialPanelData panelData = new RaidSkillSpecialPanelData();


    //----------------------------------
    // Functions
    //----------------------------------
    public override string Serialize(JSONObject obj)
    {
        if (obj == null)
        {
            obj = new JSONObject(JSONObject.Type.OBJECT);
        }

        // スペシャルパネルの枚数
		QuizManager.SpPanelResult[] panelResult = panelData.panelResultList;
		int spNum = panelResult.Length;
        obj.AddField( "spnum", spNum );

        // スペシャルパネルの特殊効果の基礎データ
        for( int i = 0; i < spNum; ++i )
        {
            // No count of types per panel is written; receivers find them by key, with the first
            // type using plain keys and later ones a numbered prefix.
            for( int j = 0; j < panelResult[i].panelTypes.Count; ++j )
            {
                string spType = "sptyp";		// スペシャルパネルの種類
                string spRatioType = "sprty";	// スペシャルパネル倍率の発動属性
                string spRatioValue = "sprvl";	// スペシャルパネル倍率の値

                // For panel i=1, j=0 gives sptyp1, sprty1 and sprvl1, while j=1 gives sptyp2_1,
                // sprty2_1 and sprvl2_1.
                if( 0 < j )
                {
                    spType = spType + ( j + 1 ).ToString() + "_";
                    spRatioType = spRatioType + ( j + 1 ).ToString() + "_";
                    spRatioValue = spRatioValue + ( j + 1 ).ToString() + "_";
                }

                int panelType = panelResult[i].panelTypes[j];
                obj.AddField( spType + i, panelType );

                int ratioType = 0;
                // A panel type missing from the dictionary leaves the value at 0, so the field is
                // still written.
                panelResult[i].ratioTypeDic.TryGetValue( panelType, out ratioType );
                obj.AddField( spRatioType + i, ratioType );

                int ratioValue = 0;
                panelResult[i].ratioValueDic.TryGetValue( panelType, out ratioValue );
                obj.AddField( spRatioValue + i, ratioValue );

                // The sub and ext keys extend the ratio-type prefix, for example sprty1sub or
                // sprty2_1ext, and are written only when the dictionary exists and holds this
                // panel type.
                string spRatioValueSub = spRatioType + i + "sub";
                if( ( panelResult[i].ratioValueSubDic != null ) && ( panelResult[i].ratioValueSubDic.ContainsKey( panelType ) ) )
                {
                    int spRatioSub = panelResult[i].ratioValueSubDic[panelType];
                    obj.AddField( spRatioValueSub, spRatioSub );
                }

                string spRatioValueExt = spRatioType + i + "ext";
                if( ( panelResult[i].ratioValueExtDic != null ) && ( panelResult[i].ratioValueExtDic.ContainsKey( panelType ) ) )
                {
                    int spRatioExt = panelResult[i].ratioValueExtDic[panelType];
                    obj.AddField( spRatioValueExt, spRatioExt );
                }
            }
        }

        //パネル交換情報
        obj.AddField(PKT_K_SS_PANEL_ATTR1, panelData.attr1);
        obj.AddField(PKT_K_SS_PANEL_ATTR2, panelData.attr2);
        obj.AddField(PKT_K_SS_PANEL_ATTR3, panelData.attr3);
        obj.AddField(PKT_K_SS_PANEL_ATTR4, panelData.attr4);

        obj.AddField(PKT_K_SS_PANEL_RATE, panelData.rate);
        obj.AddField(PKT_K_SS_PANEL_CHANGE_TYPE, (int)panelData.skillDataType);

        return base.Serialize(obj);
    }
}
