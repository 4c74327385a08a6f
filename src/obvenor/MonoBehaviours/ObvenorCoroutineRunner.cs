/*
 * Empty MonoBehaviour component that can host StartCoroutine calls.
 */
using UnityEngine;

namespace obvenor.MonoBehaviours
{
    public class ObvenorCoroutineRunner : MonoBehaviour
    { } 
}
