using UnityEngine;

/*
    図鑑報酬リスト項目
*/
public class PictBookRewardList : AbstractRewardListItem
{
};
