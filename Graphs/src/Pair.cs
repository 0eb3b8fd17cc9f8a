/*
 * Holds two values of any types in public fields that Unity serializes with its owner.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Pair<T,U>
{
    [SerializeField]
    public T first;
    [SerializeField]
    public U second;

    public Pair() { }
    public Pair(T first, U second) 
    {
        this.first = first; 
        this.second=second;
    }
}
