/*
 * Drives whole game runs end to end, one test per behaviour. Each test starts from the scene Play
 * builds, with its own prefs file, random seeded with 7 and one frame already run. It sends text
 * commands through Do, steers with Fly, then checks the printed Screen, console logs, scene
 * objects and saved prefs. Restarts call Engine.EndScene and then Start, which builds the scene
 * again from the same prefs file, so saved values carry across.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

//One test a job, driven as the start program drives the game
public class Jobs : Play
{
	[Fact]
	public void StartPageShowsTheSkinAndHighscoreWhileTheSnakeDrifts()
	{
		// A fresh prefs file means the start page opens on the first skin with a highscore of 0.
		Assert.Contains("PlayButtonText: PLAY\nHighscoreText: Highscore: 0", Screen);
		Assert.Equal("Snake", scene.selector.currSnake.name);
		// Frames run with no input; the head moves past x 2.5, yet no tail segment is added.
		Do("wait 150");
		Assert.True(Head.position.x > 2.5f);
		Assert.Equal(0, Tails);
	}

	[Fact]
	public void ArrowsBrowseTheSkinsRoundSkippingTheUnavailableOne()
	{
		// The ring seen here wraps after four steps: Snake, Viper, the $0.99 skin, Sstar, then
		// Snake again.
		Do("right");
		Assert.Contains("PlayButtonText: LOCKED", Screen);
		Assert.Contains("SnakeName: Viper level 0\nSnakeDescription: Unlocked by chance when a run ends.", Screen);
		Do("right");
		Assert.Contains("PlayButtonText: $0.99", Screen);
		Do("right");
		Assert.Contains("PlayButtonText: $1.99", Screen);
		Assert.Contains("SnakeName: Sstar level 0", Screen);
		Do("right");
		Assert.Contains("SnakeName: Snake level 0", Screen);
		// Two lefts from Snake reach the $0.99 skin, so left walks the same ring backwards.
		Do("left", "left");
		Assert.Contains("SnakeName: Racecar level 0", Screen);
		Assert.True(scene.selector.currSnake.activeInHierarchy);
		// Only the shown skin is active; the rest wait inactive under inactiveSnakesHolder.
		Assert.False(scene.selector.inactiveSnakesHolder.transform.Find("Snake").gameObject.activeSelf);
	}

	[Fact]
	public void PlayOnAnUnlockedSkinShowsTheCountdownWithThePoolsBuilt()
	{
		Do("play");
		Assert.StartsWith("CountdownText: Tap", Screen);
		Assert.DoesNotContain("PlayButton", Screen);
		// Bushes() keeps only objects named Bush and sorts their x, so seven bushes, the fourth at
		// x 20, sit among 14 DeadZone objects that also hold the grass.
		Assert.Equal(7, Bushes().Count);
		Assert.Equal(20, Bushes()[3]);
		Assert.Equal(14, GameObject.FindGameObjectsWithTag("DeadZone").Length);
		Assert.Equal(0, Head.position.x);
		Assert.True(scene.game.GameOver);
	}

	[Fact]
	public void PlayOnALockedSkinStartsNothing()
	{
		// Do asserts each command is accepted even when, as here, it changes nothing.
		Do("right", "play", "tap");
		Assert.Contains("PlayButtonText: LOCKED", Screen);
		Assert.DoesNotContain("Countdown", Screen);
		Assert.Empty(Bushes());
		//Playing after that leaves one tail pool, and the tail grows one segment each 0.1 s
		GameObject[] pool = (GameObject[])typeof(GameManager).GetField("tailPool", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene.game);
		Do("left", "play", "tap");
		// The array was read before this play; each of its entries now converts to false.
		Assert.All(pool, tail => Assert.False(tail));
		scene.game.level = 3;
		Fly(() => scene.game.Score > 0);
		int frame = 0;
		// 15 frames run after the apple: the counter's 16th call ends the loop, and Fly's closing
		// check calls it once more.
		Fly(() => ++frame > 15);
		Assert.Equal(2, Tails);
	}

	[Fact]
	public void PlayOnAPurchaseableSkinAsksToBuyAndIsDeclined()
	{
		// Log captures console output; the purchase comes back declined, so the skin stays locked
		// at its price.
		string log = Log("right", "right", "play");
		Assert.Contains("Purchasing product asychronously: 'racecar'", log);
		Assert.Contains("OnPurchaseFailed: FAIL. Product: 'racecar', PurchaseFailureReason: PaymentDeclined", log);
		Assert.False(Skins[2].unlocked);
		Assert.Contains("PlayButtonText: $0.99", Screen);
		Assert.DoesNotContain("Countdown", Screen);
	}

	[Fact]
	public void ATapEndsTheCountdownAndStartsTheRun()
	{
		Do("play", "wait 10");
		Assert.False(Head.GetComponent<Rigidbody2D>().simulated);
		Do("tap");
		Assert.StartsWith("Score: 0\nLevel: 1\n", Screen);
		Assert.True(Head.GetComponent<Rigidbody2D>().simulated);
		Assert.False(scene.game.GameOver);
	}

	[Fact]
	public void HoldingClimbsAndLettingGoFallsWhileTheCameraFollows()
	{
		Do("play", "tap", "hold 75");
		float top = Head.position.y;
		Assert.True(top > 2);
		// Speed sits at +4 while held and at -4 once let go; the camera leads the head by 1 while
		// facing right.
		Assert.Equal(4, Tap.speed);
		Assert.InRange(Tap.moveSpeed, 0.5f, 4);
		Do("wait 80");
		Assert.True(Head.position.y < top);
		Assert.Equal(-4, Tap.speed);
		Assert.Equal(Head.position.x + 1, Camera.main.transform.position.x, 3);
	}

	[Fact]
	public void BushesAndGrassAreRecycledAheadOfTheSnake()
	{
		Do("play", "tap");
		Fly(() => Head.position.x > 60);
		// The count stays seven while the farthest is kept at least 30 ahead, so bushes passed are
		// moved forward.
		Assert.Equal(7, Bushes().Count);
		Assert.True(Bushes()[6] - Head.position.x >= 30);
		float grass = float.MinValue;
		foreach (GameObject g in GameObject.FindGameObjectsWithTag("DeadZone"))
			if (g.name == "Grass") grass = System.Math.Max(grass, g.transform.position.x);
		Assert.True(grass - Head.position.x >= 30);
	}

	[Fact]
	public void EatingAnAppleScoresGrowsTheTailAndMovesABushAhead()
	{
		Do("play", "tap");
		float ahead = Bushes()[6];
		Fly(() => scene.game.Score > 0);
		Assert.Equal(1, scene.game.Score);
		Assert.Contains("Score: 1", Screen);
		Assert.True(Bushes()[6] > ahead);
		Do("wait 10");
		Assert.Equal(1, Tails);
		Fly(() => Head.position.x > 30);
		// Child 0 is the head, so child 1 is the first tail segment, trailing 1.1 to 3 behind in
		// x.
		Transform tail = scene.selector.currSnake.transform.GetChild(1);
		Assert.InRange(Head.position.x - tail.position.x, 1.1f, 3);
		Assert.InRange(Head.position.y - tail.position.y, -1, 1);
	}

	[Fact]
	public void AFlipPatchTurnsTheSnakeRaisesTheLevelAndSwingsTheCamera()
	{
		Do("play", "tap");
		Fly(() => !Tap.playerMovingForward);
		Fly(() => scene.game.level == 2);
		Assert.Contains("Level: 2", Screen);
		Assert.Contains("facing left", Screen);
		// After the turn the camera offset swings to -1, so the camera sits 1 to the left of the
		// head.
		Fly(() => Camera.main.GetComponent<CompleteCameraController>().offset == -1);
		Assert.Equal(Head.position.x - 1, Camera.main.transform.position.x, 3);
	}

	[Fact]
	public void FlyingIntoTheTailCutsItThere()
	{
		Do("play", "tap");
		Fly(() => !Tap.playerMovingForward);
		int score = scene.game.Score, tails = Tails;
		Assert.True(tails > 2);
		// After the turn Fly steers back along the trail; the cut takes every tail and the score
		// drops by their count, e.g. 5 points with 3 tails leaves 2.
		Fly(() => scene.game.Score < score);
		Assert.Equal(score - tails, scene.game.Score);
		Assert.Equal(0, Tails);
	}

	[Fact]
	public void DeathShowsTheGameOverPageAndSavesTheValues()
	{
		Do("play", "tap");
		Fly(() => scene.game.Score >= 3);
		int score = scene.game.Score;
		// Waiting with no input ends the run; the score becomes the skin's highscore and is saved
		// as XML under SnakeValues.
		Do("wait 200");
		Assert.True(scene.game.GameOver);
		Assert.StartsWith("GameOverScore: Score: " + score + "\nGameOverHighscore: Highscore: " + score + "\nPrestiging: Prestiging ..", Screen);
		Assert.Equal(score, Skins[0].highscore);
		Assert.Contains("<highscore>" + score + "</highscore>", PlayerPrefs.GetString("SnakeValues"));
	}

	[Fact]
	public void OkOnGameOverReturnsToAFreshStartPage()
	{
		Do("play", "tap");
		Fly(() => scene.game.Score >= 2);
		// After ok and one more frame the start page is back: head near x 1.5, bushes cleared, one
		// tail per prestige level.
		Do("wait 200", "ok", "wait 1");
		Assert.StartsWith("PlayButtonText: PLAY\nHighscoreText: Highscore: " + Skins[0].highscore, Screen);
		Assert.Equal(1.5f, Head.position.x, 1);
		Assert.Empty(Bushes());
		Assert.Equal(Skins[0].prestigeLvl, Tails);
		Do("play", "tap", "hold 10");
		Assert.StartsWith("Score: 0\nLevel: 1\n", Screen);
	}

	[Fact]
	public void SavedValuesAreFoundByTheNextStart()
	{
		// Calling ProcessPurchase directly unlocks the $0.99 skin without a store dialog.
		scene.iap.ProcessPurchase(new PurchaseEventArgs(new Product("racecar", ProductType.NonConsumable)));
		Do("right", "right", "play", "tap");
		Fly(() => scene.game.Score >= 2);
		Do("wait 200");
		int score = scene.game.Score, prestige = Skins[2].prestigeLvl;
		Engine.EndScene();
		// The rebuilt scene reads the same prefs file, so the selected skin, highscore and
		// prestige carry over.
		Start();
		Assert.Equal("Racecar", scene.selector.currSnake.name);
		Assert.StartsWith("PlayButtonText: PLAY\nHighscoreText: Highscore: " + score, Screen);
		Assert.Equal(prestige, Skins[2].prestigeLvl);
		Assert.Equal(prestige, Tails);
	}

	[Fact]
	public void ACompletedPurchaseUnlocksTheSkinForGood()
	{
		Do("right", "right");
		Assert.Equal(PurchaseProcessingResult.Complete, scene.iap.ProcessPurchase(new PurchaseEventArgs(new Product("racecar", ProductType.NonConsumable))));
		Assert.True(Skins[2].unlocked);
		Assert.Contains("PlayButtonText: PLAY", Screen);
		Engine.EndScene();
		Start();
		Assert.True(Skins[2].unlocked);
		// Only the bought skin stays unlocked; skin 4 is still locked after the restart.
		Assert.False(Skins[4].unlocked);
	}

	[Fact]
	public void RestoreIsNotSupportedOnThisPlatform()
	{
		Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = LinuxPlayer", Log("restore"));
	}

	[Fact]
	public void CloseHidesThePopUp()
	{
		// The How to play pop-up is up when the scene starts.
		Assert.Contains("PopUpTitle: How to play", Screen);
		Do("close");
		Assert.DoesNotContain("PopUp", Screen);
		Assert.False(scene.popUpHandler.popUp.activeSelf);
	}
}
