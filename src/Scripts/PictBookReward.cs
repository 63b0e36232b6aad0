/*
 * Supplies the AbstractRewardWindow base with its layout: 20 entries per page, 90 units between
 * items, five items, list placed at y 110, items loaded from a prefab.
 */
using UnityEngine;

/*
    図鑑報酬画面
*/
public class PictBookReward : AbstractRewardWindow
{
    public const int LIST_NUM = 20;

    protected override int ListNumPerPage { get { return PictBookReward.LIST_NUM; } }

    protected override float ListItemSpace { get { return 90.0f; } }

    protected override int ListNum { get { return 5; } }

    protected override float ListPositionY { get { return 110;  } }

    protected override GameObject InstantiateRewardListItem()
    {
        return (GameObject)Instantiate(Resources.Load("Prefabs/PictBook/PictBookRewardList"));
    }
};
