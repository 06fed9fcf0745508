/*
 * Builds the whole scene as plain objects before the first engine frame, so no script wakes during
 * construction: Engine.Refresh does nothing until Frame first runs, and then Awake, OnEnable and
 * Start follow the creation order used here. Templates for bushes, flip patches, grass and one
 * tail per skin sit under an inactive root and are handed to the pools and to each snake's head
 * script. The pages, buttons, texts and managers are wired by assigning their fields directly.
 * Program keeps the returned Scene to press buttons and to read the head and the tagged objects.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code, with the values the inspector would hold, wired the way the
/// scripts expect. Pages start as a freshly loaded game shows them.
/// </summary>
public class Scene
{
	public GameManager game;
	public SnakeSkinSelector selector;
	public IAPManager iap;
	public PopUpHandler popUpHandler;
	public Button playButton, leftButton, rightButton, restoreButton, okButton, closeButton;

	/// <summary>
	/// The tag is set before parenting. Setting transform.parent keeps the world position, and
	/// because no frame has run yet, the Refresh it triggers wakes nothing.
	/// </summary>
	static GameObject Make(string name, GameObject parent, string tag = "Untagged")
	{
		GameObject o = new GameObject(name);
		o.tag = tag;
		if (parent != null) o.transform.parent = parent.transform;
		return o;
	}

	/// <summary>
	/// An alpha of 0 keeps a text out of Program.Screen, which lists only Texts whose colour alpha
	/// is above zero.
	/// </summary>
	static Text MakeText(string name, GameObject parent, string text, float alpha = 1)
	{
		Text t = Make(name, parent).AddComponent<Text>();
		t.text = text;
		t.color = new Color(0.2f, 0.2f, 0.2f, alpha);
		return t;
	}

	/// <summary>
	/// The label is a child named after the button. Program presses a button only while its object
	/// is active in the hierarchy, so a button shows and acts only with its page.
	/// </summary>
	static Button MakeButton(string name, GameObject parent, string label)
	{
		Button b = Make(name, parent).AddComponent<Button>();
		MakeText(name + "Text", b.gameObject, label);
		return b;
	}

	/// <summary>
	/// Sizes are in world units before scaling. The stub collider tests overlap as a box of size
	/// times the absolute localScale, so a PolygonCollider2D made here is also a box.
	/// </summary>
	static T Box<T>(GameObject o, float width, float height) where T : Collider2D, new()
	{
		T c = o.AddComponent<T>();
		c.size = new Vector2(width, height);
		return c;
	}

	/// <summary>
	/// Pages are roots. Calling SetActive before the first frame only records the flag; waking
	/// waits for Engine.Frame.
	/// </summary>
	static GameObject Root(string name, bool active)
	{
		GameObject page = Make(name, null);
		page.SetActive(active);
		return page;
	}

	public static Scene Build()
	{
		Scene scene = new Scene();

		//Prefabs sit under an inactive object, so they neither update nor collide
		GameObject prefabs = Root("Prefabs", false);
		GameObject bush = Make("Bush", prefabs, "DeadZone");
		Box<BoxCollider2D>(bush, 1, 1);
		bush.AddComponent<SpriteRenderer>();
		GameObject apple = Make("apple", bush, "ScoreZone");
		// This is set after parenting, so the apple keeps a local offset of (0, 1.5) from the
		// bush. A copy placed by Instantiate at (x, y) puts its apple at (x, y + 1.5).
		apple.transform.position = new Vector3(0, 1.5f, 0);
		apple.AddComponent<SpriteRenderer>();
		Box<BoxCollider2D>(apple, 0.8f, 0.8f);
		GameObject patch = Make("FlipPatch", prefabs);
		// The flip zone's collider starts disabled, and Engine.Triggers skips disabled colliders.
		// Copies keep the flag, so a copied patch collides only once something enables it.
		Box<BoxCollider2D>(Make("FlipZone", patch, "FlipZone"), 1, 12).enabled = false;
		GameObject grass = Make("Grass", prefabs, "DeadZone");
		Box<BoxCollider2D>(grass, 19.2f, 1);
		grass.AddComponent<SpriteRenderer>();

		//Start page; the highscore text comes before the snake holder, whose Start uses it
		GameObject startPage = Root("StartPage", true);
		scene.playButton = MakeButton("PlayButton", startPage, "PLAY");
		GameObject highscore = Make("HighscoreText", startPage);
		highscore.AddComponent<Text>();
		highscore.AddComponent<HighscoreText>();
		scene.leftButton = MakeButton("LeftArrow", startPage, "<");
		scene.rightButton = MakeButton("RightArrow", startPage, ">");
		scene.restoreButton = MakeButton("RestoreButton", startPage, "Restore purchases");
		GameObject description = Make("SnakeDescriptionUI", startPage);
		description.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
		Text snakeName = MakeText("SnakeName", description, "", 0);
		Text snakeDescription = MakeText("SnakeDescription", description, "", 0);

		GameObject gamePage = Root("GamePage", false);
		Text scoreText = MakeText("Score", gamePage, "0");
		Text levelText = MakeText("Level", gamePage, "1");

		GameObject gameOverPage = Root("GameOverPage", false);
		Text gameOverScore = MakeText("GameOverScore", gameOverPage, "");
		Text gameOverHighscore = MakeText("GameOverHighscore", gameOverPage, "");
		Text prestiging = MakeText("Prestiging", gameOverPage, "");
		GameObject gameOverSnake = Make("GameOverSnake", gameOverPage);
		gameOverSnake.AddComponent<SpriteRenderer>();
		scene.okButton = MakeButton("OkButton", gameOverPage, "OK");

		GameObject countdownPage = Root("CountdownPage", false);
		GameObject countdown = Make("CountdownText", countdownPage);
		countdown.AddComponent<Text>();
		countdown.AddComponent<CountdownText>();

		GameObject popUp = Root("PopUp", true);
		// The handler sits on the popup it controls, so turning that object off also stops the
		// handler's own Update and coroutines.
		scene.popUpHandler = popUp.AddComponent<PopUpHandler>();
		scene.popUpHandler.popUp = popUp;
		Text popUpTitle = MakeText("PopUpTitle", popUp, "How to play");
		Text popUpBody = MakeText("PopUpBody", popUp, "Hold to climb, let go to fall. Eat the apples, miss the bushes and the ground.");
		scene.closeButton = MakeButton("CloseButton", popUp, "X");

		GrassPool grassPool = Make("GrassPool", null).AddComponent<GrassPool>();
		grassPool.grassPrefab = grass;
		BushPool bushPool = Make("BushPool", null).AddComponent<BushPool>();
		bushPool.bushPrefab = bush;
		bushPool.patchPrefab = patch;

		//One snake a skin, waiting under an inactive holder; each has its own tail template
		SnakeSkins[] skins = new SnakeSkins[]
		{
			new SnakeSkins { snakeName = "Snake", descrip = "The first climber. Eats apples, fears bushes.", unlocked = true,
				addPointBase = 2, addLevelBase = 1, chanceToPrestige = 20 },
			new SnakeSkins { snakeName = "Viper", descrip = "Unlocked by chance when a run ends.", unlockable = true,
				chanceToUnlock = 50, addPointBase = 3, addLevelBase = 1.5f, chanceToPrestige = 25 },
			new SnakeSkins { snakeName = "Racecar", descrip = "Fast stripes, bought in the store.", purchaseable = true,
				costToPurchase = 0.99f, addPointBase = 4, addLevelBase = 2, chanceToPrestige = 30 },
			new SnakeSkins { snakeName = "Ghost", descrip = "Not out yet.", unlockable = true, available = false,
				chanceToUnlock = 10, addPointBase = 5, addLevelBase = 2, chanceToPrestige = 30 },
			new SnakeSkins { snakeName = "Sstar", descrip = "A shining star, bought in the store.", purchaseable = true,
				costToPurchase = 1.99f, addPointBase = 5, addLevelBase = 2.5f, chanceToPrestige = 40 },
		};
		GameObject snakes = Root("InactiveSnakes", false);
		foreach (SnakeSkins skin in skins)
		{
			GameObject snake = Make(skin.snakeName, snakes);
			// The snake is inactive itself as well as under an inactive holder, so moving it out
			// of the holder does not wake it; a SetActive(true) is still needed.
			snake.SetActive(false);
			// The head must stay the snake's first child, because Program.Screen reads it as
			// currSnake.transform.GetChild(0).
			GameObject head = Make("head", snake);
			TapController tap = head.AddComponent<TapController>();
			head.AddComponent<Rigidbody2D>();
			Box<BoxCollider2D>(head, 0.6f, 0.6f);
			head.AddComponent<SpriteRenderer>().sprite = new Sprite { name = skin.snakeName };
			tap.maxMoveSpeed = 4;
			tap.maxSpeed = 4;
			tap.acceleration = 12;
			tap.tiltSmooth = 4;
			tap.headSpaceFromTail = 0.3f;
			tap.spaceBetweenTails = 0.8f;
			tap.scoreImage = new Sprite { name = skin.snakeName + " apple" };
			tap.scoreAudio = head.AddComponent<AudioSource>();
			tap.deadAudio = head.AddComponent<AudioSource>();

			// Each tail template is tagged TailZone but inactive, so FindGameObjectsWithTag skips
			// it. Copies from Instantiate keep the inactive flag and wake only once set active.
			GameObject tail = Make(skin.snakeName + " tail", prefabs, "TailZone");
			tail.SetActive(false);
			tail.AddComponent<snakeFollow>();
			Box<PolygonCollider2D>(tail, 0.6f, 0.6f);
			tail.AddComponent<SpriteRenderer>();
			tail.AddComponent<Animator>();
			tap.snakeBody = tail;
		}

		GameObject snakeHolder = Make("SnakeHolder", null);
		scene.selector = snakeHolder.AddComponent<SnakeSkinSelector>();
		scene.selector.snakeSkins = skins;
		scene.selector.snakeDescriptionUI = description;
		scene.selector.snakeName = snakeName;
		scene.selector.snakeDescription = snakeDescription;
		scene.selector.playButton = scene.playButton;
		scene.selector.inactiveSnakesHolder = snakes;
		scene.selector.grassScript = grassPool.gameObject;
		scene.selector.bushScript = bushPool.gameObject;

		scene.iap = Make("IAPManager", null).AddComponent<IAPManager>();
		scene.iap.snakeHolder = snakeHolder;

		// The manager is created after the holder, the store and the pools, so in the first frame
		// its Awake, OnEnable and Start come after theirs.
		GameManager game = scene.game = Make("GameManager", null).AddComponent<GameManager>();
		game.playButton = scene.playButton;
		game.snakeHolder = snakeHolder;
		game.grassScript = grassPool.gameObject;
		game.bushScript = bushPool.gameObject;
		game.startPage = startPage;
		game.gamePage = gamePage;
		game.gameOverPage = gameOverPage;
		game.countdownPage = countdownPage;
		game.gameOverSnake = gameOverSnake;
		game.popUp = popUp;
		game.popUpTitle = popUpTitle;
		game.popUpBody = popUpBody;
		game.gameOverScoreText = gameOverScore;
		game.gameOverHighscoreText = gameOverHighscore;
		game.prestigingText = prestiging;
		game.scoreText = scoreText;
		game.levelText = levelText;
		game.greenTextColor = new Color(0.2f, 0.68f, 0.33f);
		game.blackTextColor = new Color(0, 0, 0);

		// The MainCamera tag lets Camera.main, which takes the first active object with that tag,
		// find this camera. Program.Screen uses its orthographicSize and aspect to choose which
		// tagged objects to print.
		GameObject camera = Make("Main Camera", null, "MainCamera");
		camera.AddComponent<Camera>();
		CompleteCameraController follow = camera.AddComponent<CompleteCameraController>();
		follow.playerHolder = snakeHolder;
		follow.targetAspectRatio = new Vector2(16, 9);

		return scene;
	}
}
