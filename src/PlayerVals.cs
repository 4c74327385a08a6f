using System;
using System.Collections.Generic;
using System.Numerics;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The player's saved state. Each value lives in a Stored* component named by its storeKey; all are
/// loaded in Awake and every change is saved at once.
/// </summary>
public class PlayerVals : MonoBehaviour
{
    public StoredString             coins;              // BigInteger kept as decimal text, e.g. "1500"
    public StoredLong               totalCoinsEarned;   // lifetime coins earned (capped at ulong)
    public StoredInt                diamonds;
    public StoredIntDictionary      fishCounts;         // creature kind dataId -> owned count
    public StoredIntList            availableFishes;    // dataIds of uncovered kinds (their cards show)
    public StoredIntList            discoveredFishes;   // dataIds of kinds ever owned
    public StoredInt                currentLevel;
    public StoredFloat              levelEnergy;        // share (0..1) of the level's energy already brought home
    public StoredIntDictionary      generatedLayers;    // world dataId -> BlocksLevel generated layers
    public StoredIntDictionary      baseLevels;         // world dataId -> base level
    public StoredFloatDictionary    boardEnergy;        // world dataId -> cleared share (0..1) of the board
    public StoredIntList            boughtAquariums;    // world dataIds bought
    public StoredInt                freeBonuses;        // free bonuses left today (subscription); defaultVal 0
    public StoredIntList            usedInitialBonuses; // BonusType values whose one free first bonus was taken
    public StoredInt                music;              // 1 on, 0 off
    public StoredInt                sound;              // 1 on, 0 off
    public StoredInt                pinchZoom;          // 1 on, 0 off
    public StoredInt                adsTracking;        // 1 on, 0 off
    public StoredInt                runs;               // starts before this one
    public StoredString             language;           // SystemLanguage name
    public StoredSignedLong         lastPlayTime;       // DateTime.ToFileTime of the last save, 0 when never

    public bool petsEmpire;                             // the pets variant of the game
    public bool allItems;                               // every block kind from the start (BlocksLevel)

    public ulong startCoins = 10;                       // coins of a new player
    public int startDiamonds = 5;                       // diamonds of a new player

    protected BigInteger currentCoins;

    private void Awake()
    {
        // Defaults are passed here, so the Stored* components need only their storeKey.
        coins.load(startCoins.ToString());
        totalCoinsEarned.load((object)0UL);
        diamonds.load((object)startDiamonds);
        fishCounts.load(null);
        availableFishes.load(null);
        discoveredFishes.load(null);
        currentLevel.load((object)1);
        levelEnergy.load(null);
        generatedLayers.load(null);
        baseLevels.load(null);
        boardEnergy.load(null);
        boughtAquariums.load(null);
        freeBonuses.load((object)0);
        usedInitialBonuses.load(null);
        music.load((object)1);
        sound.load((object)1);
        pinchZoom.load((object)1);
        adsTracking.load((object)1);
        runs.load((object)0);
        language.load(string.Empty);
        lastPlayTime.load((object)0L);

        string raw = (ObscuredString)coins.getValue();
        if (!BigInteger.TryParse(raw, out currentCoins))
        {
            currentCoins = startCoins;
        }
    }

    protected int getInt(StoredInt st)
    {
        return (ObscuredInt)st.getValue();
    }

    protected void setInt(StoredInt st, int val)
    {
        st.setValue((object)val);
    }

    protected Dictionary<int, int> getDict(StoredIntDictionary st)
    {
        return (Dictionary<int, int>)st.getValue();
    }

    protected List<int> getList(StoredIntList st)
    {
        return (List<int>)st.getValue();
    }

    protected void addToList(StoredIntList st, int val)
    {
        List<int> l = getList(st);
        if (!l.Contains(val))
        {
            l.Add(val);
            st.setValue(l);
        }
    }

    public BigInteger getTotalCoins()
    {
        return currentCoins;
    }

    public void addCoins(BigInteger val)
    {
        currentCoins += val;
        coins.setValue(currentCoins.ToString());
        ulong earned = (ObscuredULong)totalCoinsEarned.getValue();
        BigInteger total = earned + val;
        totalCoinsEarned.setValue((object)(total > ulong.MaxValue ? ulong.MaxValue : (ulong)total));
    }

    /// <summary>
    /// Spends only when enough coins are held; returns whether it did.
    /// </summary>
    public bool decreaseCoins(BigInteger val)
    {
        if (currentCoins < val)
        {
            return false;
        }
        currentCoins -= val;
        coins.setValue(currentCoins.ToString());
        return true;
    }

    public ulong getTotalCoinsEarned()
    {
        return (ObscuredULong)totalCoinsEarned.getValue();
    }

    public int getDiamonds()
    {
        return getInt(diamonds);
    }

    public void addDiamonds(int val)
    {
        setInt(diamonds, getDiamonds() + val);
    }

    public bool decreaseDiamonds(int val)
    {
        if (getDiamonds() < val)
        {
            return false;
        }
        setInt(diamonds, getDiamonds() - val);
        return true;
    }

    public int getFishCount(int dataId)
    {
        int count;
        return getDict(fishCounts).TryGetValue(dataId, out count) ? count : 0;
    }

    public void increaseFish(int dataId, int amount)
    {
        Dictionary<int, int> d = getDict(fishCounts);
        d[dataId] = getFishCount(dataId) + amount;
        fishCounts.setValue(d);
    }

    public void decreaseFish(int dataId)
    {
        Dictionary<int, int> d = getDict(fishCounts);
        d[dataId] = Mathf.Max(0, getFishCount(dataId) - 1);
        fishCounts.setValue(d);
    }

    public bool isFishAvailable(int dataId)
    {
        return getList(availableFishes).Contains(dataId);
    }

    public void setFishAvailable(int dataId)
    {
        addToList(availableFishes, dataId);
    }

    public bool isFishDiscovered(int dataId)
    {
        return getList(discoveredFishes).Contains(dataId);
    }

    public void setFishDiscovered(int dataId)
    {
        addToList(discoveredFishes, dataId);
    }

    public bool hasBoughtAquarium(int dataId)
    {
        return getList(boughtAquariums).Contains(dataId);
    }

    public void setAquariumBought(int dataId)
    {
        addToList(boughtAquariums, dataId);
    }

    public int getBoughtAquariumsCount()
    {
        return getList(boughtAquariums).Count;
    }

    public int getBaseLevel(int dataId)
    {
        int lev;
        return getDict(baseLevels).TryGetValue(dataId, out lev) ? lev : 0;
    }

    public void increaseBaseLevel(int dataId)
    {
        Dictionary<int, int> d = getDict(baseLevels);
        d[dataId] = getBaseLevel(dataId) + 1;
        baseLevels.setValue(d);
    }

    public void saveLayersForWorld(int dataId, int layers)
    {
        Dictionary<int, int> d = getDict(generatedLayers);
        d[dataId] = layers;
        generatedLayers.setValue(d);
    }

    public int getLayersForWorld(int dataId)
    {
        int lay;
        return getDict(generatedLayers).TryGetValue(dataId, out lay) ? lay : 0;
    }

    public float getBoardEnergy(int dataId)
    {
        float en;
        return ((Dictionary<int, float>)boardEnergy.getValue()).TryGetValue(dataId, out en) ? en : 0f;
    }

    public void saveBoardEnergy(int dataId, float cleared)
    {
        Dictionary<int, float> d = (Dictionary<int, float>)boardEnergy.getValue();
        d[dataId] = cleared;
        boardEnergy.setValue(d);
    }

    public float getLevelEnergy()
    {
        return (ObscuredFloat)levelEnergy.getValue();
    }

    public void saveLevelEnergy(float factor)
    {
        levelEnergy.setValue((object)factor);
    }

    public void clearLevelEnergy()
    {
        levelEnergy.clear();
    }

    public void storeLastPlayTime()
    {
        lastPlayTime.setValue((object)DateTime.Now.ToFileTime());
    }

    /// <summary>
    /// Seconds since the last storeLastPlayTime, or -1 when it never ran.
    /// </summary>
    public double getSecondsFromLastPlay()
    {
        long val = (ObscuredLong)lastPlayTime.getValue();
        if (val == 0)
        {
            return -1;
        }
        return DateTime.Now.Subtract(DateTime.FromFileTime(val)).TotalSeconds;
    }

    /// <summary>
    /// Writes every pending change to disk.
    /// </summary>
    public void saveBoard()
    {
        ObscuredPrefs.Save();
    }

    public int getCurrentLevel()
    {
        return getInt(currentLevel);
    }

    public void increaseLevel()
    {
        setInt(currentLevel, getCurrentLevel() + 1);
    }

    public int getRemainingFreeBonuses()
    {
        return getInt(freeBonuses);
    }

    public void setFreeBonuses(int val)
    {
        setInt(freeBonuses, val);
    }

    public void useFreeBonus()
    {
        setInt(freeBonuses, Mathf.Max(0, getRemainingFreeBonuses() - 1));
    }

    public void clearFreeBonuses()
    {
        freeBonuses.clear();
    }

    /// <summary>
    /// Every bonus kind gives its first use free.
    /// </summary>
    public bool hasInitialFreeBonus(BonusType type)
    {
        return !getList(usedInitialBonuses).Contains((int)type);
    }

    public void useInitialFreeBonus(BonusType type)
    {
        addToList(usedInitialBonuses, (int)type);
    }

    public bool getPinchZoom()
    {
        return getInt(pinchZoom) == 1;
    }

    public void setPinchZoom(bool flag)
    {
        setInt(pinchZoom, flag ? 1 : 0);
    }

    public bool getSound()
    {
        return getInt(sound) == 1;
    }

    public void setSound(bool flag)
    {
        setInt(sound, flag ? 1 : 0);
    }

    public bool getMusic()
    {
        return getInt(music) == 1;
    }

    public void setMusic(bool flag)
    {
        setInt(music, flag ? 1 : 0);
    }

    public bool getAdsTracking()
    {
        return getInt(adsTracking) == 1;
    }

    public void setAdsTracking(bool flag)
    {
        setInt(adsTracking, flag ? 1 : 0);
    }

    public int getRuns()
    {
        return getInt(runs);
    }

    public void increaseRuns()
    {
        setInt(runs, getRuns() + 1);
    }

    public void storeCurrentLanguage(SystemLanguage lang)
    {
        language.setValue(lang.ToString());
    }

    /// <summary>
    /// English when nothing readable is stored.
    /// </summary>
    public SystemLanguage getStoredLanguage()
    {
        SystemLanguage lang;
        string raw = (ObscuredString)language.getValue();
        return Enum.TryParse(raw, out lang) ? lang : SystemLanguage.English;
    }
}
