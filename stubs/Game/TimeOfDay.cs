// Stand-in for the game's clock of the day on a moon.
using System.Runtime.CompilerServices;
using Unity.Netcode;
using UnityEngine;

public class TimeOfDay : NetworkBehaviour
{
    public static TimeOfDay Instance { get; private set; }

    public int hour;
    public int numberOfHours = 18;
    public float currentDayTime;
    public float totalTime = 1080f;
    public float normalizedTimeOfDay;
    public bool currentDayTimeStarted;

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>An hour of the day has passed.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnHourChanged(int amount = 1)
    {
        hour += amount;
        normalizedTimeOfDay = Mathf.Clamp01((float)hour / numberOfHours);
        currentDayTime = normalizedTimeOfDay * totalTime;
    }
}
