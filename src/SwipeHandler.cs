/*
 * Holds a layer-10 mask, with empty Start and Update methods.
 */
using UnityEngine;

public class SwipeHandler : MonoBehaviour {

    protected int swipeLayer = 1 << 10;

	void Start () {
		
	}
	
	void Update () {
		
	}
}
