/*
 * init sizes the background to cover the screen at its aspect ratio. Width is fixed at 1136 and
 * height is scaled, unless height/width is below 5/3, where height becomes 2400 and width is
 * scaled instead. For example, 1920x1080 gives height ≈ 2019, while 1024x768 gives 2400 by 1800.
 */
using UnityEngine;
using PRIVINO;

public class OptionsScreen : UICanvas
{
    public OnOffObject[]    buttons;
    public RectTransform    back;
    public GameObject       adsTrackingOn;
    public GameObject       adsTrackingOff;

    public void init()
    {
        float width = 1136;
        float height = (float)Screen.height / (float)Screen.width * width;
        if ((float)Screen.height / (float)Screen.width < (5f / 3f))
        {
            height = 2400;
            width = (float)Screen.width / (float)Screen.height * height;
        }
        back.sizeDelta = new Vector2(width, height);

    }

    public void setAdsTracking(bool fl)
    {
        adsTrackingOn.SetActive(fl);
        adsTrackingOff.SetActive(!fl);
    }

    /// <summary>
    /// Indexed by casting OptionButton to int, so the buttons array must follow the enum order.
    /// </summary>
    public OnOffObject getButton(OptionButton opt)
    {
        return buttons[(int)opt];
    }
}
