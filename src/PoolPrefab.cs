/*
 * Serializable entry that pairs a tag and a prefab with a pool size, editable in the inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class PoolPrefab
{
	public string tag;

	public GameObject prefab;

	public int size;
}
