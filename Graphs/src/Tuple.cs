/*
 * Holds three values of any types in public fields that Unity serializes; MapUtils builds one per
 * graph edge from two tile names and an edge type.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Tuple<T, U, V>
{
    [SerializeField]
    public T Item1;
    [SerializeField]
    public U Item2;
    [SerializeField]
    public V Item3;

    public Tuple() { }
    public Tuple(T item1, U item2, V item3) 
    {
        Item1 = item1;
        Item2 = item2;
        Item3 = item3;
    }
}
