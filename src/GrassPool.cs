/*
 * Keeps a row of grass tiles spaced 19.2 units apart and recycles them around the player. When the
 * player comes within 30 units of the tile at the end it is heading toward, the tile at the
 * opposite end is moved past it. Configure must run before the game starts so the array exists,
 * and Update only acts between the countdown finishing and game over being confirmed. The
 * direction toggles on each flip-zone event, and both countdown end and game over reset it to
 * forward. The array stays sorted by x, so index 0 is the leftmost tile and the last index is the
 * rightmost.
 */
using UnityEngine;

public class GrassPool : MonoBehaviour
{
    public GameObject grassPrefab;
    public GameObject player;
    bool gameStarted = false;
    public GameObject[] grass;
    public int grassPoolSize = 7;
    bool playerMovingForward = true;
    Vector2 objectPoolPosition = new Vector2(-1000, -1000);

    // Start is called before the first frame update
    void Start()
    {
    }

    void OnEnable()
    {
        CountdownText.OnCountdownFinished += OnCountdownFinished;
        GameManager.OnGameOverConfirmed += OnGameOverConfirmed;
        TapController.OnNewGrass += OnNewGrass;
        TapController.OnFlipZone += OnFlipZone;

    }

    void OnDisable()
    {
        CountdownText.OnCountdownFinished -= OnCountdownFinished;
        GameManager.OnGameOverConfirmed -= OnGameOverConfirmed;
        TapController.OnNewGrass -= OnNewGrass;
        TapController.OnFlipZone -= OnFlipZone;

    }

    void OnGameOverConfirmed()
    {
        playerMovingForward = true;
        gameStarted = false;
    }

    void OnCountdownFinished()
    {
        playerMovingForward = true;
        gameStarted = true;
    }

    public void Dispose()
    {
        if (grass != null && grass.Length > 0)
        {
            for (int i = 0; i < grass.Length; i++)
                GameObject.Destroy(grass[i]);
        }
    }

    public void  Configure()
    {
         // Dispose destroys whatever tiles this array holds at the time it is called.
         grass = new GameObject[grassPoolSize];
        for (int i = 0; i < grassPoolSize; i++)
        {
            Vector2 pos = objectPoolPosition;
            // With grassPoolSize 7, x runs from 19.2*(-4)+20 = -56.8 up to 19.2*2+20 = 58.4 in
            // steps of 19.2; both coordinates of objectPoolPosition are overwritten.
            pos.x = 19.2f * (i-4) +20f;
            pos.y = -4.6f;
            grass[i] = (GameObject)Instantiate(grassPrefab, pos, Quaternion.identity);
        }
    }

    void OnFlipZone()
    {
        // A toggle, so two flip-zone events in a row restore the original direction.
        playerMovingForward = !playerMovingForward;
    }

    float GetDistanceToFirstGrass()
    {
        // Vector3.Distance includes the y gap, because the tiles sit at y -4.6 while the player
        // may be elsewhere.
        return Vector3.Distance(grass[0].transform.position, player.transform.position);
    }

    float GetDistanceToLastGrass()
    {
        return Vector3.Distance(grass[grass.Length-1].transform.position, player.transform.position);
    }

    void OnNewGrass()
    {
    }

    void MoveGrass()
    {
        Vector2 pos = Vector2.zero;
        pos.y = -4.6f;
        if (playerMovingForward)
        {
            GameObject go = grass[0];
            // Computed before the shift, from the current rightmost tile; tiles at 0, 19.2 and
            // 38.4 send the first tile to 57.6.
            pos.x = 19.2f + grass[grass.Length - 1].transform.position.x;
            // Shifts every reference one slot left; Array.Copy handles the overlapping range, and
            // the old first tile was saved in go beforehand.
            System.Array.Copy(grass, 1, grass, 0, grass.Length - 1);
            go.transform.position = pos;
            grass[grass.Length - 1] = go;
        }
        else
        {
            GameObject go = grass[grass.Length - 1];
            pos.x = grass[0].transform.position.x - 19.2f;
            // Shifts references one slot right, freeing index 0 for the old last tile, which goes
            // 19.2 left of the old first.
            System.Array.Copy(grass, 0, grass, 1, grass.Length - 1);
            go.transform.position = pos;
            grass[0] = go;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (gameStarted)
        {

            if (playerMovingForward)
            {
                float dif = GetDistanceToLastGrass();
                // Only one tile moves per frame, so if the player is still within 30 units, the
                // next frame moves another.
                if (dif < 30)
                {
                    MoveGrass();
                }
            }
            if (!playerMovingForward)
            {
                float dif = GetDistanceToFirstGrass();
                if (dif < 30)
                {
                    MoveGrass();
                }
            }
        }
    }
}
