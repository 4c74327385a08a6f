/*
 * Decides, for each level reached, whether a smok appears and with what energy and diamond reward.
 * checkCreateSmok asks checkOnLevel, creates a single smok scaled by the board's layer count if
 * none exists, shows a warning for low energy, plays a sound and reports true.
 */
using UnityEngine;

public class SmokManager : MonoBehaviour
{
    public GameObject smokPrefab;
    protected AnimatedSmok currentSmok;
    protected float currentEnergyMultiplier = 1;

    /// <summary>
    /// Scripted levels. A level's index in this table selects its entry in diamondsVals and
    /// energies, with both clamped to their last entry.
    /// </summary>
    public int[] levelsForSmok = new int[]{ 3,8,13, 17,21,25,28,31, 33,35, 37};
    public ulong[] diamondsVals = new ulong[]{ 10, 8,6, 5,3, 2,2};
    public int[] energies = new int[]{ 5,8,10,12, 15,20};

    public bool checkCreateSmok(int currentLevel, Board board)
    {
        ulong diamonds;
        int energy;
        bool hasDiamonds;
        if (checkOnLevel(currentLevel, out diamonds, out energy,out hasDiamonds))
        {
            int layers = board.getBlockLevel().getLayers();
            // For example, 4 layers give a scale of 1 and 8 layers give 2^0.9, about 1.87.
            float scaleMul = Mathf.Pow(layers / 4.0f, 0.9f);

            // Only one smok is kept. Later triggers reuse it without re-initialising it.
            if (currentSmok == null)
            {
                GameObject newSmok = GameObject.Instantiate(smokPrefab);
                currentSmok = newSmok.GetComponent<AnimatedSmok>();
                currentSmok.transform.parent = transform;
                currentSmok.transform.localScale *= scaleMul;
                currentSmok.init(board.getBottomLeftPlayableCell().transform.position, board.getTopRightPlayableCell().transform.position,
                    GameEngine.instance.followCamera.getLeftSide(), GameEngine.instance.followCamera.getRightSide(), energy, diamonds,hasDiamonds);
            }
            if (energy < 10)
            {
                GameEngine.instance.showSmokWarning();
            }
            SoundEngine.getInstance().playUIExternal(UIExternal.DRAGON_WATCH);
            return true;
        }
        return false;

    }

    public AnimatedSmok getCurrentSmok()
    {
        return currentSmok;
    }

    /// <summary>
    /// For example, index 8 is clamped to index 6 and returns 2 diamonds.
    /// </summary>
    protected ulong getDiamondsForSmok(int ind)
    {
        if (ind >= diamondsVals.Length)
        {
            ind = diamondsVals.Length - 1;
        }
        return diamondsVals[ind];
    }

    protected bool checkOnLevel(int lev, out ulong diamonds, out int energy,out bool hasDiamonds)
    {
        diamonds = 0;
        energy = 5;
        hasDiamonds = true;
        // Beyond the last scripted level (37), a smok appears on odd levels only. Diamonds are 1
        // plus the truncated value of Random.value × 2, energy takes the last table entry, and the
        // diamond reward has a 30% chance.
        if (lev > levelsForSmok[levelsForSmok.Length-1])
        {
            if (lev % 2 == 1)
            {
                diamonds = 1 + (ulong)(Random.value * 2);
                energy = energies[energies.Length - 1];
                hasDiamonds = Random.value < 0.3f;
                return true;
            }
            return false;
        }
        for (int i = 0; i < levelsForSmok.Length; i++)
        {
            // For example, level 13 is index 2, which gives 6 diamonds, 10 energy and diamonds on.
            // Level 33 is index 8, which gives 2 diamonds, 20 energy and a 50% diamond chance.
            if (levelsForSmok[i] == lev)
            {
                diamonds = getDiamondsForSmok(i);
                // Indices past the energies table use its last entry.
                energy = energies[Mathf.Min(i, energies.Length - 1)];
                hasDiamonds = i % 2 == 0;
                // Past index 5 an even index carries diamonds only half the time.
                if (i > 5) {
                    if (hasDiamonds) {
                        hasDiamonds = Random.value < 0.5f;
                    }
                }
                return true;
            }
        }
        return false;
    }
}
