// Tests of the card screens that a field of the server's answers opens: each reached from the start through
// the Player's taps on a device whose answer sends the field, its job done through the program's own code.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class CardScreenTests
{
	// The maxmix device's mix brings its Fire Mage to its max level (50): the movie ends on the level's MAX, and as the
	// status offers the evolve after a mix and the base evolves (its Fire Slime in hand), the evolve's dialog follows;
	// its Evol, yes, evolves the base with the Fire Slime, and the evolve's movie plays.
	[Fact]
	public void MixToMaxLevelOffersTheEvolveAndEvolves()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "maxmix"))
		{
			Assert.True(game.Tap("Card"));
			Assert.True(game.Tap("mix"));
			Assert.True(game.Drag("Card4", "Base"));
			Assert.True(game.Drag("Card1", "Material2"));
			Assert.True(game.Tap("Submit"));
			// The first tap skips the movie to its result; the second ends it.
			Assert.True(game.Tap("Gousei_mov(Clone)"));
			Assert.True(game.Tap("Gousei_mov(Clone)"));
			Assert.True(game.RunUntil(() => GameHost.Shown<MixAfterEvolDialog>().Length > 0, 20f), "the evolve was not offered");
			Assert.True(game.Tap("Evol"));
			Assert.True(game.Tap("Dialog(Clone)/Yes"));
			Assert.True(game.RunUntil(() => GameHost.Shown<CardsMov_Evol>().Length > 0, 20f), "the evolve's movie did not play");
			// Base card 1 evolves with the Fire Slime, user card 4, as its material.
			Assert.Contains(game.Server.Requests, r => r.Path == "/card/evolution" && r.Data == "{\"baseusercardid\":\"1\",\"usercardid\":\"4\"}");
			Assert.Equal("Fire Sage", EL_Singleton<MixCardScene>.I.evolCardInfo.name);
		}
	}

	// The viewcard device's Water Knight has replacement images (viewChangeFlg): its detail lists the server's two; the
	// second tapped shows its image, OK takes it, and the detail's close sends it to the server.
	[Fact]
	public void ReplacementImageIsTakenAndSent()
	{
		using (GameHost game = GameHost.StartAtWorld(account: "viewcard"))
		{
			Assert.True(game.Tap("Card"));
			Assert.True(game.Tap("deck"));
			Assert.True(game.Tap("Card3"));
			Assert.True(game.Tap("CardDetail"));
			// The "#2" suffix picks the second icon of that name, the server's second image.
			Assert.True(game.Tap("m_ReplaceImgRoot/CardIcon(Clone)#2"));
			Assert.True(game.Tap("ReplaceCardTextureInBattleDetailDialog(Clone)/OK"));
			Assert.True(game.Tap("m_cardStatusViewDetail/Close"));
			Assert.True(game.RunUntil(() => game.Server.Requests.Any(r => r.Path == "/card/set-view-card-id"), 20f), "the image was not sent");
			// baseusercardid 2 is the Water Knight; cardId 7 is the image taken.
			Assert.Equal("{\"baseusercardid\":\"2\",\"cardId\":\"7\"}", game.Server.Requests.Single(r => r.Path == "/card/set-view-card-id").Data);
		}
	}
}
