/*
 * Routes booster display requests to the BoosterUI panels in the boosters list, showing a booster
 * or hiding panels by visibility and by the booster they hold.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoostersUIHandler : MonoBehaviour
{
    public List<BoosterUI> boosters;

    public void showNewBooster(BoosterData bd, int multi)
    {
        BoosterUI privino = getAvailUI(bd);
        if(privino != null) {
            privino.showFor(bd, multi);
        }
    }

    public void hideAllBoosters() {
        for(int i =0;i < boosters.Count;i++){
            if(boosters[i].isVisible()) {
                boosters[i].hide();
            }
            
        }
    }

    public void hideBooster(BoosterData bd) {
        for(int i =0;i < boosters.Count;i++){
            // Matches the panel's booster by reference.
            if(boosters[i].isVisible() && boosters[i].getBoosterData() == bd) {
                boosters[i].hide();
            }
        }
    }

    /// <summary>
    /// Always returns the first panel, so showing a new booster replaces whatever that panel
    /// showed.
    /// </summary>
    protected BoosterUI getAvailUI(BoosterData bd)
    {
        return boosters[0];
    }
}
