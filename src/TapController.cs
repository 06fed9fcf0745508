/*
 * Flies a 2D player sprite by writing its transform position every frame from two values:
 * horizontal moveSpeed and vertical speed. Until a game starts, it flies a demo zigzag between
 * random heights. In play, holding the primary mouse button climbs, releasing falls, and flip
 * zones reverse the horizontal direction and mirror the sprite. Tagged trigger contacts raise
 * static events for other scripts. Start caches the Rigidbody2D that OnGameStarted uses, so Start
 * must run before that event arrives.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class TapController : MonoBehaviour
{
    public Sprite scoreImage;

    public float headSpaceFromTail;
    public float spaceBetweenTails;

    /// <summary>
    /// The events are static, so listeners subscribe on the class rather than on a player instance.
    /// </summary>
    public delegate void PlayerDelegate();
    public static event PlayerDelegate OnPlayerDied;
    public static event PlayerDelegate OnPlayerScored;
    public static event PlayerDelegate OnFlipZone;
    public static event PlayerDelegate OnNewGrass;
    public static event PlayerDelegate OnTailHit;

    public GameObject snakeBody;

    public Collider2D tailHit;

    public float moveSpeed;

    public float speed;
    public float maxSpeed;
    public float maxMoveSpeed;
    public float acceleration;

    public float tiltSmooth;
    public float yVel;

    public AudioSource scoreAudio;
    public AudioSource deadAudio;

    /// <summary>
    /// While false, Update runs the demo flight in startMenuMove.
    /// </summary>
    private bool gameStarting;
    /// <summary>
    /// Demo height target; it starts at 0 and is re-rolled each time the sprite crosses it.
    /// </summary>
    private float startMenuYTarg;
    private Rigidbody2D rigidbody;
    private Quaternion downRotation;
    private Quaternion upRotation;
    private GameManager game;

    public bool playerAlive = true;
    public bool rotatedForward = true;
    public bool playerMovingForward = true;

    void Start () {
        rigidbody = GetComponent<Rigidbody2D>();

        downRotation = Quaternion.Euler(0,0,-45);
        upRotation = Quaternion.Euler(0,0,45);

        game = GameManager.Instance;
        // Physics stays off until OnGameStarted, and movement comes only from transform writes.
        rigidbody.simulated = false;
    }

	void OnEnable()
	{
		GameManager.OnGameStarted += OnGameStarted;
		GameManager.OnGameOverConfirmed += OnGameOverConfirmed;
		GameManager.GameStarting += GameManager_GameStarting;
	}

	void GameManager_GameStarting()
	{
        gameStarting = true;
    }

	void OnDisable()
	{
		GameManager.OnGameStarted -= OnGameStarted;
		GameManager.OnGameOverConfirmed -= OnGameOverConfirmed;
		GameManager.GameStarting -= GameManager_GameStarting;
	}

	void OnGameStarted()
	{
        rigidbody.velocity = Vector3.zero;
        // With zero gravity, vertical motion comes only from speed in Update; enabling simulation
        // lets the trigger callbacks fire.
        rigidbody.gravityScale = 0f;
        rigidbody.simulated = true;
        gameStarting = true;
    }

    void OnGameOverConfirmed()
	{
        // Sets gameStarting back to false, so the demo flight resumes before the next round.
        playerAlive = true;
        gameStarting = false;
        transform.rotation = Quaternion.identity;
	}

    float getStartMenuTargetYPos()
    {
        // New target lies between the current target and 2, so it is at or above the point just
        // reached.
        return Random.Range(startMenuYTarg, 2);
    }

    float getStartMenuTargetYNeg()
    {
        return Random.Range(-2f, startMenuYTarg);
    }

    void startMenuMove()
    {
        // Sets the ease-in time: with maxMoveSpeed 5, accEst is 4, and at 60 fps each frame closes
        // about 0.4% of the gap to maxMoveSpeed. A negative maxMoveSpeed falls back to 1. A zero
        // value gives float infinity, so the lerp factor is 0 and moveSpeed holds.
        float accEst = 20f / maxMoveSpeed;

        if (accEst <= 0)
        {
            accEst = 1;
        }

        moveSpeed = Mathf.Lerp(moveSpeed, maxMoveSpeed, Time.smoothDeltaTime / accEst);

        if (moveSpeed > maxMoveSpeed)
        {
            moveSpeed = maxMoveSpeed;
        }

        // Below the target it climbs, otherwise it dives. Crossing the target picks a new one on
        // the other side, which makes the zigzag.
        if (transform.position.y < startMenuYTarg)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, upRotation, tiltSmooth * Time.smoothDeltaTime * 1.5f);

            if (speed < maxSpeed)
            {
                speed += acceleration * Time.smoothDeltaTime;

                if (speed > maxSpeed)
                {
                    speed = maxSpeed;
                }
            }

            Vector3 updatedPos = transform.position;
            updatedPos.x = transform.position.x + moveSpeed * Time.smoothDeltaTime;
            updatedPos.y = transform.position.y + speed * Time.smoothDeltaTime;

            transform.position = updatedPos;

            if (transform.position.y >= startMenuYTarg)
            {
                // The new target lies at or below the position just reached, so the next frame
                // takes the diving branch.
                startMenuYTarg = getStartMenuTargetYNeg();
            }

        }
        else
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, downRotation, tiltSmooth * Time.smoothDeltaTime);

            if (speed > maxSpeed * -1)
            {
                speed -= acceleration * Time.smoothDeltaTime;
            }

            if (speed < maxSpeed * -1)
            {
                speed = maxSpeed * -1;
            }

            Vector3 updatedPos = transform.position;
            updatedPos.x = transform.position.x + moveSpeed * Time.smoothDeltaTime;
            updatedPos.y = transform.position.y + speed * Time.smoothDeltaTime;

            transform.position = updatedPos;

            if (transform.position.y <= startMenuYTarg)
            {
                startMenuYTarg = getStartMenuTargetYPos();
            }
        }
    }

    void Update () {

        // There is no return here, so the game-over check below still runs after the demo step.
        if(gameStarting == false)
        {
            startMenuMove();
        }

        // While the game is over, input and steering are skipped; only the demo step above can
        // move the sprite.
        if (game.GameOver == true)
        {
            return;
        }

        if (playerMovingForward == true && moveSpeed < maxMoveSpeed)
        {
            // The sprite is unmirrored only once moveSpeed has actually crossed above zero, not at
            // the moment of the flip.
            if(moveSpeed > 0 && rotatedForward == false)
            {
                rotatedForward = true;
                transform.localScale = new Vector3(1, 1, 1);
            }

            float accEst = 20f / maxMoveSpeed;

            if (accEst <= 0)
            {
                accEst = 1;
            }

            moveSpeed = Mathf.Lerp(moveSpeed, maxMoveSpeed, Time.smoothDeltaTime / accEst);

            if (moveSpeed > maxMoveSpeed)
            {
                moveSpeed = maxMoveSpeed;
            }
        }

        if (playerMovingForward == false && moveSpeed > -1 * maxMoveSpeed)
        {
            // Mirrors the sprite on x once the reversal has carried moveSpeed below zero.
            if (moveSpeed < 0 && rotatedForward == true)
            {
                transform.localScale = new Vector3(-1, 1, 1);
                rotatedForward = false;
            }

            float accEst = 20f / maxMoveSpeed;

            if (accEst <= 0)
            {
                accEst = 1;
            }

            moveSpeed = Mathf.Lerp(moveSpeed, -1 * maxMoveSpeed, Time.smoothDeltaTime / accEst);

            if (moveSpeed < -1 * maxMoveSpeed)
            {
                moveSpeed = -1 * maxMoveSpeed;
            }
        }

        if (Input.GetMouseButton(0))
        {
            // The tilt target swaps with facing because the sprite is mirrored when moving
            // backward.
            if(rotatedForward)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, upRotation, tiltSmooth * Time.smoothDeltaTime * 1.5f);
            }
            else if(rotatedForward == false)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, downRotation, tiltSmooth * Time.smoothDeltaTime * 1.5f);
            }

            // With acceleration 10 at 0.02 s per frame, speed rises by 0.2 per frame until it is
            // clamped at maxSpeed.
            if (speed < maxSpeed)
            {
                speed += acceleration * Time.smoothDeltaTime;

                if (speed > maxSpeed)
                {
                    speed = maxSpeed;
                }
            }
        }
        else
        {
            if(rotatedForward)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, downRotation, tiltSmooth * Time.smoothDeltaTime);
            }
            else if(rotatedForward == false)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, upRotation, tiltSmooth * Time.smoothDeltaTime);
            }

            // On release, speed falls by the same step until it is clamped at -maxSpeed.
            if (speed > maxSpeed * -1)
            {
                speed -= acceleration * Time.smoothDeltaTime;
            }

            if (speed < maxSpeed * -1)
            {
                speed = maxSpeed * -1;
            }
        }

        // Assigning to a Vector2 drops z, so the position written back always has z set to 0.
        Vector2 updatedPos = transform.position;
        updatedPos.x = transform.position.x + moveSpeed * Time.smoothDeltaTime;
        updatedPos.y = transform.position.y + speed * Time.smoothDeltaTime;

        transform.position = updatedPos;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // Each tag check is independent, so one collider can match only its own tag's branch.
        if (col.gameObject.tag == "ScoreZone")
        {
            OnPlayerScored();
            scoreAudio.Play();
        }
        if (col.gameObject.tag == "TailZone")
        {
            // The collider is stored before the event is raised, so listeners can read which tail
            // was hit.
            tailHit = col;
            OnTailHit();
        }
        if (col.gameObject.tag == "FlipZone")
        {
            // Disables the flip collider so a single zone toggles direction only once.
            col.enabled = false;

            if (playerMovingForward == true)
            {
                playerMovingForward = false;
            }
            else if (playerMovingForward == false)
            {
                playerMovingForward = true;
            }

            OnFlipZone();
        }
        if(col.gameObject.tag == "NewGrass")
        {
            OnNewGrass();
        }
        if (col.gameObject.tag == "DeadZone")
        {
            deadAudio.Play();
            playerAlive = false;
            // Turning simulation off stops further trigger contacts after death.
            rigidbody.simulated = false;
            OnPlayerDied(); //event sent to gameManager
        }
    }

}
