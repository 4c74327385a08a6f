using UnityEngine;

/// <summary>
/// Base of every card's data (creatures, worlds, boosters); dataId is its index among its kind.
/// </summary>
public class CardData : MonoBehaviour
{
    public int dataId;
}
