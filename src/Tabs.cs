/*
 * Colors tab buttons to mark the selected one, starting with the first at Start. switchTab presses
 * the first tab of a given type, which recolors the group and notifies the engine; an unmatched
 * type does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tabs : MonoBehaviour {

    public TabButton[] tabs;

    public Color selectedColor;
    public Color deselectedColor;

    private void Start()
    {
        selectTab(tabs[0]);
    }

    public void switchTab(TabType tt)
    {
        for (int i = 0; i < tabs.Length; ++i)
        {
            if (tabs[i].type == tt)
            {
                tabs[i].onPressed();
                return;
            }
        }
    }

    public void selectTab(TabButton but)
    {
        for (int i = 0; i < tabs.Length; ++i)
        {
            tabs[i].GetComponent<Image>().color = tabs[i] == but ? selectedColor : deselectedColor;
        }
    }
}
