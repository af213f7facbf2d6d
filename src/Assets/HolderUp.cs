/*
 * Lets the second player move the striker along the top baseline. On that player's turn, a touch
 * on the holder collider while the striker isn't aiming moves the holder and striker straight to
 * the finger's x, with no glide and no sound. While the finger drags, both are held within ±1.44
 * of the centre.
 */
using UnityEngine;

public class HolderUp : MonoBehaviour
{

    private float boundX = 1.44f;

    GameObject stricker;
    StrickerScript strick;

    // Start is called before the first frame update
    void Start()
    {
        stricker = GameObject.Find("striker");
        transform.position = new Vector3(0, transform.position.y, transform.position.z);
        strick = stricker.GetComponent<StrickerScript>();
    }

    // Update is called once per frame
    void Update()
    {
        // Only active while it is the second player's turn.
        if (strick.isFirstPlayer)
        {
            return;
        }
        
        if(Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            Vector2 touchPos = Camera.main.ScreenToWorldPoint(touch.position);
            RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero);

            if (hit)
            {
                if (hit.collider.CompareTag("holder") && !strick.aiming)
                {
                    MoveStricker(touchPos);
                }
            }
        }
    }

    void MoveStricker(Vector2 touchPos)
    {
        // The phase is read again from the first touch, the same touch whose position was passed
        // in.
        switch (Input.GetTouch(0).phase)
        {
            case TouchPhase.Began:
                // A new touch jumps the holder and striker to the touch x as it is.
                transform.position = new Vector3(touchPos.x, transform.position.y, transform.position.z);
                stricker.transform.position = new Vector3(touchPos.x, stricker.transform.position.y, stricker.transform.position.z);
                break;
            case TouchPhase.Moved:
                transform.position = new Vector3(touchPos.x, transform.position.y, transform.position.z);
                stricker.transform.position = new Vector3(touchPos.x, stricker.transform.position.y, stricker.transform.position.z);

                // Clamping follows the move, so a drag to x 2.0 leaves both at 1.44 and a drag to
                // -3 leaves both at -1.44.
                if (transform.position.x > boundX)
                {
                    transform.position = new Vector3(boundX, transform.position.y, transform.position.z);
                    stricker.transform.position = new Vector3(boundX, stricker.transform.position.y, stricker.transform.position.z);
                }
                else if (transform.position.x < -boundX)
                {
                    transform.position = new Vector3(-boundX, transform.position.y, transform.position.z);
                    stricker.transform.position = new Vector3(-boundX, stricker.transform.position.y, stricker.transform.position.z);
                }

                break;
            // Lifting the finger leaves both where they are.
            case TouchPhase.Ended:
                break;
        }
    }

}
