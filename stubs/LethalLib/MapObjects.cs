// Stand-in for the content-registration library's map objects module: a registered inside map object is put on the
// levels' spawnable map objects, with its spawn curve, when the game starts (StartOfRound.Awake).
using System;
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace LethalLib.Modules
{
    public class MapObjects
    {
        public class RegisteredMapObject { public SpawnableMapObject mapObject; public Levels.LevelTypes levels; public Func<SelectableLevel, AnimationCurve> spawnRateFunction; }

        public static readonly List<RegisteredMapObject> mapObjects = new List<RegisteredMapObject>();

        public static void RegisterMapObject(SpawnableMapObject mapObject, Levels.LevelTypes levels, Func<SelectableLevel, AnimationCurve> spawnRateFunction = null)
        {
            NetworkPrefabs.RegisterNetworkPrefab(mapObject.prefabToSpawn);
            mapObjects.Add(new RegisteredMapObject { mapObject = mapObject, levels = levels, spawnRateFunction = spawnRateFunction });
        }

        [HarmonyPatch(typeof(StartOfRound), "Awake")]
        [HarmonyPostfix]
        private static void AddToLevels(StartOfRound __instance)
        {
            foreach (var level in __instance.levels)
                foreach (var m in mapObjects.Where(m => Levels.Selects(m.levels, level) && !level.spawnableMapObjects.Any(x => x.prefabToSpawn == m.mapObject.prefabToSpawn)))
                {
                    var curve = m.spawnRateFunction?.Invoke(level) ?? m.mapObject.numberToSpawn;
                    var spawnable = new SpawnableMapObject { prefabToSpawn = m.mapObject.prefabToSpawn, numberToSpawn = curve, spawnFacingAwayFromWall = m.mapObject.spawnFacingAwayFromWall, spawnFacingWall = m.mapObject.spawnFacingWall };
                    level.spawnableMapObjects = level.spawnableMapObjects.Append(spawnable).ToArray();
                }
        }
    }
}
