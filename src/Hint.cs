using UnityEngine;

/// <summary>
/// One of the talking king's tutorial speech bubbles. A time of -1 means it stays until hidden.
/// </summary>
public class Hint : MonoBehaviour
{
    public TutorialHint hintType;
    public float time = -1;
    public float churkaYModif;

    public void show()
    {
        gameObject.SetActive(true);
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }
}
