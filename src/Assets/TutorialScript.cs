/*
 * Plays a one-shot tutorial animation as a state machine driven by flags. Each frame, Update runs
 * only the first phase whose flag is set, in this order: pulse, sideways sweep, return to centre
 * x, move beside the striker, then slide to a fixed point. Each phase clears its own flag when it
 * finishes, so the next phase takes over. The striker phase re-arms the pulse, and one second
 * later HoldForSec enables the final slide. The sweep and centring phases drag the objects found
 * as "striker" and "StrickerHlderDown" along in x.
 */
using UnityEngine;

public class TutorialScript : MonoBehaviour
{
    private float speed = 2.0f; 
    private float boundX = 1.5f; 

    /// <summary>
    /// Multiplied by the pulse's local speed of 0.5, this gives a 1-second pulse (2 * 0.5).
    /// </summary>
    private float shrinkCount = 2f;

    /// <summary>
    /// Decremented at each bound hit; the sweep ends once it goes below zero, so 1 gives two hits
    /// (1, 0, -1).
    /// </summary>
    private float moveCount = 1f;

    private float pulseStartTime;
    public bool isMove;
    public bool isShrink;

    public bool isMoveToPosition;

    public bool isMoveToStricker;

    public bool isMoveToTarget;
    GameObject stricker;
    GameObject strickerIndicator;

    void Start()
    {
        // isMoveToTarget stays false here; only HoldForSec sets it.
        isShrink = true;
        isMove = true;
        isMoveToPosition = true;
        isMoveToStricker = true;

        pulseStartTime = Time.time;

        stricker = GameObject.Find("striker");
        strickerIndicator = GameObject.Find("StrickerHlderDown");
    }

    void Update()
    {
        if (isShrink)
        {
            PulseObject();
        }
        else if (isMove)
        {
            MoveObject();
        }
        else if (isMoveToPosition)
        {
            MoveTowardTarget();
        }
        else if (isMoveToStricker)
        {
            MoveToStricker();
        }
        else if (isMoveToTarget)
        {
            MoveToStrickerHit();
        }
    }
    void MoveObject()
    {
        transform.Translate(speed * Time.deltaTime, 0, 0, Space.World);
        // Keeps the striker's y and z and sets its x one frame step ahead of this object.
        stricker.transform.position = new Vector3(transform.position.x + speed * Time.deltaTime, stricker.transform.position.y, stricker.transform.position.z);
        strickerIndicator.transform.position = new Vector3(transform.position.x + speed * Time.deltaTime, strickerIndicator.transform.position.y, strickerIndicator.transform.position.z);

        if (transform.position.x > boundX || transform.position.x < -boundX)
        {
            // Clamps to the bound before reversing, e.g. x 1.53 becomes 1.5, so the next frame
            // starts inside the range.
            transform.position = new Vector3(transform.position.x > boundX ? boundX : -boundX, transform.position.y, transform.position.z);
            speed = -speed;
            moveCount--;
            if (moveCount < 0)
            {
                isMove = false;
            }
        }

    }

    void PulseObject()
    {
        // This local value shadows the speed field, so the sweep's direction flips do not affect
        // the pulse.
        float speed = 0.5f;
        float maxScaleUp = 0.35f; 
        float originalScale = 0.25f; 
        // With speed 0.5 the sine runs at 3π rad/s (1.5 cycles per second), shifted into 0..1 and
        // then lerped to a scale of 0.25..0.35.
        float scale = (Mathf.Sin(Time.time * (speed * 6 * Mathf.PI)) + 1) / 2; 

        scale = Mathf.Lerp(originalScale, maxScaleUp, scale); 
        transform.localScale = new Vector3(scale, scale, 0); 

        if (Time.time - pulseStartTime > shrinkCount * speed)
        {
            isShrink = false;
            transform.localScale = new Vector3(0.3f, 0.2f, 0);

        }
    }

    void MoveTowardTarget()
    {
        if (Vector3.Distance(transform.position, new Vector3(0, transform.position.y, transform.position.z)) > 0)
        {
            var dir = Vector3.zero - transform.position;
            dir.Normalize();
            // After two reversals speed is back to +2 and the sweep ends at x -1.5, so this moves
            // right at 20 units/s until x passes -0.05.
            transform.Translate(dir.x * 10 * speed * Time.deltaTime, 0, 0, Space.World);


            stricker.transform.position = new Vector3(transform.position.x + speed * Time.deltaTime, stricker.transform.position.y, stricker.transform.position.z);
            strickerIndicator.transform.position = new Vector3(transform.position.x + speed * Time.deltaTime, strickerIndicator.transform.position.y, strickerIndicator.transform.position.z);

        
            if (transform.position.x > -0.05)
            {
                isMoveToPosition = false;
                // Snaps to x 0 and takes the striker's y and z.
                transform.position = new Vector3(0, stricker.transform.position.y, stricker.transform.position.z);
            }
        }
    }

    void MoveToStricker()
    {
        Vector3 dest = stricker.transform.position;
        dest.y -= 0.3f;
        dest.x += 0.1f; 
        if (Vector3.Distance(dest, transform.position) > 0)
        {
            var dir = dest - transform.position;
            dir.Normalize();
            // Stops on crossing y -2.2 rather than on reaching dest exactly, then snaps to dest.
            transform.Translate(dir.x * 2 * speed * Time.deltaTime, dir.y * 2 * speed * Time.deltaTime, 0, Space.World);

            if (transform.position.y > -2.2f)
            {
                isMoveToStricker = false;
                // Restarts the 1-second pulse, which ends together with the one-second HoldForSec
                // delay.
                isShrink = true;
                pulseStartTime = Time.time;
                transform.position = dest;
                Invoke("HoldForSec", 1);
            }
        }
    }

    void HoldForSec()
    {
        isMoveToTarget = true;
    }
    void MoveToStrickerHit()
    {

        Vector3 dest = new Vector3(0.4f, -2.5f, 0);
        if (Vector3.Distance(dest, transform.position) > 0)
        {
            var dir = dest - transform.position;
            dir.Normalize();
            transform.Translate(dir.x * 2 * speed * Time.deltaTime, dir.y * 2 * speed * Time.deltaTime, 0, Space.World);

            if (transform.position.y < -2.45f)
            {
                isMoveToTarget  = false;
                transform.position = dest;
                // Records that the tutorial has played; the object is destroyed one second later.
                PlayerPrefs.SetInt("isTutorialShown", 1);
                Invoke("DestoryInSec", 1);
            }
        }
    }

    void DestoryInSec()
    {
        Destroy(gameObject);
    }
}
