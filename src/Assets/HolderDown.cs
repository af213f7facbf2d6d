/*
 * Lets the first player slide the striker along the bottom baseline. Touching the holder's
 * collider while not aiming sets a target x, clamped to ±1.44. On each frame of the first player's
 * turn the holder glides there at 3 units per second and copies its x onto the striker, with the
 * drag sound's volume following the remaining distance. Once the holder lands exactly on the
 * target, it stops calling MoveStricker.
 */
using UnityEngine;

public class HolderDown : MonoBehaviour
{

    private float boundX = 1.44f;

    GameObject stricker;
    StrickerScript strick;

    Vector3 tragetPosition;
    bool reachToTarget;

    // Start is called before the first frame update
    void Start()
    {
        stricker = GameObject.Find("striker");
        transform.position = new Vector3(0, transform.position.y, transform.position.z);
        strick = stricker.GetComponent<StrickerScript>();
        tragetPosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // Only active on the first player's turn; a glide in progress pauses when the turn passes.
        if (!strick.isFirstPlayer)
        {
            return;
        }

        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            Vector2 touchPos = Camera.main.ScreenToWorldPoint(touch.position);
            RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero);

            if (hit)
            {
                if (hit.collider.CompareTag("holder") && !strick.aiming)
                {
                    if (touchPos.x > boundX)
                    {
                        touchPos.x = boundX;
                    }
                    else if (touchPos.x < -boundX)
                    {
                        touchPos.x = -boundX;
                    }

                    tragetPosition = new Vector3(touchPos.x, transform.position.y, transform.position.z);
                    reachToTarget = false;
                }
            }
        }

        // The target keeps the holder's own y and z, so this is just the x gap.
        float distance = Vector3.Distance(transform.position, tragetPosition);

        if (distance > 0f)
        {
            MoveStricker(distance);
        }
    }

    void MoveStricker(float distance)
    {
        float moveSpeed = 3f;

        // Beyond 0.1 the holder steps toward the target. Inside 0.1 it snaps onto it and the sound
        // stops, so the next frame sees a distance of 0.
        if (distance > 0.1)
        {
            Vector3 directrion = tragetPosition - transform.position;
            directrion.Normalize();
            transform.Translate(directrion.x * moveSpeed * Time.deltaTime, 0f, 0f);
        }
        else
        {
            strick.StopSound();

            transform.position = new Vector3(tragetPosition.x, transform.position.y, transform.position.z);
            reachToTarget = true;
        }

        // Volume tracks the gap, capped at 1: a gap of 0.5 plays at 0.5, and anything over 1 plays
        // at full volume.
        if (distance > 1f)
        {
            strick.PlaySound(1);
        }
        else if (distance > 0.1)
        {
            strick.PlaySound(distance);
        }

        // The striker follows the holder's x and keeps its own y.
        stricker.transform.position = new Vector3(transform.position.x, stricker.transform.position.y, stricker.transform.position.z);
    }

}
