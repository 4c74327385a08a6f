/*
 * Builds an eight-field prize wheel, spins it with falling speed, then reports the field nearest
 * the pointer to the game engine. init destroys old fields and lays out new ones 45 degrees apart,
 * cycling the three field types from a random starting one. Coin prizes start at fifty times
 * current income and shrink per coin field, and diamond prizes count down by random steps. start
 * sets a random speed, and each Update subtracts a growing slowdown until the speed reaches zero.
 * Every 45 degrees turned, the pointer ticks and a click plays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BigInteger = System.Numerics.BigInteger;

public class SpinWheel : MonoBehaviour {

    public GameObject fieldPrefab;


    public RectTransform initialPos;
    public RectTransform wheelCenter;

    public RectTransform pointer;

    public float minStr = 300f;
    public float maxStr = 400f;

    protected float currentSpeed = 0f;

    protected bool rotating = false;

    protected List<WheelField> fields = new List<WheelField>();

    protected float rotatedAng = 0f;

    protected float initSlowDown = 20f;
    protected float slowDown = 20f;

    protected Quaternion inRotation = Quaternion.Euler(0f, 0f, -5f);
    protected Quaternion outRotation = Quaternion.Euler(0f, 0f, 5f);

    protected Quaternion defRotation = Quaternion.Euler(0, 0, 0);
    protected bool inRot = false;

    protected float initialSpeed = 0;

    public void init()
    {

        pointer.rotation = defRotation;
        transform.rotation = Quaternion.identity;
        for (int i = 0; i < fields.Count; ++i)
        {
            Destroy(fields[i].gameObject);
        }
        fields.Clear();

        float currAng = 0;

        // The negative 45-degree step spaces the eight fields evenly round the wheel.
        float rAng = -360f / 8f;

        int typeIndex = (int)(UnityEngine.Random.value * 3f);

        int diamonds = 4 + (int)(UnityEngine.Random.value * 4f);

        BigInteger income = GameEngine.instance.getTotalCurrentIncome();

        Debug.Log("Current income " + income);
        // Coin prizes start at 50 times income, floored at 1000: income 10 gives 500, which is
        // raised to 1000.
        BigInteger inc = income * 50;

        if (inc < 1000)
        {
            inc = 1000;
        }

        for (int i = 0; i < 8; ++i)
        {

            FieldType fft = (FieldType)typeIndex;
            GameObject go = Instantiate(fieldPrefab, initialPos.position, Quaternion.identity);
            go.transform.SetParent(transform);
            WheelField wf = go.GetComponent<WheelField>();
            wf.setPosition(currAng, initialPos, wheelCenter);
            BigInteger howMuch = 0;
            // Only hero fields get fish data and an amount from this call. Others get 1 here,
            // which diamond and coin fields then overwrite.
            FishData data = getAmountForType(fft, out howMuch);
            if (fft == FieldType.DIAMONDS)
            {
                howMuch = diamonds;
                // Each later diamond field drops by 1 to 4 but never below 1: 6 minus 3 gives 3,
                // then minus 4 gives -1, which becomes 1.
                diamonds -= 1 + (int)(UnityEngine.Random.value * 4f);
                if (diamonds <= 0)
                {
                    diamonds = 1;
                }
            } else if (fft == FieldType.COINS)
            {
                howMuch = inc;
                // Halving, then dividing and multiplying by 100, rounds the next coin prize down
                // to a multiple of 100, with a floor of 100: 1000, then 500, then 250 becomes 200,
                // then 100.
                inc = inc / 2;
                inc = inc / 100;
                inc = inc * 100;
                if (inc < 100)
                {
                    inc = 100;
                }
            }
            wf.init(fft, howMuch, data);
            fields.Add(wf);
            typeIndex++;
            if (typeIndex > 2)
            {
                typeIndex = 0;
            }
            currAng += rAng;
        }
    }

    protected FishData getAmountForType(FieldType ft, out BigInteger amount)
    {
        FishData dat = null;
        amount = 1;
        if (ft == FieldType.HERO)
        {
            int heroAmount = 1;
            dat = GameEngine.instance.getRandomUnlockedHero(out heroAmount);
            amount = heroAmount;
        }
        return dat;
    }

    public void start()
    {
        currentSpeed = UnityEngine.Random.Range(minStr, maxStr);
        initialSpeed = currentSpeed;
        rotating = true;
        slowDown = initSlowDown;

        rotatedAng = 0f;
    }

    protected void handleRotating()
    {
        if (rotating)
        {
            // The deceleration itself grows by 10 per second from 20, so the wheel slows ever more
            // sharply.
            currentSpeed -= Time.deltaTime * slowDown;
            slowDown += Time.deltaTime * 10;

            if (currentSpeed <= 0f)
            {
                pointer.rotation = defRotation;
                currentSpeed = 0f;
                rotating = false;
                WheelField win = getNearestField();
                GameEngine.instance.handleSpinStopped(win);
            }
            else
            {
                float r = -currentSpeed * Time.deltaTime;
                // r is negative, so rotatedAng grows by this frame's degrees; each time it passes
                // 45, one field has gone by.
                rotatedAng -= r;
                if (rotatedAng > 45f)
                {
                    rotatedAng -= 45f;
                    SoundEngine.getInstance().playUIClip(UIClipType.SPIN_CLICK);
                    // The tilt shrinks with the share of starting speed left and alternates sign:
                    // at half speed it tips to 3 or -3 degrees.
                    float v = currentSpeed / initialSpeed;
                    v = inRot ? -v : v;
                    pointer.rotation = Quaternion.Euler(0, 0, v * 6f);
                    inRot = !inRot;
                }
                transform.Rotate(0, 0, r);
            }
        }
    }

    protected WheelField getNearestField()
    {
        // init must have built at least one field. The field with the smallest world distance to
        // the pointer wins, and the earlier one is kept on ties.
        WheelField field = fields[0];
        float dist = Vector3.Distance(pointer.transform.position, field.transform.position);

        for (int i = 1; i < fields.Count; ++i)
        {
            float d = Vector3.Distance(pointer.transform.position, fields[i].transform.position);
            if (d < dist)
            {
                field = fields[i];
                dist = d;
            }
        }

        return field;
    }

	// Update is called once per frame
	void Update () {
        handleRotating();
	}
}
