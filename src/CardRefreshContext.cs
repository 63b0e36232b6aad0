/*
 * Bundles what an icon refresh needs: the scene that triggered it, the deck's awake skills and
 * breeds, and an over-cost flag.
 */
using UnityEngine;

public class CardRefreshContext {
	public enum ContextScene {
		NOT_SPECIFIED = -1,
		DISPLAY_DECK,
		REMOVE_CARD,
		INSERT_OR_REPLACE_CARD,
		COMMIT,
		OPEN_DECK_CARD_DETAIL,
		CLOSE_INVENTORY_CARD_DETAIL,
	}
	public ContextScene Scene = ContextScene.NOT_SPECIFIED;
	/// <summary>
	/// These default to empty arrays, so loops over them need no null check.
	/// </summary>
	public SkillData[] DeckAwakeSkills = new SkillData[0];
	public int[] DeckBreedArrays  = new int[0]; 
    public bool isOverCostLimit = false;

	public CardRefreshContext() {
	}

	public CardRefreshContext(ContextScene scene) {
		Scene = scene;
	}
}
