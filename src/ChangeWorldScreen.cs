/*
 * Screen for switching between worlds. init binds each world button to an aquarium, using the pets
 * button set when the player is in the pets empire, and pairs only as many as both lists hold.
 * Show refreshes every button's stats before the base show runs. Start sizes the background to
 * cover the screen's aspect ratio.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PRIVINO;

public class ChangeWorldScreen : UICanvas
{
    public RectTransform back;
    public WorldButton[] buttons;
    public WorldButton[] petsButtons;
    public void init(List<AquariumData> aquariums)
    {
        if (GameEngine.instance.playerVals.petsEmpire)
        {
            buttons = petsButtons;
        }
        for (int i = 0; i < buttons.Length && i < aquariums.Count; i++)
        {
            buttons[i].init(aquariums[i]);
        }
    }

    public override IEnumerator Show()
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].updateStats();
        }
        return base.Show();
    }

    void Start()
    {
        // Width is 640 × 1.775 = 1136, and height follows the screen ratio. For example, 1080×1920
        // gives a ratio of about 1.78 and a height of about 2020.
        float targetWidth = 640 * 1.775f;
        float targetHeight = (float)Screen.height / Screen.width * targetWidth;
        // On screens wider than 5:3 portrait, height is fixed at 2400 and width is scaled from the
        // ratio instead.
        if((float)Screen.height/Screen.width < 5.0f/3.0f)
        {
            targetHeight = 2400;
            targetWidth = (float)Screen.width / Screen.height * targetHeight;
        
        }

        back.sizeDelta = new Vector2(targetWidth, targetHeight);
    }
}
