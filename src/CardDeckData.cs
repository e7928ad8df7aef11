/*
 * Wraps one deck as an array of strings, stored by reference and not copied.
 */
using System;
using UnityEngine;

[Serializable]
public class CardDeckData
{
    public string[] cards;

    public CardDeckData() {}
    public CardDeckData(string[] cards) 
    {
        this.cards = cards;
    }
}
