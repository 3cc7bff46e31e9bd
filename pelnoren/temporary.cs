/*
 * Declares an empty Unity component with no fields or behaviour.
 */
using BepInEx;
using HarmonyLib;
using pelnoren;
using UnityEngine;

namespace pelnoren;

public class temporary : MonoBehaviour
{
}
