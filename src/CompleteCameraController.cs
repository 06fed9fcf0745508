using UnityEngine;

/// <summary>
/// Follows the player on X only, leading it by an offset that slides between -1 and 1 after each
/// flip.
/// </summary>
public class CompleteCameraController : MonoBehaviour
{
	public GameObject playerHolder;
	private bool playerMovingForward = true;
	private GameObject player;
	public float offset = -1f;
	private bool cameraCorrecting;

	//Keep two variables referring to the target aspect ratio and the current 
	public Vector2 targetAspectRatio;
	private float t, targetAspect;

	void Start() 
	{

	}

	void OnEnable()
	{
		//Subscribe to events
		GameManager.OnGameOverConfirmed += OnGameOverConfirmed;
		TapController.OnFlipZone += OnFlipZone;
		GameManager.GameStarting += GameStarting;
		TapController.OnPlayerDied += OnPlayerDied;
	}

	void OnDisable()
	{
		//Unsubscribe from events
		GameManager.OnGameOverConfirmed -= OnGameOverConfirmed;
		TapController.OnFlipZone -= OnFlipZone;
		GameManager.GameStarting -= GameStarting;
		TapController.OnPlayerDied -= OnPlayerDied;
	}

	void OnPlayerDied()
	{
	}

	void OnGameOverConfirmed()
	{
		offset = -1f;
		t = 0f;

		cameraCorrecting = false;
		playerMovingForward = true;

		Vector3 pos = Vector3.zero;
		transform.position = pos; 
	}

	void GameStarting()
	{
		t = 0;
		playerMovingForward = true;
		offset = 1f; 
	}

	void OnFlipZone()
	{
		//Switch direction
		playerMovingForward = !playerMovingForward;

		//Start a camera correction
		cameraCorrecting = true;
	}
	
	void Update () 
	{
		// The player object is re-read every frame because the skin selector can swap the current
		// snake.
		if(player != playerHolder.GetComponent<SnakeSkinSelector>().currSnake.transform.GetChild(0).gameObject)
		{
			player = playerHolder.GetComponent<SnakeSkinSelector>().currSnake.transform.GetChild(0).gameObject;
		}
	}

	void LateUpdate()
	{
		//Set the target aspect we want to compare
		targetAspect = targetAspectRatio.x / targetAspectRatio.y;

		Vector3  pos = Vector3.zero; 

		//Always keep the Y position at 0
		pos.y = 0;

		/* Create some smooth transitions on the offset, to add a little bit of animation,
		     to the camera movements */

		//Player is moving right and flip was executed
		if(playerMovingForward == true && cameraCorrecting == true)
		{
			// At 0.4 per second, t goes from 0 to 1 in about 2.5 seconds, so the swing from one
			// side to the other takes that long.
			t += 0.4f * Time.smoothDeltaTime;
			offset = Mathf.Lerp(-1f, 1f, t);

			if(offset > 0.99f)
			{
				offset=1f;
				t=0f;
				cameraCorrecting = false;
			}
		}

		//Player is moving left and flip was executed
		if(playerMovingForward == false && cameraCorrecting == true)
		{
			t += 0.4f * Time.smoothDeltaTime;
			offset = Mathf.Lerp(1f, -1f, t);

			if(offset < -0.99f)
			{
				offset=-1f;
				t=0f;
				cameraCorrecting = false;
			}
		}

		//Keep the same position as the player on the X axis
		pos.x = player.transform.position.x + (offset * Camera.main.aspect / targetAspect);
		transform.position = pos; 
	}
}
