/*
 * Shows one booster in the shop. init fills name and multiplier, activates the matching background
 * and sets lock visuals. While the booster runs, Update refreshes its remaining-time label every
 * frame. updateState shows lockedObjs while the booster is active and unlockedObjs while it can be
 * started.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;

public class BoosterCard : Card
{
    public Text boosterName;
    public Text boosterMultiplier;
    public Text boosterTime;
    public Text boosterPrice;
    public BoosterData boosterData;
    public GameObject[] boosterBackground;
    public List<GameObject> unlockedObjs;
    public List<GameObject> lockedObjs;
    protected Vector3 normalAng;
    public RectTransform innerCont;
    protected bool inrot = false;
    protected Vector2 defAnch;
    protected float rotatedAng = -12;
    protected float upDel = 20;

    public override void init(CardData data)
    {
        base.init(data);

        boosterData = (BoosterData)data;
        boosterName.text = boosterData.boosterName;
        boosterMultiplier.text = "x"+boosterData.boosterMultiplier;
        // The active background is also added to unlockedObjs, so it is hidden and shown with the
        // other unlocked objects.
        showBackground(boosterData.dataId);

        // Forced refresh before caching the inner container's rotation and anchored position.
        updateState(true,true);
        normalAng = innerCont.localRotation.eulerAngles;
        defAnch = innerCont.anchoredPosition;
    }

    protected void showBackground(int id)
    {
        for (int i = 0; i < boosterBackground.Length; i++)
        {
            boosterBackground[i].SetActive(i == id);
            if(i == id){
                // Each call appends again, so repeated init calls add duplicates to the list.
                unlockedObjs.Add(boosterBackground[i]);
            }
        }
    }

    void Update()
    {
        if(boosterData.isActive()) {
            boosterTime.text = GameEngine.instance.formatTime(boosterData.getRemainingTime());
        }
    }

    public override void onPressed()
    {
        base.onPressed();

        bool res = canRunBooster();
        if(res)
        {
                
        }
    }

    /// <summary>
    /// Bobs the inner container while the booster is active. Each 0.6 s tween ends by calling this
    /// again, and flipping inrot alternates the target between defAnch.y + 20 and defAnch.y - 20.
    /// When the booster is no longer active, the container returns to defAnch.y over 0.2 s and the
    /// chain stops.
    /// </summary>
    protected void onRotated()
    {
        inrot = !inrot;
        if(boosterData.isActive()){
            innerCont.DOAnchorPosY(defAnch.y + (!inrot ? upDel : -upDel), 0.6f).SetEase(Ease.Linear).OnComplete(onRotated);
        }else{
            innerCont.DOAnchorPosY(defAnch.y,0.2f).SetEase(Ease.Linear);  
        }
    }

    protected bool canRunBooster()
    {
        return !boosterData.isActive();
    }

    public override void updateState(bool moreCoins, bool force)
    {
        base.updateState(moreCoins, force);
        bool res = canRunBooster();
        foreach(GameObject go in lockedObjs)
        {
            go.SetActive(!res);
        }
        foreach(GameObject go in unlockedObjs)
        {
            go.SetActive(res);
        }
        // While active, element 1 of each list is swapped back, so both lists need at least two
        // entries.
        if(boosterData.isActive() && !res) {
            lockedObjs[1].SetActive(false);
            unlockedObjs[1].SetActive(true);
        }
    }

}
