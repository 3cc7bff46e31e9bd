// Stand-in for the game's camera shake strengths.
public enum ScreenShakeType { Big, Small, Long, VeryStrong }
