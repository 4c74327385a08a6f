/*
 * Panel that shows one booster's multiplier and a countdown of its remaining time, refreshed every
 * frame while the panel is visible. showFor stores the booster and opens the canvas through
 * MasterCanvas only if it is not already shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoosterUI : PRIVINO.UICanvas
{
    public Text boosterTime;
    protected BoosterData currentBd;
    public Text boosterMulti;

    public void showFor(BoosterData bd, int multi)
    {
        currentBd = bd;
        boosterMulti.text = "x"+multi;
        updateTime(bd.getRemainingTime());
        if(!isVisible()) {
            MasterCanvas.Show(this);        
        }
    }

    public BoosterData getBoosterData() {
        return currentBd;
    }

    public void hide()
    {
        MasterCanvas.Hide(this);
    }

    void Update()
    {
        if(isVisible() && currentBd != null) {
            updateTime(currentBd.getRemainingTime());
        }
    }

    protected void updateTime(float time)
    {
        boosterTime.text = GameEngine.instance.formatTime(time);
    }
}
