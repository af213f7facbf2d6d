/*
 * Drives a regular coin: it reports its motion stage to the GameManager, scores when it drops into
 * a pocket, then glides to the current player's score tray. Stage 0 means at rest, 1 moving and 2
 * pocketed; once at 2 the coin stops reporting. Pocketing awards 10 for a name containing
 * white_coin and 20 for black_coin, plays the hole clip, parks the coin on the pocket, and starts
 * the glide 0.75 seconds later. Other trigger tags only play sounds.
 */
using UnityEngine;

public class NormalCoinScript : MonoBehaviour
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
    /// Index into the manager's coinCondition list. It must be unique per coin and within the set's
    /// child count.
    /// </summary>
    [SerializeField]
    private int coinNumber;

    /// <summary>
    /// Prevents scoring twice if the trigger fires again before the collider is disabled.
    /// </summary>
    private bool hitTheHole;
    private bool moveToScore;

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

        // Speeds under 0.1 are zeroed, so a slowly creeping coin counts as stopped and the shot
        // can end. Only stage changes are sent to the manager, not every frame's state.
        if (stage != 2)
        {
            if (myBody.velocity.magnitude < 0.1f)
            {
                myBody.velocity = Vector2.zero;
            }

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
        switch (collision.tag) {
            case "hole":
                // Stage 2 is reported before SetScore, because SetScore checks for game over and
                // needs this coin already counted as pocketed.
                if (!hitTheHole)
                {
                    hitTheHole = true;
                    stage = 2;
                    manager.CoinState(coinNumber, stage);

                    // Names matching neither pattern are pocketed without points.
                    if (name.Contains("white_coin"))
                    {
                        manager.SetScore(10);
                    }
                    else if (name.Contains("black_coin"))
                    {
                        manager.SetScore(20);
                    }
                
                    PlaySound(holeClip);

                    ShowCoinInHole(collision.name);

                    // No more triggers fire while the coin sits in the pocket and glides away; the
                    // collider comes back on arrival.
                    myCollider.enabled = false;
                    Invoke("DestoryTheObject", 0.75f);

                }
                break;
            case "Stricker":
                // No clink while the striker is gliding back to a baseline.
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

    /// <summary>
    /// Centres the coin on the pocket whose name matches; any other name leaves it where it is.
    /// </summary>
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
        moveToScore = true;
    }

    void PlaySound(AudioClip clip)
    {
        audio.PlayOneShot(clip);
    }

    void StopSound()
    {
        audio.Stop();
    }

    void MoveToScore()
    {
        Vector3 target;

        // The tray depends on whose turn the striker shows at the time of the glide: (-2, -4.33)
        // for the first player, (-2, 4.33) for the second.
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
            // Moving in world space keeps the path straight even if the physics body has rotated
            // the coin.
            transform.Translate(directrion.x * moveSpeed * Time.deltaTime, directrion.y * moveSpeed * Time.deltaTime, 0f, Space.World);

        }
        else if (moveToScore)
        {
            // Within 0.1 of the tray the coin snaps onto it and the glide ends.
            myCollider.enabled = true;
            transform.position = target;
            moveToScore = false;
        }
    }

}
