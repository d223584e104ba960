/*
 * Serializable pool entry pairing a name and prefab with an integer size.
 */
using UnityEngine;

[System.Serializable]
public class Pool
{
    public string name;
    public GameObject prefab;
    public int size;
}
