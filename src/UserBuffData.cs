/*
 * Pairs a buff id with its count; UserDataInfo keeps a list of these.
 */
using System;
using UnityEngine;

[Serializable]
public class UserBuffData
{
    public string id;
    public int cnt;
}
