/// <summary>
/// Checks whether a deck keeps attributes 0, 1 and 2 each at or below a limit; other attribute
/// values are not counted.
/// </summary>
public class CardUtils
{
    public CardUtils()
    {
    }

    public static bool CheckAttributeCountLessThanNumber(UserDeckData[] targetDeck, int limitNum)
    {
        int checkVal1 = 0; // 火
        int checkVal2 = 0; // 水
        int checkVal3 = 0; // 木

        foreach (UserDeckData deckData in targetDeck)
        {
            if(deckData.attr == 0)
            {
                checkVal1++;
            }

            if (deckData.attr == 1)
            {
                checkVal2++;
            }

            if (deckData.attr == 2)
            {
                checkVal3++;
            }
        }

        // A count equal to the limit still passes; with limit 2, three cards of attribute 0 return
        // false.
        if(checkVal1 > limitNum)
        {
            return false;
        }
        if (checkVal2 > limitNum)
        {
            return false;
        }
        if (checkVal3 > limitNum)
        {
            return false;
        }

        return true;
    }
}
