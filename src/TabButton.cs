/*
 * On press, marks itself selected in its group and reports its tab type to the game engine.
 */
using UnityEngine;

public class TabButton : MonoBehaviour {

    public TabType type;

    public Tabs tabs;

    public void onPressed()
    {
        tabs.selectTab(this);
        GameEngine.instance.onTabSelected(type);
    }
}
