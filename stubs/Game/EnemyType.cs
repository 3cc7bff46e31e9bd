// Stand-in for the game's EnemyType and Item definitions.
using System.Collections.Generic;
using UnityEngine;

public class EnemyType : ScriptableObject
{
    public string enemyName = "";
    public GameObject enemyPrefab;
    public float PowerLevel = 1f;
    public int MaxCount = 1;
    public int numberSpawned;
    public bool isOutsideEnemy;
    public bool isDaytimeEnemy;
    public bool canDie = true;
    public bool destroyOnDeath;
    public bool canBeStunned = true;
    public float stunTimeMultiplier = 1f;
    public float doorSpeedMultiplier = 1f;
    public AnimationCurve probabilityCurve = new AnimationCurve();
}

public class Item : ScriptableObject
{
    public string itemName = "";
    public int itemId;
    public GameObject spawnPrefab;
    public bool isScrap;
    public int creditsWorth;
    public int minValue;
    public int maxValue;
    public float weight = 1f;
    public bool twoHanded;
    public bool isDefensiveWeapon;
    public bool canBeGrabbedBeforeGameStart;
    public List<string> spawnPositionTypes = new List<string>();
}
