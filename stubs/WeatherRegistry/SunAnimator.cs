// Stand-in for the weather registry's sun animator patch: the sun animation of the weather in force.
using System.Runtime.CompilerServices;

namespace WeatherRegistry.Patches
{
    public static class SunAnimator
    {
        public static LevelWeatherType CurrentWeather { get; private set; } = LevelWeatherType.None;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OverrideSunAnimator(LevelWeatherType weatherType)
        {
            CurrentWeather = weatherType;
        }
    }
}
