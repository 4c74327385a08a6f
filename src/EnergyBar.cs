/*
 * Places the bar between two marker positions in proportion to an energy fraction.
 */
using UnityEngine;

public class EnergyBar : MonoBehaviour {

    public Transform minPos;
    public Transform maxPos;

    public Transform barTr;

    public void updateEnergy(float fact) {
        barTr.localPosition = Vector3.Lerp(minPos.localPosition, maxPos.localPosition, fact);
    }
}
