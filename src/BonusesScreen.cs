/*
 * Before the screen shows, sets each button's price option. Non-video buttons get VIP when free
 * bonuses remain and subscription bonuses exist. Video buttons hide their normal option when an
 * initial free bonus of their type exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BonusesScreen : PRIVINO.UICanvas {


    public BonusButton[] buttons;
     
    public override IEnumerator Show()
    {
        int freeBonuses = GameEngine.instance.playerVals.getRemainingFreeBonuses();
        for (int i = 0; i < buttons.Length; ++i)
        {
            if (!buttons[i].forVideo)
            {
                buttons[i].setVip(freeBonuses > 0 && GameEngine.instance.HasSubscriptionBonuses());
            }
            else
            {
                buttons[i].setFreeDefault(GameEngine.instance.playerVals.hasInitialFreeBonus(buttons[i].bonType));
            }
        }
        return base.Show();
    }
}
