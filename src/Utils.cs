/*
 * Returns a uniform float between min and max by scaling Unity's Random.value.
 */
using UnityEngine;


public class Utils : MonoBehaviour
{
    static public float getRandom(float min, float max)
    {
        return min + UnityEngine.Random.value * (max - min);
    }
}
