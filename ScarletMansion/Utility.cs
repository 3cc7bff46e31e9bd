namespace ScarletMansion
{
    public static class Utility
    {
        /// <summary>The clock on the moon: the day starts at 6:00 and runs its hours.</summary>
        public static (int hour, int minute, int second) GetTime()
        {
            var timeOfDay = TimeOfDay.Instance;
            int seconds = (int)(timeOfDay.normalizedTimeOfDay * timeOfDay.numberOfHours * 3600f) + 6 * 3600;
            return (seconds / 3600, seconds / 60 % 60, seconds % 60);
        }
    }
}
