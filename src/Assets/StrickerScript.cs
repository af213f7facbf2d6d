/*
 * Runs the striker: aiming by drag, the shot, fouls, detecting the end of a shot and handing the
 * striker to the next player. Touching the striker starts aiming and records a screen-space
 * anchor. On release the shot is cancelled if the release lies within 50 pixels of the anchor on
 * both axes or not behind the striker; otherwise a force of anchor minus release times 2 is
 * applied. CheckBodyMove then polls every 0.15 seconds until nothing moves. SetStrickerToPlay then
 * settles the queen, switches players unless a coin was won, and glides the fading striker to the
 * next baseline.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;

public class StrickerScript : MonoBehaviour
{

    private Vector2 startPosition;
    /// <summary>
    /// Set for the duration of a shot; it blocks aiming until CheckBodyMove clears it.
    /// </summary>
    private bool shoot;
    /// <summary>
    /// Allows only one foul per shot; cleared when the shot ends.
    /// </summary>
    private bool isFoul;
    public bool aiming;
    /// <summary>
    /// True while the striker glides to the next baseline; fouls and coin clinks are suppressed
    /// then.
    /// </summary>
    public bool moveToNext;

    GameObject Dots;

    private GameManager manager;
    List<GameObject> projectilesPath;

    private Rigidbody2D myBody;
    private Collider2D myCollider;

    public int dots = 6;

    TargetScript traget;

    private Vector3 lasrPos;

    private AudioSource audio;
    [SerializeField]
    private AudioClip strickerDragClip;
    [SerializeField]
    private AudioClip foulClip;
    [SerializeField]
    private AudioClip moveOutClip;

    private Color color;

    public bool isFirstPlayer;

    /// <summary>
    /// Force per pixel of drag.
    /// </summary>
    float power = 2f;
    /// <summary>
    /// Half-width, in pixels, of the square around the anchor where a release cancels the shot.
    /// </summary>
    float dead_sense = 50f;

    /// <summary>
    /// Striker alpha during the glide; it drops by elapsed time and resets to 1 on arrival.
    /// </summary>
    float life = 1f;

    /// <summary>
    /// Awake runs before any Start or Update, so the manager reference and the first player's turn
    /// are ready before the holders read isFirstPlayer.
    /// </summary>
    private void Awake()
    {
        myBody = GetComponent<Rigidbody2D>();
        myCollider = GetComponent<Collider2D>();
        isFirstPlayer = true;
        audio = GetComponent<AudioSource>();
        manager = GameObject.Find("GameManager").GetComponent<GameManager>();

        // The original colour is kept so the fade can change only the alpha and restore it
        // afterwards.
        color = GetComponent<Renderer>().material.GetColor("_Color");
    }

    void Start()
    {
        Dots = GameObject.Find("Dots");
        startPosition = transform.position;

        // Every child of the Dots object becomes one path marker, so the child count sets how many
        // dots are drawn.
        projectilesPath = Dots.transform.Cast<Transform>().ToList().ConvertAll(t => t.gameObject);

        for (int i = 0; i < projectilesPath.Count; i++)
        {
            projectilesPath[i].GetComponent<Renderer>().enabled = false;
        }

        traget = GameObject.Find("target").GetComponent<TargetScript>();
        traget.Show();

        lasrPos = startPosition;
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            Vector2 touchPos = Camera.main.ScreenToWorldPoint(touch.position);
            RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero);

            if (hit)
            {
                // While the finger stays on the striker, the anchor is reset every frame, so the
                // pull is measured from where the finger last was over it.
                if (hit.collider.CompareTag("Stricker"))
                {
                    aiming = true;
                    startPosition = Input.mousePosition;
                    CalculatePath();
                    ShowPath();
                }
            }
        }

        if (aiming)
        {
            Aim();

            if (aiming && traget.isActive)
            {
                // The target marker is hidden once aiming starts and shown again if the shot is
                // cancelled.
                traget.Hide();
            }
        }

        if (moveToNext)
        {
            MoveToNextPlayer();
        }

    }

    void Aim()
    {

        if (shoot)
        {
            return;
        }

        // While Fire1 reads 1 the press counts as held and only the preview is redrawn; once it
        // drops below 1 the release is judged.
        if (Input.GetAxis("Fire1") == 1)
        {
            CalculatePath();
        }
        else if (aiming && !shoot)
        {
            // Example: with the anchor at (500, 300), a release at (530, 280) differs by 30 and
            // 20, both within 50, so it cancels. A release at (500, 150) is outside the square
            // and, for the first player, must also map below the striker's lower edge.
            if (inDeadZone(Input.mousePosition) || !IsBehindStriker(Input.mousePosition))
            {
                aiming = false;
                HidePath();
                traget.Show();            
            }
            else
            {
                shoot = true;
                aiming = false;
                // With those numbers the force is (0, 150) × 2 = (0, 300), pushing away from the
                // pull.
                myBody.AddForce(GetForce(Input.mousePosition));
                HidePath();
                lasrPos = transform.position;
                // lasrPos is the reference for the first movement check 0.15 seconds later.
                Invoke("CheckBodyMove", 0.15f);
            }
        }
    }

    Vector2 GetForce(Vector3 mouse)
    {
        return (startPosition - (Vector2)mouse) * power;
    }

    bool inDeadZone(Vector2 mouse)
    {
        return (Mathf.Abs(startPosition.x - mouse.x) <= dead_sense && Mathf.Abs(startPosition.y - mouse.y) <= dead_sense);
    }

    /// <summary>
    /// The pull must end past the striker's edge, taken as half its local y scale from its centre:
    /// below it for the first player, above it for the second.
    /// </summary>
    bool IsBehindStriker(Vector3 mouse)
    {
        var worldPosition = Camera.main.ScreenToWorldPoint(mouse);

        if (isFirstPlayer)
        {
            return worldPosition.y < (transform.position.y - transform.localScale.y / 2.0);
        }

        return worldPosition.y > (transform.position.y + transform.localScale.y / 2.0);
    }

    void CalculatePath()
    {
        // Approximates the launch speed as the force applied over one physics step divided by
        // mass; for example, force (0, 300), a step of 0.02 and mass 1 give (0, 6).
        Vector2 StrickerForce = GetForce(Input.mousePosition) * Time.fixedDeltaTime / myBody.mass;

        for (int i = 0; i< projectilesPath.Count; i++)
        {
            projectilesPath[i].GetComponent<Renderer>().enabled = true;

            Vector3 curPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            if (isFirstPlayer)
            {
                if (curPosition.y < transform.position.y - (transform.localScale.y / 2.0))
                {
                    projectilesPath[i].GetComponent<Renderer>().material.SetColor("_Color", Color.white);
                }
                else
                {
                    projectilesPath[i].GetComponent<Renderer>().material.SetColor("_Color", Color.red);
                }
            }
            else
            {
                if (curPosition.y > (transform.position.y + (transform.localScale.y / 2.0)))
                {
                    projectilesPath[i].GetComponent<Renderer>().material.SetColor("_Color", Color.white);
                }
                else
                {
                    projectilesPath[i].GetComponent<Renderer>().material.SetColor("_Color", Color.red);
                }
            }

            // Dots lie on a straight line at t = i/30 seconds, so at speed (0, 6) the dot with i =
            // 3 sits 0.6 units ahead. Its z is fixed at 1.
            Vector3 point = PathPoint(transform.position, StrickerForce, i / 30.0f);
            point.z = 1f;
            projectilesPath[i].transform.position = point;
        }
    }

    Vector2 PathPoint(Vector2 startP, Vector2 startVel, float t)
    {
        return startP + startVel * t;
    }

    void HidePath()
    {
        for (int i = 0; i < projectilesPath.Count; i++)
        {
            projectilesPath[i].GetComponent<Renderer>().enabled = false;
        }
    }

    void ShowPath()
    {
        for (int i = 0; i < projectilesPath.Count; i++)
        {
            projectilesPath[i].GetComponent<Renderer>().enabled = true;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {       
        if (collision.tag.Equals("hole"))
        {
            // Only the first hole contact of a shot counts, and none during the glide to the next
            // baseline.
            if (!isFoul && !moveToNext)
            {
                isFoul = true;

                Debug.Log("Destory now" + collision.tag + "   :   " + collision.name + "    :   " + name);
                audio.PlayOneShot(foulClip);

                manager.SetFoul();

                // The striker is parked on the pocket centre; the handoff glide moves it away once
                // the shot ends.
                ShowCoinInHole(collision.name);
            }
        }
    }

    void ShowCoinInHole(string name)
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

  
    void CheckBodyMove()
    {
        float differenceDistance = Vector3.Distance(lasrPos, transform.position);

        // The shot ends only when no coin reports stage 1 and the striker moved less than 0.05
        // since the last check.
        if (!manager.AnyCoinMoving() && differenceDistance < 0.05f)
        {
            shoot = false;
            aiming = false;
            isFoul = false;

            
            StopSound();
            SetStrickerToPlay();
        }
        else
        {
            // Otherwise it checks again in 0.15 seconds, and the drag sound's volume follows this
            // interval's travel: moving 0.3 plays at 0.3.
            Invoke("CheckBodyMove", 0.15f);
            lasrPos = transform.position;

            PlaySound(differenceDistance);
        }

    }

    void SetStrickerToPlay()
    {
        // With the collider off, the gliding striker passes over coins and holes.
        myCollider.enabled = false;

        moveToNext = true;

        // DoReturnQueen runs before winACoin is read, because awarding the queen goes through
        // SetScore, which sets winACoin and so keeps the turn.
        manager.DoReturnQueen();

        if (!manager.winACoin)
        {
            // If no coin was pocketed this shot, the turn passes; otherwise the flag is consumed
            // and the same player shoots again.
            isFirstPlayer = !isFirstPlayer;
        }
        else
        {
            manager.winACoin = false;
        }

        audio.PlayOneShot(moveOutClip, 1);
    }

    void MoveToNextPlayer()
    {
        // Alpha falls by elapsed time, so after half a second the striker is at half opacity.
        life -= Time.deltaTime;

        this.GetComponent<Renderer>().material.SetColor("_Color", new Color(color.r, color.g, color.b, life));

        Vector3 target;

        // isFirstPlayer has already been updated, so this is the next shooter's baseline.
        if (isFirstPlayer)
        {            
            target = new Vector3(0f, -1.77f, 0f);
        }
        else
        {
            target = new Vector3(0f, 1.77f, 0f);
        }

        float distance = Vector3.Distance(transform.position, target);
        float moveSpeed = 9f;

        if (distance > 0.1)
        {
            Vector3 directrion = target - transform.position;
            directrion.Normalize();
            transform.Translate(directrion.x * moveSpeed * Time.deltaTime, directrion.y * moveSpeed * Time.deltaTime, 0f, Space.World);

        }
        else if (moveToNext)
        {
            // Arrival snaps the striker to the baseline, restores full opacity and re-enables the
            // collider.
            myCollider.enabled = true;

            if (isFirstPlayer)
            {
                transform.position = new Vector3(0f, -1.77f, 0f);
            }
            else
            {
                transform.position = new Vector3(0f, 1.77f, 0f);
            }

            life = 1;
            this.GetComponent<Renderer>().material.SetColor("_Color", new Color(color.r, color.g, color.b, 1));
  

            moveToNext = false;
        }

    }

    /// <summary>
    /// Starts the drag clip only if nothing is playing, and sets the volume on every call, so
    /// repeated calls adjust a clip already running. AudioSource limits volume to the range 0 to 1.
    /// </summary>
    public void PlaySound(float vol)
    {
        if (!audio.isPlaying)
        {
            audio.PlayOneShot(strickerDragClip);
            audio.volume = vol;
        }
        else
        {
            audio.volume = vol;
        }
    }

    public void StopSound()
    {
        audio.Stop();
    }

}
