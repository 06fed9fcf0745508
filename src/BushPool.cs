using UnityEngine;

/// <summary>
/// Keeps a fixed ring of bushes spaced 10 units apart on X and recycles the one furthest behind the
/// player to the front, so no bushes are created or destroyed during a run.
/// </summary>
public class BushPool : MonoBehaviour
{
	public GameObject player;
	public GameObject bushPrefab;
	public GameObject patchPrefab;
	public int bushPoolSize = 7;
	private bool gameStarted, patchSpawned;
	private bool playerMovingForward = true;

	//The vector of the object pool.
	private Vector2 objectPoolPosition = new Vector2(-1000, -1000);

	private GameObject[] bushes;
	private GameObject flipPatch;

	void Start()
	{

	}
	
	public void Configure()
	{

		//Set the appropriate apple texture
		if( player.GetComponent<TapController>().scoreImage)
		{
			// This edits the prefab asset itself, so every bush cloned afterwards carries the
			// skin's apple sprite; it must run before the Instantiate calls below.
			bushPrefab.gameObject.GetComponentInChildren<Transform>().Find("apple").GetComponent<SpriteRenderer>().sprite = player.GetComponent<TapController>().scoreImage;
		}

		//Create our bush array to avoid garbage
		bushes = new GameObject[bushPoolSize];

		//Create and position our bushes
		for(int i = 0; i < bushPoolSize; i++)
		{
			//Copy our Pool Position, so we do not alter the static value
			Vector2 pos = objectPoolPosition;

			//Modify from index 3 on, so as to not cover the player when starting
			if(i >= 3)
			{
				// Bushes 3 and up start at x = 20, 30, 40 and so on; for example, i = 3 gives x =
				// 20. Bushes 0 to 2 stay parked in the pool.
				pos.x = 10*i - 10;
				pos.y = Random.Range(2.5f, -2.5f);
				bushes[i] = (GameObject)Instantiate(bushPrefab, pos, Quaternion.identity); 
			}
			else
			{
				//Keep the bush in the object pool
				bushes[i] = (GameObject)Instantiate(bushPrefab, objectPoolPosition, Quaternion.identity); 
			}
		}

		//Create the flip patch in the object pool
		flipPatch = (GameObject)Instantiate(patchPrefab, objectPoolPosition, Quaternion.identity);
	}

	/// <summary>
	/// Does nothing when Configure has never run, because bushes is still null then.
	/// </summary>
	public void Dispose()
	{
		if (bushes!=null && bushes.Length>0){
			for (int i=0 ; 	i < bushes.Length; i++) {
				Destroy(bushes[i]);
			}

			Destroy(flipPatch);
		}
	}

	void OnEnable()
	{
		//Subscribe to events
		CountdownText.OnCountdownFinished += OnCountdownFinished;
		GameManager.OnGameOverConfirmed += OnGameOverConfirmed;
		TapController.OnPlayerScored += OnPlayerScored;
		TapController.OnFlipZone += OnFlipZone;
	}

	void OnDisable()
	{
		//Unsubscribe from events
		CountdownText.OnCountdownFinished -= OnCountdownFinished;
		GameManager.OnGameOverConfirmed -= OnGameOverConfirmed;
		TapController.OnPlayerScored -= OnPlayerScored;
		TapController.OnFlipZone -= OnFlipZone;
	}

	void OnGameOverConfirmed()
	{
		patchSpawned = false;
		playerMovingForward = true;
		gameStarted = false;
	}
	
	void OnCountdownFinished()
	{
		playerMovingForward = true;
		gameStarted = true;
	}
	
	void OnFlipZone()
	{
		// The flip only changes which end of the ring gets recycled; the bush array order itself
		// stays the same.
		playerMovingForward = !playerMovingForward;
		patchSpawned = false;
	}
	
	void OnPlayerScored()
	{
		//Move the last bush to the front
		MoveBush();
	}

	private float GetDistanceToLastBush()
	{
		return Vector3.Distance(bushes[bushes.Length-1].transform.position, player.transform.position);
	}

	private float GetDistanceToFirstBush()
	{
		return Vector3.Distance(bushes[0].transform.position, player.transform.position);
	}

	/// <summary>
	/// Called once per score; recycles a bush and, at random, places the flip patch in the gap. The
	/// chance is 1 in (4 + level): at level 1, Random.Range(1,6) returns 1 with a one-in-five
	/// chance.
	/// </summary>
	private void MoveBush()
	{
		//Get the current bushes in front and at back
		GameObject firstBush = bushes[0];
		GameObject lastBush = bushes[bushes.Length-1];
		
		Vector2 pos = Vector2.zero;

		//Check if we've hit a "hole" in the bushes
		if(Random.Range(1,5 + GameManager.Instance.level) == 1 && patchSpawned == false)
		{
			//Enable the box collider
			flipPatch.transform.Find("FlipZone").GetComponent<BoxCollider2D>().enabled = true;
				
			// Only one flip patch exists, so it is not placed again until the next flip clears
			// this flag.
			patchSpawned = true;

			//The player is moving forward
			if(playerMovingForward)
			{
				//Set the flip zone just in front of the last bush
				pos.x = 10 + bushes[bushes.Length-1].transform.position.x;
				// Forward: the patch sits 10 past the last bush and the recycled bush 10 beyond
				// that, leaving a 20-unit gap around the patch.
				pos.y = 0;
				
				//Set the bush after the flip zone
				Vector2 bushPos = Vector2.zero;
				bushPos.x = pos.x + 10;
				bushPos.y = Random.Range(2.5f, -2.5f);
				
				//Set the flip zone position
				flipPatch.transform.position = pos;
				
				//Relocate the starting bush to the end of the array
				System.Array.Copy(bushes,1,bushes,0, bushes.Length-1);
				
				//Insert the bush after the flip zone
				firstBush.transform.position = bushPos;
				// Array.Copy shifted every entry down by one, so the last slot must be refilled
				// with the bush saved before the copy.
				bushes[bushes.Length-1] = firstBush;
			}
			//The player is moving backward
			else
			{
				//Set the flip zone just behind the first bush
				pos.x = bushes[0].transform.position.x - 10;
				// Backward mirrors the forward case: the patch goes 10 before the first bush and
				// the recycled bush 10 before the patch.
				pos.y = 0;
				
				//Position the bush behind the flip zone
				Vector2 bushPos = Vector2.zero;
				bushPos.x = pos.x - 10;
				bushPos.y = Random.Range(2.5f, -2.5f);
				
				//Use the same flip zone
				flipPatch.transform.position = pos;	

				//Relocate the end bush to the start of the array
				System.Array.Copy(bushes,0,bushes,1, bushes.Length-1);
				
				//Insert the bush after the flip zone
				lastBush.transform.position = bushPos;
				// Array.Copy with overlapping ranges behaves as if it copied through a temporary
				// buffer, so shifting up by one is correct here; slot 0 still holds a duplicate
				// until this line replaces it.
				bushes[0] = lastBush;
			}
		}
		else
		{
			//The player is moving forward
			if(playerMovingForward)
			{
				//Position the new bush after the last bush
				pos.x = 10 + bushes[bushes.Length-1].transform.position.x;
				pos.y = Random.Range(2.5f, -2.5f);
				
				//Relocate the starting position to the end position of the array
				System.Array.Copy(bushes,1,bushes,0,bushes.Length-1);
				
				//Position the first bush in the array and insert it at the end
				firstBush.transform.position = pos;
				bushes[bushes.Length-1] = firstBush;
			}
			//The player is moving backward
			else
			{
				//Position the new bush before the first bush
				pos.x = bushes[0].transform.position.x - 10;
				pos.y = Random.Range(2.5f, -2.5f);

				//Relocate the end position to the start position of the array
				System.Array.Copy(bushes, 0, bushes, 1, bushes.Length-1);

				//Position the end bush in the array and insert it at the start
				lastBush.transform.position = pos;
				bushes[0] = lastBush;
			}
		}
	}	

	/// <summary>
	/// Same recycling as the plain branch of MoveBush, but it never places a flip patch. Update
	/// calls it to keep bushes ahead of the player.
	/// </summary>
	private void MoveBushOnly()
	{
		//Get the current bushes in front and at back
		GameObject firstBush = bushes[0];
		GameObject lastBush = bushes[bushes.Length-1];
		
		Vector2 pos = Vector2.zero;
		if(playerMovingForward)
		{
			//Position the new bush after the last bush
			pos.x = 10 + bushes[bushes.Length-1].transform.position.x;
			pos.y = Random.Range(2.5f, -2.5f);
			
			//Relocate the starting position to the end position of the array
			System.Array.Copy(bushes,1,bushes,0,bushes.Length-1);
			
			//Position the first bush in the array and insert it at the end
			firstBush.transform.position = pos;
			bushes[bushes.Length-1] = firstBush;
		}
		//The player is moving backward
		else
		{
			//Position the new bush before the first bush
			pos.x = bushes[0].transform.position.x - 10;
			pos.y = Random.Range(2.5f, -2.5f);
			
			//Relocate the end position to the start position of the array
			System.Array.Copy(bushes, 0, bushes, 1, bushes.Length-1);
			
			//Position the end bush in the array and insert it at the start
			lastBush.transform.position = pos;
			bushes[0] = lastBush;
		}
	}			
	
	void Update()
	{
		if(gameStarted)
		{
			float distance;
			if(playerMovingForward)
			{
				//Check the distance between the player and the bushes
				distance = GetDistanceToLastBush();
				// When the leading bush is within 30 units, one bush is recycled per frame until
				// the lead is 30 or more units away again.
				if(distance < 30)
				{
					MoveBushOnly();
				}
			}

			if(!playerMovingForward)
			{
				//Check the distance between the player and the bushes
				distance = GetDistanceToFirstBush();
				if(distance < 30)
				{
					MoveBushOnly();
				}
			}
		}
	}
}
