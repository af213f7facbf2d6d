/*
 * Drives the queen coin, which reports stages like a regular coin but scores nothing by itself
 * when pocketed. Dropping into a pocket reports stage 2, plays the hole clip, parks the queen on
 * the pocket and tells the manager through QueenInHole. After 0.75 seconds it glides to a spot
 * beside the current player's baseline. The manager later calls either ReturnQueen, which sends it
 * back into play at the board centre, or MoveScore, which scores 50 and sends it to the score
 * tray. Each of the three glides runs from Update while its own flag is set.
 */
using UnityEngine;

public class QueenCoinScript : MonoBehaviour
{
    private Rigidbody2D myBody;
    private Collider2D myCollider;
    private GameManager manager;
    private AudioSource audio;

    [SerializeField]
    private AudioClip edgeClip;
    [SerializeField]
    private AudioClip coinClip;
    [SerializeField]
    private AudioClip holeClip;
    /// <summary>
    /// Slot of the queen in the manager's coinCondition list.
    /// </summary>
    [SerializeField]
    private int coinNumber;

    private bool hitTheHole;
    private bool moveToScore;
    private bool moveToReset;
    private bool moveToCenter;

    private StrickerScript strick;

    private int stage;

    // Start is called before the first frame update
    void Start()
    {
        myBody = GetComponent<Rigidbody2D>();
        myCollider = GetComponent<Collider2D>();
        manager = GameObject.Find("GameManager").GetComponent<GameManager>();
        strick = GameObject.Find("striker").GetComponent<StrickerScript>();
        audio = GetComponent<AudioSource>();
        hitTheHole = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (moveToScore)
        {
            MoveToScore();
        }

        if (moveToCenter)
        {
            MoveToCenter();
        }

        if (moveToReset)
        {
            ReturnQueenPosition();
        }


        // Unlike the regular coin there is no 0.1 speed cutoff here, so only an exactly zero
        // velocity counts as at rest.
        if (stage != 2)
        {
            if (myBody.velocity == Vector2.zero)
            {
                if (stage != 0)
                {
                    stage = 0;
                    manager.CoinState(coinNumber, stage);
                }

            }
            else
            {
                if (stage != 1)
                {
                    stage = 1;
                    manager.CoinState(coinNumber, stage);
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        switch (collision.tag)
        {
            case "hole":
                if (!hitTheHole)
                {
                    // hitTheHole stays set until ReturnQueen clears it, so the queen can be
                    // pocketed again only after being returned.
                    hitTheHole = true;
                    stage = 2;
                    manager.CoinState(coinNumber, stage);
                    PlaySound(holeClip);

                    ShowCoinInHole(collision.name);

                    // QueenInHole runs after stage 2 is reported, and unlike a regular coin no
                    // points are given yet.
                    manager.QueenInHole();

                    myCollider.enabled = false;
                    // The glide starts after 0.75 seconds, leaving the queen visible in the pocket
                    // first.
                    Invoke("DestoryTheObject", 0.75f);

                }
                break;
            case "Stricker":
                if (!strick.moveToNext)
                {
                    PlaySound(coinClip);
                }
                break;
            case "boader":
                PlaySound(edgeClip);
                break;
        }
    }

    private void ShowCoinInHole(string name)
    {
        myBody.velocity = Vector3.zero;

        switch (name)
        {
            case "Corner1":
                this.transform.position = new Vector3(2.33f, 2.33f, 0f);
                break;
            case "Corner2":
                this.transform.position = new Vector3(-2.33f, 2.33f, 0f);
                break;
            case "Corner3":
                this.transform.position = new Vector3(-2.33f, -2.33f, 0f);
                break;
            case "Corner4":
                this.transform.position = new Vector3(2.33f, -2.33f, 0f);
                break;
        }
    }

    void DestoryTheObject()
    {
        moveToCenter = true;
    }

    void PlaySound(AudioClip clip)
    {
        audio.PlayOneShot(clip);
    }

    void StopSound()
    {
        audio.Stop();
    }

    public void MoveToCenter()
    {
        Vector3 target;

        // The waiting spot is (0, -3) for the first player and (0, 3) for the second, chosen by
        // the turn at the time of the glide.
        if (strick.isFirstPlayer)
        {
            target = new Vector3(0, -3f, 0f);
        }
        else
        {
            target = new Vector3(0, 3f, 0f);
        }

        float distance = Vector3.Distance(transform.position, target);
        float moveSpeed = 9f;

        if (distance > 0.1)
        {
            Vector3 directrion = target - transform.position;
            directrion.Normalize();
            transform.Translate(directrion.x * moveSpeed * Time.deltaTime, directrion.y * moveSpeed * Time.deltaTime, 0f, Space.World);

        }
        else if (moveToCenter)
        {
            // The collider returns on arrival, but hitTheHole is still set, so pocket triggers are
            // ignored until ReturnQueen.
            myCollider.enabled = true;
            transform.position = target;
            moveToCenter = false;
        }
    }


    /// <summary>
    /// Stage 0 is reported at once, so game over can't trigger while the queen is back in play.
    /// Clearing hitTheHole lets a later pocket count again.
    /// </summary>
    public void ReturnQueen()
    {
        stage = 0;
        manager.CoinState(coinNumber, stage);
        hitTheHole = false;
        moveToReset = true;
    }

    public void ReturnQueenPosition()
    {
        Debug.Log("Return   Queen  ");

        // The collider stays off for the whole trip, so the queen passes over other coins and
        // can't hit a pocket on the way; it is turned back on at the centre.
        myCollider.enabled = false;
        // The centre of the board is the world origin.
        Vector3 target = Vector3.zero;
        float distance = Vector3.Distance(transform.position, target);
        float moveSpeed = 9f;

        if (distance > 0.1)
        {
            Vector3 directrion = target - transform.position;
            directrion.Normalize();
            transform.Translate(directrion.x * moveSpeed * Time.deltaTime, directrion.y * moveSpeed * Time.deltaTime, 0f, Space.World);

        }
        else if (moveToReset)
        {
            myCollider.enabled = true;
            transform.position = target;
            moveToReset = false;
        }
    }

    /// <summary>
    /// SetScore credits the current player and also sets winACoin, so that player keeps the turn.
    /// The stage stays 2, so the queen counts as pocketed for game over.
    /// </summary>
    public void MoveScore()
    {
        manager.SetScore(50);
        moveToScore = true;
    }

    void MoveToScore()
    {
        Vector3 target;

        // Same trays as the regular coins: (-2, -4.33) or (-2, 4.33), depending on the current
        // turn.
        if (strick.isFirstPlayer)
        {
            target = new Vector3(-2, -4.33f, 0f);
        }
        else
        {
            target = new Vector3(-2, 4.33f, 0f);
        }

        float distance = Vector3.Distance(transform.position, target);
        float moveSpeed = 9f;

        if (distance > 0.1)
        {
            Vector3 directrion = target - transform.position;
            directrion.Normalize();
            transform.Translate(directrion.x * moveSpeed * Time.deltaTime, directrion.y * moveSpeed * Time.deltaTime, 0f, Space.World);

        }
        else if (moveToScore)
        {
            // Arrival snaps the queen to the tray and re-enables the collider.
            myCollider.enabled = true;
            transform.position = target;
            moveToScore = false;
        }
    }


}
