/*
 * Rebuilds the wheel each time the screen shows and passes start to it. getDestPos indexes dests
 * by field type, so dests must follow the FieldType order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpinScreen : PRIVINO.UICanvas {

    public SpinWheel spinWheel;

    public RectTransform[] dests; 

    public override IEnumerator Show()
    {
        init();
        return base.Show();
    }

    public Vector2 getDestPos(FieldType type)
    {
        return dests[(int)type].anchoredPosition;
    }

    public void init()
    {
        spinWheel.init();
    }

    public void start()
    {
        spinWheel.start();
    }
}
