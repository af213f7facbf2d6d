/*
 * Draws a spinning, pulsing aim marker that the striker shows and hides through Show, Hide and
 * isActive. Each frame it turns by -120 degrees per second and scales its starting size by the
 * sine wave times 0.5 plus 2.5, so it swings between 2 and 3 times that size.
 */
using UnityEngine;

public class TargetScript : MonoBehaviour {

    [SerializeField]
    private Sprite targetImage;

    private Vector3 targetSize;

    private float _frequency;
    private float amplitude = 0.5f;
    private float frequency = 3.0f;
    private float bufferSize = 2f;
    private float phase = 5.0f;

    private float minSize = 5.0f;

    public bool isActive;

    private float rotationsPerMinute = -120f;

	// Use this for initialization
	void Start () {
        targetSize = this.GetComponent<Renderer>().bounds.size;
        Show();
	}

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(0, 0, rotationsPerMinute * Time.deltaTime);

        // _frequency starts at 0, so on the first frame it adopts frequency, and phase is shifted
        // to keep the wave continuous.
        if (frequency != _frequency)
        {
            // recalculate phase
            CalcNewFreq();
        }

        minSize = Mathf.Sin(Time.time * _frequency + phase) * amplitude;
        transform.localScale = targetSize * (minSize + amplitude + bufferSize);
    }

    private void CalcNewFreq()
    {
        float phaseNow = (Time.time * _frequency + phase) % (2 * Mathf.PI);
        float phaseThen = (Time.time * frequency) % (2 * Mathf.PI);
        phase = phaseNow - phaseThen;
        _frequency = frequency;
    }

    public void Hide()
    {
        this.GetComponent<Renderer>().enabled = false;
        isActive = false;
    }

    public void Show()
    {
        this.GetComponent<Renderer>().enabled = true;
        isActive = true;
    }
}
