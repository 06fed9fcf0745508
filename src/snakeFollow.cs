/*
 * Moves one tail segment toward the sibling just before it, with child 0 of the shared parent
 * acting as the head that carries the TapController. Each frame it takes its target from its
 * current sibling index, offsets the target position behind the head's facing by
 * spaceBetweenTails, adds headSpaceFromTail for the segment right after the head, and eases x and
 * y toward that point at rates that grow with moveSpeed. The collider is on only while the segment
 * is within 5 units of the head and the player is alive. After OnPlayerDied the segment stops
 * updating and moves to the "Game" sorting layer.
 */
using UnityEngine;

public class snakeFollow : MonoBehaviour
{
    public GameObject parentObject;
    GameObject targetObject;
    GameObject player;
    public GameObject targetO;
    PolygonCollider2D thisCollider;
    Animator thisAnimator;
    SpriteRenderer thisSpriteR;
    TapController tapController;
    int index;
    Vector3 tailScaleForward;
    Vector3 tailScaleBackward;
    Vector3 targetPosition;
    public float smoothing = 0.001f;
    bool playerAlive = true;

    // Start is called before the first frame update
    void Start()
    {
        player = transform.parent.GetChild(0).gameObject;
        tapController = player.GetComponent<TapController>();
        index = transform.GetSiblingIndex();
        parentObject = transform.parent.gameObject;
        player = parentObject.transform.GetChild(0).gameObject;
        // Index minus one requires this segment not to be the parent's first child.
        targetObject = parentObject.transform.GetChild(index-1).gameObject;
        targetO = targetObject;
        thisCollider = gameObject.GetComponent<PolygonCollider2D>();
        // Starts with the collider off; Update turns it on only near the head.
        if(thisCollider)thisCollider.enabled = false;
        tailScaleForward = new Vector3(1,1,1);
        tailScaleBackward = new Vector3(-1, 1, 1);
        thisAnimator = gameObject.GetComponent<Animator>();
        if (thisAnimator) thisAnimator.enabled = true;
        thisSpriteR = gameObject.GetComponent<SpriteRenderer>();
    }
    void OnEnable()
    {
        TapController.OnPlayerDied += OnPlayerDied;
    }

    void OnDisable()
    {
        TapController.OnPlayerDied -= OnPlayerDied;
    }

    void OnPlayerDied()
    {
        playerAlive = false;
        if (thisAnimator) thisAnimator.enabled = false;
        thisSpriteR.sortingLayerName = "Game";
    }


    float GetDistanceToPlayer()
    {
        Vector3 dif = player.transform.position - transform.position;
        // Depth is ignored, so the per-segment z offset set in Update does not affect the 5-unit
        // check.
        dif.z = 0;
        return dif.magnitude;
    }

    // Update is called once per frame
        

    void Update()
    {
        if (!playerAlive) return;
        // Re-read every frame, so reordering siblings changes which object this segment follows.
        index = transform.GetSiblingIndex();
        targetObject = parentObject.transform.GetChild(index - 1).gameObject;
        targetO = targetObject;
        if (GetDistanceToPlayer() <= 5)
        { 
            if (thisCollider && tapController.playerAlive) thisCollider.enabled = true;
        }else
        {
            if(thisCollider)thisCollider.enabled = false;
        }
        
        if (tapController.rotatedForward)
        {
            transform.localScale = tailScaleForward;
            // Facing forward puts the target behind the leader on the left: a leader at x 10 with
            // spaceBetweenTails 2 gives a target at 8, while facing backward gives 12.
            targetPosition = new Vector3(targetObject.transform.position.x - tapController.spaceBetweenTails, targetObject.transform.position.y, transform.position.z);
            if (index == 1)
            {
                targetPosition.x -= tapController.headSpaceFromTail;
            }
            
        }else if(!tapController.rotatedForward)
        {
            transform.localScale = tailScaleBackward;
            targetPosition = new Vector3(targetObject.transform.position.x + tapController.spaceBetweenTails, targetObject.transform.position.y, transform.position.z);
            if (index == 1)
            {
                targetPosition.x += tapController.headSpaceFromTail;
            }
        }
        // One unit deeper than its leader, so each segment draws behind the one before it.
        targetPosition.z = targetObject.transform.position.z + 1;

        // With moveSpeed 4, the x rate is 0.5*4^1.25 ≈ 2.83 and the y rate is 2; each is
        // multiplied by smoothDeltaTime, and Lerp clamps the result to 1.
        float movementspace = 0.5f * Mathf.Pow(Mathf.Abs(tapController.moveSpeed), 1.25f);
        float secondMovementSpace = 0.5f * Mathf.Abs(tapController.moveSpeed);
        Vector3 updatedPos = transform.position;
        updatedPos.x = Mathf.Lerp(transform.position.x, targetPosition.x, movementspace * Time.smoothDeltaTime);

        updatedPos.y = Mathf.Lerp(transform.position.y, targetPosition.y, secondMovementSpace * Time.smoothDeltaTime);
        // A factor of 1 snaps z straight to the target.
        updatedPos.z = Mathf.Lerp(transform.position.z, targetPosition.z, 1);
        transform.position = updatedPos;
        // With the default smoothing of 0.001, the rotation follows the leader's only very slowly.
        transform.rotation = Quaternion.Lerp(transform.rotation, targetObject.transform.rotation, smoothing * Time.smoothDeltaTime);
    }
}
