/*
 * Moves a fish element from the start anchor to the destination anchor in a loop while the parent
 * UI element is visible. Its speed rises by speedModif every speedUpTimeout seconds, so each pass
 * is faster. start resets position, speed and progress and must run first: currentTime begins at
 * 1, and move does nothing until it drops below 1.
 */
using UnityEngine;

public class SpeedUpFish : MonoBehaviour {

    public PRIVINO.UIElement parentelem;

    public RectTransform startTr;
    public RectTransform destTr;

    public RectTransform fish;

    protected float lastSpeedUp = 0f;
    protected float startSpeed = 0.5f;
    protected float speedModif = 0.3f;

    protected float currentSpeed = 1f;

    protected float currentTime = 1f;

    protected float speedUpTimeout = 0.5f;

    public void start()
    {
        fish.anchoredPosition = startTr.anchoredPosition;
        currentSpeed = startSpeed;
        currentTime = 0f;
        // Pushing the last speed-up 0.2 seconds ahead puts the first speed-up about 0.7 seconds
        // after start with the 0.5 timeout.
        lastSpeedUp = Time.time + 0.2f;
    }

    private void move()
    {
        if (parentelem.isVisible() && currentTime < 1f)
        {
            // Progress advances at speed per second: 0.5 takes two seconds for a full pass.
            currentTime += Time.deltaTime * currentSpeed;

            if (Time.time - lastSpeedUp > speedUpTimeout)
            {
                lastSpeedUp = Time.time;
                currentSpeed += speedModif;
            }

            fish.anchoredPosition = Vector3.Lerp(startTr.anchoredPosition, destTr.anchoredPosition, currentTime);
            // Reaching the end snaps back to the start for another pass. The raised speed is kept,
            // so passes keep getting quicker.
            if (currentTime >= 1f)
            {
                fish.anchoredPosition = startTr.anchoredPosition;
                currentTime = 0;
            }
        }
    }
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        move();
	}
}
