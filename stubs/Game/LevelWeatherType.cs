// Stand-in for the game's LevelWeatherType: the weathers of a moon.
public enum LevelWeatherType
{
    None = -1,
    DustClouds,
    Rainy,
    Stormy,
    Foggy,
    Flooded,
    Eclipsed
}
