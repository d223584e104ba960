/*
 * ScriptableObject asset, created from the Game/PoolSettings menu, holding pool entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Game/PoolSettings", fileName = "PoolSettings")]
public class PoolSettings : ScriptableObject
{
    public List<Pool> pools;
}
