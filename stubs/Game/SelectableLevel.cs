// Stand-in for the game's SelectableLevel: a moon with its name, risk level and spawn lists.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SelectableLevel : ScriptableObject
{
    public string PlanetName = "";
    public string sceneName = "";
    public int levelID;
    public string riskLevel = "";
    public LevelWeatherType currentWeather = LevelWeatherType.None;
    public List<SpawnableEnemyWithRarity> Enemies = new List<SpawnableEnemyWithRarity>();
    public List<SpawnableEnemyWithRarity> OutsideEnemies = new List<SpawnableEnemyWithRarity>();
    public List<SpawnableEnemyWithRarity> DaytimeEnemies = new List<SpawnableEnemyWithRarity>();
    public List<SpawnableItemWithRarity> spawnableScrap = new List<SpawnableItemWithRarity>();
    public SpawnableMapObject[] spawnableMapObjects = new SpawnableMapObject[0];
}

[Serializable]
public class SpawnableEnemyWithRarity
{
    public EnemyType enemyType;
    public int rarity;
}

[Serializable]
public class SpawnableItemWithRarity
{
    public Item spawnableItem;
    public int rarity;
}

[Serializable]
public class SpawnableMapObject
{
    public GameObject prefabToSpawn;
    public AnimationCurve numberToSpawn = new AnimationCurve();
    public bool spawnFacingAwayFromWall;
    public bool spawnFacingWall;
    public bool spawnWithBackToWall;
    public bool spawnWithBackFlushAgainstWall;
    public bool requireDistanceBetweenSpawns;
    public bool disallowSpawningNearEntrances;
}
