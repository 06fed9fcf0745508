using UnityEngine;
using Xunit;

//The rules the jobs rest on
public class Rules : Play
{
	[Fact]
	public void AnAppleScoresTheLevelPlusOneWhenTheBonusRollSucceeds()
	{
		//Prestige makes the bonus chance 200 * 1 / 1.05, past any roll
		Skins[0].prestigeLvl = 1;
		Skins[0].addPointBase = 200;
		Do("play", "tap");
		scene.game.level = 3;
		Fly(() => scene.game.Score > 0);
		Assert.Equal(4, scene.game.Score);
		Fly(() => Tails == 4, 60);
	}

	[Fact]
	public void HittingASegmentCutsItAndEverythingBehind()
	{
		Do("play", "tap");
		Fly(() => Tails >= 5 && Tails == scene.game.Score);
		int score = scene.game.Score, length = Tails + 1;
		//Segments further than 5 from the head have their colliders off until the next update
		Head.position = scene.selector.currSnake.transform.GetChild(3).position;
		Do("wait 2");
		Assert.Equal(2, Tails);
		Assert.Equal(score - (length - 3), scene.game.Score);
		Assert.Equal(score - (length - 3) + "", scene.game.scoreText.text);
	}

	[Fact]
	public void DeathRollsForAnUnlockFirstAndOnlyThenForOnePrestigeLevel()
	{
		//A run without score rolls nothing
		Skins[0].chanceToPrestige = 1;
		Skins[1].chanceToUnlock = 1;
		Do("play", "tap", "wait 200");
		Assert.Contains("Prestiging: Prestiging .. Failed.", Screen);
		Assert.False(Skins[1].unlocked);

		//Chances of 1 in 1: the unlock wins and the prestige roll is not tried
		Do("ok", "play", "tap");
		Fly(() => scene.game.Score >= 2);
		Do("wait 200");
		Assert.Contains("Prestiging: You've unlocked Viper!", Screen);
		Assert.True(Skins[1].unlocked);
		Assert.Equal(0, Skins[0].prestigeLvl);

		//With nothing left to unlock, the prestige roll raises one level however many rolls succeed
		Do("ok", "play", "tap");
		Fly(() => scene.game.Score >= 2);
		Do("wait 200");
		Assert.Contains("Prestiging: Prestiging .. Success!", Screen);
		Assert.Equal(1, Skins[0].prestigeLvl);
	}

	[Fact]
	public void BushesAreRecycledBothWaysLeavingAGapAroundTheFlipPatch()
	{
		Do("play", "tap");
		BoxCollider2D flip = GameObject.FindGameObjectsWithTag("FlipZone")[0].GetComponent<BoxCollider2D>();
		Fly(() => flip.enabled);
		AssertGapAround(flip.transform.position.x);
		Fly(() => !Tap.playerMovingForward);
		Fly(() => flip.enabled);
		AssertGapAround(flip.transform.position.x);
		Assert.True(Head.position.x - Bushes()[0] >= 30);
	}

	void AssertGapAround(float patch)
	{
		Assert.Contains(patch - 10, Bushes());
		Assert.Contains(patch + 10, Bushes());
		Assert.DoesNotContain(patch, Bushes());
		Assert.Equal(7, Bushes().Count);
	}

	[Fact]
	public void OnlyUnlocksPrestigeAndHighscoresAreSavedMatchedByName()
	{
		Skins[1].unlocked = true;
		Skins[1].prestigeLvl = 3;
		Skins[1].highscore = 9;
		Skins[1].descrip = "changed";
		Skins[1].chanceToUnlock = 2;
		scene.selector.SavePlayerValues();
		Engine.EndScene();
		Start();
		Assert.True(Skins[1].unlocked);
		Assert.Equal(3, Skins[1].prestigeLvl);
		Assert.Equal(9, Skins[1].highscore);
		Assert.Equal("Unlocked by chance when a run ends.", Skins[1].descrip);
		Assert.Equal(50, Skins[1].chanceToUnlock);
		Assert.False(Skins[2].unlocked);
	}
}
