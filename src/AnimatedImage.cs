/*
 * Cycles an Image through the sprites array, swapping to the next sprite once at least
 * animationSpeed seconds have passed since the last swap.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimatedImage : MonoBehaviour
{
    protected float lastChangeTime;
    public Image image;
    public Sprite[] sprites;
    public float animationSpeed = 0.2f;
    /// <summary>
    /// Starts at 1, so the first swap shows the second sprite.
    /// </summary>
    protected int index = 1;
    private void Update()
    {
        if (Time.time - lastChangeTime >= animationSpeed)
        {
            image.sprite = sprites[index % sprites.Length];
            index = (index+1)%(sprites.Length);
            lastChangeTime = Time.time;
        }
    }
}
