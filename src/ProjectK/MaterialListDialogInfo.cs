/*
 * Maps a material type to the position of its button in the material list dialog. Two parallel
 * enums name the same seven materials. ButtonIndex counts from zero and ends with Max, while
 * MaterialType reserves zero for None. Each material's MaterialType value is therefore one more
 * than its ButtonIndex value.
 */
using System;

#region Const

public class MaterialListDialogInfo
{
    #region Enum

    public enum ButtonIndex : int
    {
        Roche = 0,
        // [ROCHE]
        Frau,
        // [FRAU]
        Mushroom,
        // [MASSHROOM]
        Dryad,
        // [DRYAD]
        Raccoon,
        // [RACCOON]
        Chameon,
        // [CHAMELEON]
        Gurimore,
        // [GRIMORE]
        Max
    }

    public enum MaterialType : int
    {
        None = 0,
        Roche,
        Frau,
        Mushroom,
        Dryad,
        Raccoon,
        Chameon,
        Gurimore,
    }

    #endregion

    #region Methods

    public static int GetMaterialListButtonIndex(MaterialType materialType)
    {
        // None, or any value outside the listed cases, falls through to index 0, the Roche button.
        // For example, MaterialType.Dryad (4) returns 3.
        ButtonIndex buttonIndex = ButtonIndex.Roche;
        switch (materialType)
        {
            case MaterialType.Chameon:
                buttonIndex = ButtonIndex.Chameon;
                break;
            case MaterialType.Dryad:
                buttonIndex = ButtonIndex.Dryad;
                break;
            case MaterialType.Frau:
                buttonIndex = ButtonIndex.Frau;
                break;
            case MaterialType.Mushroom:
                buttonIndex = ButtonIndex.Mushroom;
                break;
            case MaterialType.Raccoon:
                buttonIndex = ButtonIndex.Raccoon;
                break;
            case MaterialType.Roche:
                buttonIndex = ButtonIndex.Roche;
                break;
            case MaterialType.Gurimore:
                buttonIndex = ButtonIndex.Gurimore;
                break;
        }

        return (int)buttonIndex;
    }

    #endregion
}

#endregion
