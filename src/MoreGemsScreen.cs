/*
 * Gives each gem buy button the engine's purchaser. The initiated flag records that init has run.
 */
using UnityEngine;
using PRIVINO;

public class MoreGemsScreen : UICanvas
{
    public GemsBuyButton[]   buttons;
    protected bool          initiated;

    public void init()
    {
        initiated = true;
        Purchaser p = GameEngine.instance.purchaser;
        for(int i = 0; i < buttons.Length; i++)
        {
            buttons[i].init(p);
        }
    }
}
