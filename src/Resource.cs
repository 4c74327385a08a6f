/*
 * Unity component that holds one energy value on its GameObject.
 */
using UnityEngine;
public class Resource : MonoBehaviour
{
    /// <summary>
    /// Public, so the Inspector and other scripts can set it; no range is enforced.
    /// </summary>
    public float currentEnergy;
}
