/*
 * Shows one aquarium's entry in a world list. init stores the AquariumData and its name.
 * updateStats swaps the locked and unlocked backgrounds by purchase state and fills the people,
 * income and completion texts. onPressed selects the aquarium only if the most recent updateStats
 * found it bought.
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldButton : MonoBehaviour
{
    public Text peopleCounter;
    public Text income;
    public Text completed;

    protected bool locked;

    public Text worldName;

    public GameToolkit.Localization.LocalizedText completedLab;

    public GameObject lockedBack;
    public GameObject unlockedBack;

    protected AquariumData aquarium;

    public void init(AquariumData aq)
    {
        aquarium = aq;

        worldName.text = aquarium.aquariumName;
    }

    public void updateStats()
    {
        locked = !GameEngine.instance.playerVals.hasBoughtAquarium(aquarium.dataId);
        lockedBack.SetActive(locked);
        unlockedBack.SetActive(!locked);
        // When locked, the stat texts are left as they were.
        if (locked)
        {
            return;
        }
        int people =GameEngine.instance.getPeopleForAquarium(aquarium);
        var money =GameEngine.instance.getIncomeForAquarium(aquarium);
        int complet =GameEngine.instance.getCompletnessForAquarium(aquarium);

        peopleCounter.text = people.ToString();
        income.text = GameEngine.instance.formatMoney(money , true);
        // A completeness of 75 displays as "75% " followed by the localized label.
        completed.text = complet+"% "+completedLab.Value;
    
    }

    public void onPressed()
    {
        if (!locked)
        {
            GameEngine.instance.selectAquarium(aquarium);
        }
    }
}
