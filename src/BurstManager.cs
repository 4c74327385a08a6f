/*
 * Plays the particle burst that matches a BabelType at a screen touch point, with bursts indexed
 * by the enum value.
 */
using UnityEngine;

public class BurstManager : MonoBehaviour
{
    public Camera guiCamera;
    public ParticleSystem[] bursts;

    public void showBurstForTouch(Vector3 touch, BabelType type)
    {
        ParticleSystem burst = bursts[(int)type];
        Vector3 worldPos = guiCamera.ScreenToWorldPoint(touch);
        // Sets z one unit beyond the GUI camera's z position so the burst lies in that camera's
        // view.
        worldPos = new Vector3(worldPos.x, worldPos.y, guiCamera.transform.position.z + 1);
        burst.transform.position = worldPos;
        burst.Play();
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
