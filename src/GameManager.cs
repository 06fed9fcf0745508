using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


/// <summary>
/// Holds game state, score, level and the tail pool, and switches between the UI pages.
/// </summary>
public class GameManager : MonoBehaviour
{
	public Button playButton;
	private GameObject player;
	private enum PageState
	{
		None,
		Start,
		GameOver,
		Countdown,
		Game,
	}

	//Tail
	public GameObject startOfTail;

	//Declare a game starting event
	public delegate void GameDelegate();
	public static event GameDelegate OnGameOverConfirmed;
	public static event GameDelegate GameStarting;
	public static event GameDelegate OnGameStarted;

	//Store the current instance
	public static GameManager Instance;

	//Chance for prestige points
	float chanceToAddAPoint;
	float chanceToAddALevel;

	public GameObject snakeHolder;
	public GameObject grassScript;
	public GameObject bushScript;

	//Store the current array of snakes
	private GameObject[] entireSnake;

	//Store the pool of tails
	private GameObject[] tailPool;


	//Max amount of tails
	public int maximumTailLength = 100;

	//Store the page objects
	public GameObject startPage;
	public GameObject gamePage;
	public GameObject gameOverPage;
	public GameObject countdownPage;
	public GameObject gameOverSnake;
	public GameObject popUp;
	public Text popUpTitle, popUpBody, gameOverScoreText,
				gameOverHighscoreText, prestigingText,
	scoreText, levelText;


	//Store the number of tails to add
	private int tailsToAdd;

	int score;
	bool levelIncreased;
	public Color greenTextColor, blackTextColor;
	public int level = 1;

	bool rotatedForward = true;

	BushPool bushP;
	GrassPool grassP;
	SnakeSkinSelector snakeSS;
	TapController tapC;

	//Store whether the game is over or not
	private bool gameOver = true;
	
	//Public Property for score
	public int Score
	{
		get{return score;}
	}
	
	//Public property for gameOver
	public bool GameOver
	{
		get{return gameOver;}
	}
		
	void Awake()
	{
		QualitySettings.vSyncCount = 0;
		// vSync must be disabled for targetFrameRate to take effect.
		Application.targetFrameRate = 75;

		Instance = this;

		grassP = grassScript.GetComponent<GrassPool>();
		bushP = bushScript.GetComponent<BushPool>();
		snakeSS = snakeHolder.GetComponent<SnakeSkinSelector>();

	}
	
	void OnEnable()
	{
		//Subscribe to events
		CountdownText.OnCountdownFinished += OnCountdownFinished;
		TapController.OnPlayerDied += OnPlayerDied;
		TapController.OnPlayerScored += OnPlayerScored;
		TapController.OnFlipZone += OnFlipZone;
		TapController.OnTailHit += OnTailHit;
	}
	
	void OnDisable()
	{
		//Unsubscribe from events
		CountdownText.OnCountdownFinished -= OnCountdownFinished;
		TapController.OnPlayerDied -= OnPlayerDied;
		TapController.OnPlayerScored -= OnPlayerScored;
		TapController.OnFlipZone -= OnFlipZone;
		TapController.OnTailHit -= OnTailHit;
	}

	/// <summary>
	/// Cuts the snake at the tail segment that was hit and returns that segment and everything
	/// behind it to the pool. The score drops by one for each segment removed, and pending tail
	/// additions are cancelled and subtracted from the score as well.
	/// </summary>
	void OnTailHit()
	{
		//Get the tail that was hit
		GameObject hitTail = tapC.tailHit.gameObject;

		//Get the index of the tail in the array
		int index = System.Array.IndexOf(entireSnake, hitTail);

		//Update the score to remove potential tails that were to be added twice
		score -= tailsToAdd;
		tailsToAdd = 0;

		// Index 0 is the head, and -1 means the hit object is not part of this snake; neither case
		// cuts anything.
		if(index > 0)
		{
			// With a length of 8 and a hit at index 5, three segments are removed and the score
			// drops by 3.
			score -= entireSnake.Length - index;

			//Remove the tail from the current array
			for(int i = entireSnake.Length-1; i >= index; i--)
			{
				if(i > 0)
				{
					//Revert tail to object pool from array of entireSnake
					System.Array.Resize( ref tailPool, tailPool.Length + 1);
					tailPool[tailPool.Length-1] = entireSnake[i];

					//Move tail out of the screen
					Vector2 pos = Vector2.zero;
					pos.x = -100;
					pos.y = -100;
					tailPool[tailPool.Length-1].transform.position = pos;

					//Disable the gameObject
					tailPool[tailPool.Length-1].SetActive(false);

					//Set the parent to null again
					tailPool[tailPool.Length-1].transform.parent = null;

					//Reduce the entireSnake array by one
					System.Array.Resize( ref entireSnake, entireSnake.Length - 1);
				}
				else
				{
					break;
				}
			}

			scoreText.text = score.ToString();
		}
	}

	void OnFlipZone()
	{
		//Level can be updated
		levelIncreased = true;

		//Reverse Bool
		rotatedForward = !rotatedForward;
	}

	
	void OnPlayerDied()
	{
		//Reset tails to add
		tailsToAdd = 0;
		
		//Declare game over
		gameOver = true;

		//Set the current high score and possibly save it
		int currentHighScore = SnakeSkinSelector.Instance.snakeSkins[SnakeSkinSelector.Instance.currIndex].highscore;
		gameOverHighscoreText.text = "Highscore: " + currentHighScore.ToString();
		if(score > currentHighScore)
		{
			gameOverHighscoreText.text = "Highscore: " + score.ToString();
			SnakeSkinSelector.Instance.snakeSkins[SnakeSkinSelector.Instance.currIndex].highscore = score;
		}

		//Create a simple bool to check for prestiging
		bool isPrestiging = false;

		// Saved here so the same skin is selected the next time the game loads.
		PlayerPrefs.SetInt("CurrentIndex", snakeHolder.GetComponent<SnakeSkinSelector>().currIndex);

		prestigingText.text = "Prestiging .. Failed.";
		prestigingText.color = blackTextColor;
		
		//Create other prestigings if the player has unlocked them BUT did not prestige
		SnakeSkins[] snakeSkins = snakeHolder.GetComponent<SnakeSkinSelector>().snakeSkins;
		for(int i = 0; i < snakeSkins.Length; i++)
		{
			if(snakeSkins[i].available == true && snakeSkins[i].unlockable == true)
			{
				// Every point of score is one roll, so a higher score gives more chances. The
				// chance of a roll succeeding is 1 in chanceToUnlock.
				for(int j = 0; j < score; j++)
				{
					if(UnityEngine.Random.Range(1,snakeSkins[i].chanceToUnlock+1) == 1 && snakeSkins[i].unlocked == false)
					{
						snakeSkins[i].unlocked = true;
						isPrestiging = true;
						prestigingText.color = greenTextColor;
						prestigingText.text = "You've unlocked " + snakeSkins[i].snakeName + "!";
						break;
					}
				}
			}
		}

		//Check if the player is not prestiging
		if(isPrestiging == false)
		{
			// This is only tried when no skin was unlocked this round, and it raises at most one
			// prestige level per game.
			for(int i = 0; i < score; i++)
			{
				if(UnityEngine.Random.Range(1,snakeSkins[snakeHolder.GetComponent<SnakeSkinSelector>().currIndex].chanceToPrestige+1) == 1)
				{
					prestigingText.color = greenTextColor;
					prestigingText.text = "Prestiging .. Success!";
					snakeSkins[snakeHolder.GetComponent<SnakeSkinSelector>().currIndex].prestigeLvl += 1;
					break;
				}
			}
		}


		//Save player values
		snakeHolder.GetComponent<SnakeSkinSelector>().SavePlayerValues();

		//Set the death background
		GameObject[] background = GameObject.FindGameObjectsWithTag("Snake");
		foreach(GameObject obj in background)
		{
			obj.SetActive(true);
		}
		
		//Set the score on the gameover page
		gameOverScoreText.text = "Score: " + score.ToString();
		
		//Set the proper snake
		gameOverSnake.GetComponent<SpriteRenderer>().sprite = player.GetComponent<SpriteRenderer>().sprite;
		
		//Set the page to 'Game Over'
		SetPageState(PageState.GameOver);
	}
	
	/// <summary>
	/// Each score adds level points, plus one more when the bonus roll succeeds, and the tail grows
	/// by the same amount.
	/// </summary>
	void OnPlayerScored()
	{
		//Get number to add
		int sum = level;

		//Add points if chance is thrown
		if(UnityEngine.Random.Range(0,100) < chanceToAddAPoint)
		{
			sum++;
		}

		//Increment tailsToAdd by sum
		tailsToAdd += sum;

		//Increment score by sum
		score += sum;
	
		//Update the score 
		scoreText.text = score.ToString();
	}
	
	void OnCountdownFinished()
	{
		//Set the page to Game
		level = 1;
		levelText.text = level.ToString();
		SetPageState(PageState.Game);
		OnGameStarted();
		
		//Set game over to false
		gameOver = false;
	}

	private void SetPageState(PageState state)
	{
		switch(state)
		{
			case PageState.None:
			{
				startPage.SetActive(false);
				gameOverPage.SetActive(false);
				countdownPage.SetActive(false);
				gamePage.SetActive(false);
				break;
			}
			
			case PageState.Game:
			{
				startPage.SetActive(false);
				gameOverPage.SetActive(false);
				countdownPage.SetActive(false);
				gamePage.SetActive(true);
				break;
			}
			
			case PageState.Start:
			{
				startPage.SetActive(true);
				gameOverPage.SetActive(false);
				countdownPage.SetActive(false);
				gamePage.SetActive(false);
				break;
			}
			
			case PageState.GameOver:
			{
				startPage.SetActive(false);
				gameOverPage.SetActive(true);
				countdownPage.SetActive(false);
				gamePage.SetActive(false);
				break;
			}

			case PageState.Countdown:
			{
				startPage.SetActive(false);
				gameOverPage.SetActive(false);
				countdownPage.SetActive(true);
				gamePage.SetActive(false);
				break;
			}
		}
	}

	//Call on the Game Over event
	public void ConfirmGameOver()
	{
		//Call the OnGameOverConfirmed event
		OnGameOverConfirmed();
		
		//Clear the scores on the 'Game page'
		scoreText.text = "0";

		// Runs after OnGameOverConfirmed so the pools have already reset their own flags before
		// their objects are destroyed.
		grassP.Dispose();
		bushP.Dispose();

		//Reset the player
		player.transform.localScale = new Vector3(1f,1f,1f);
		player.transform.rotation = Quaternion.Euler(0, 0, 0);
		Vector3 pos = Vector3.zero;
		pos.x = 1.5f;
		pos.y = 0;
		player.transform.position = pos;
		tapC.speed = 0;

		//Clear the level
		level = 1;
		levelText.text = level.ToString();

		//Set the score to 0
		score = 0;

		//Destroy all remaining tails
		for(int i = 1; i < entireSnake.Length; i++) 
		{
			Destroy(entireSnake[i]);
		}

		//Reset the entireSnake by resizing
		System.Array.Resize(ref entireSnake, 1);
		rotatedForward = true;

		//Set the scores
		scoreText.text = score.ToString();

		//Reset TapController
		tapC.moveSpeed = 0;
		tapC.rotatedForward = true;
		tapC.playerMovingForward = true;

		//Set the page to start
		SetPageState(PageState.Start);

		//Set new tail
		snakeHolder.GetComponent<SnakeSkinSelector>().createStartMenuTail();
		
		//Reset our highscore
		HighscoreText.Instance.UpdateHS();

		//Hide the description text and the name text

		//Fade out
		Color c = snakeSS.snakeDescriptionUI.GetComponent<SpriteRenderer>().color;
		c.a = 0;
		snakeSS.snakeDescriptionUI.GetComponent<SpriteRenderer>().color = c;
		
		//Fade out
		Color a = snakeSS.snakeDescription.GetComponent<Text>().color;
		a.a = 0;
		snakeSS.snakeDescription.GetComponent<Text>().color = a;

		//Fade out
		Color b = snakeSS.snakeName.GetComponent<Text>().color;
		b.a = 0;
		snakeSS.snakeName.GetComponent<Text>().color = b;

		//Switch back to menu layer
		player.GetComponent<SpriteRenderer>().sortingLayerName = "UIText";
	}

	/// <summary>
	/// Returns the base value multiplied by the prestige level, with diminishing returns. For
	/// example, a base of 2 at level 10 gives 20 / 1.5 ≈ 13.3, and level 0 gives 0.
	/// </summary>
	float getPercentage(float baseValue, float prestigeLvl)
	{
		return baseValue * prestigeLvl / (1 + (prestigeLvl * 0.05f));
	}

	//Retrieve the Prestige points
	void getPrestigeValues()
	{
		//Copy the current Snake skins
		SnakeSkins[] snakeSkins = snakeHolder.GetComponent<SnakeSkinSelector>().snakeSkins;

		//Set the initial values to 0
		chanceToAddAPoint = 0;
		chanceToAddALevel = 0;

		//Loop through the snakeSkins for checking all values
		for(int i = 0; i < snakeSkins.Length; i++)
		{
			if(snakeSkins[i].unlocked == true)
			{
				chanceToAddAPoint += getPercentage(snakeSkins[i].addPointBase, snakeSkins[i].prestigeLvl);
				chanceToAddALevel += getPercentage(snakeSkins[i].addLevelBase, snakeSkins[i].prestigeLvl);
			}
		}
	}

	//Add tail to snake
	void addTail()
	{	
		// The check happens before adding, so the snake can grow to maximumTailLength + 1 entries,
		// and growth stops once the pool is empty.
		if(tailsToAdd > 0 && entireSnake.Length <= maximumTailLength && tailPool.Length > 0)
		{
			//Create a new array
			GameObject[] temp = new GameObject[entireSnake.Length+1];

			//Reassign player on index 0 
			if(entireSnake[0] != player)
			{
				entireSnake[0] = player;
			}

			//Get distance from the player and the end tail
			float distance = 0;

			//Copy the entireSnake array
			entireSnake.CopyTo(temp, 0);

			distance = player.transform.position.x - temp[entireSnake.Length-1].transform.position.x;

			//Create a position vector
			Vector2 pos = Vector2.zero; 

			//Get the starting position of the last tail
			if(distance > 0 || (entireSnake.Length == 1 && tapC.rotatedForward == true))
			{
				//Create the position of the new tail
				pos.x = temp[entireSnake.Length-1].transform.position.x - 10;
			}
			else if(distance < 0 || (entireSnake.Length == 1 && tapC.rotatedForward == false))
			{
				//Create the position of the new tail
				pos.x = temp[entireSnake.Length-1].transform.position.x + 10;
			}
 
			//Start of the tail
			startOfTail = temp[0];

			//Copy the Y position
			pos.y = temp[entireSnake.Length-1].transform.position.y;

			//Reiterate the tail
			temp[entireSnake.Length] = tailPool[tailPool.Length-1];

			//Assign a new position to the tail
			temp[entireSnake.Length].transform.position = pos;

			//Resize the tailpool to get rid of the last element - ie the tail we moved in the array
			System.Array.Resize( ref tailPool, tailPool.Length-1);

			//Enable the gameObject
			temp[entireSnake.Length].SetActive(true);

			//Set the parent to main gameobject so we dont create unnessary lag and positioning issues
			temp[entireSnake.Length].transform.parent = player.transform.parent.transform;

			//Copy the array over again
			entireSnake = temp;

			tailsToAdd--;
		}
	}

	public void spawnTailPool()
	{
		//Destroy the tails left in the last pool
		if(tailPool != null)
		{
			foreach(GameObject tail in tailPool)
			{
				Destroy(tail);
			}
		}

		//Set length of tail pool to max tail length
		tailPool = new GameObject[maximumTailLength];

		for(int i = 0; i < maximumTailLength; i++)
		{
			//Get position
			Vector2 pos = Vector2.zero;
			pos.x = -100;
			pos.y = -100;

			//Save prefab
			GameObject tail = tapC.snakeBody;

			//Instantiate the prefab
			tailPool[i] = (GameObject) Instantiate(tail, pos, Quaternion.identity);
		}
	}


	public void StartGame()
	{
		//Call the spawnTailPool function
		spawnTailPool();

		//Invoke function for adding a tail, once
		CancelInvoke("addTail");
		InvokeRepeating("addTail", 0f, 0.1f);

		//Set the prestige stats on the player's path
		getPrestigeValues();

		//Check for already unlocked skins
		SnakeSkins[] snakeSkins = snakeHolder.GetComponent<SnakeSkinSelector>().snakeSkins;
		SnakeSkins currSkin = snakeSkins[snakeHolder.GetComponent<SnakeSkinSelector>().currIndex];

		if(currSkin.available == true && currSkin.purchaseable == true && currSkin.unlocked == false)
		{
			// The IAPManager method name is built from the skin name, lowercased with spaces
			// removed; it must exist under exactly that name.
			IAPManager.Instance.Invoke("Buy" + currSkin.snakeName.ToLower().Replace(" ", string.Empty), 0f);
			return;
		}
		//if unlockable
		else if(currSkin.available == true && currSkin.unlockable == true && currSkin.unlocked == false)
		{
			return;
		}

		//Hide the background snakes
		GameObject[] background = GameObject.FindGameObjectsWithTag("Snake");
		foreach(GameObject obj in background)
		{
			if(obj.transform.parent == null)
			{
				obj.SetActive(false);
			}
		}

		//Reset the player
		player.transform.rotation = Quaternion.Euler(0, 0, 0);

		Vector3 pos = Vector3.zero;
		pos.x = 0;
		pos.y = 0;

		player.transform.position = pos;
		tapC.speed = 0;
		tapC.moveSpeed = 0;

		//Destroy all remaining tails
		for(int i = 1; i < snakeHolder.GetComponent<SnakeSkinSelector>().entireSnake.Length; i++) 
		{
			Destroy(snakeHolder.GetComponent<SnakeSkinSelector>().entireSnake[i]);
		}

		// The player's physics stays off while the countdown runs.
		player.GetComponent<Rigidbody2D>().simulated = false;
		
		//Set the page to Countdown
		SetPageState(PageState.Countdown);
		
		//Call the GameStarting event
		GameStarting();

		grassP.Configure();
		bushP.Configure();

		//Switch back to game layer
		player.GetComponent<SpriteRenderer>().sortingLayerName = "Game";

	}
	
	void Start ()
	{

	}
	
	void Update ()
	{
		if(player != snakeHolder.GetComponent<SnakeSkinSelector>().currSnake.transform.GetChild(0).gameObject)
		{
			player = snakeHolder.GetComponent<SnakeSkinSelector>().currSnake.transform.GetChild(0).gameObject;
			tapC = player.GetComponent<TapController>();

			//Yup i know this is bad, but when the player reloads the scene, it breaks
			if(entireSnake == null || entireSnake.Length <= 0)
			{
				entireSnake = new GameObject[1];
				entireSnake[0] = player;
			}
		}


		//Update level
		if(levelIncreased == true && tapC.rotatedForward == tapC.playerMovingForward)
		{
			if(UnityEngine.Random.Range(0,100) < chanceToAddALevel)
			{
				level ++;
			}

			level++;
			levelText.text = level.ToString();
			levelIncreased = false;
		}
	}
}
