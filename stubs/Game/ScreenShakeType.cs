// Stand-in for the game's ScreenShakeType: how hard the camera shakes.
public enum ScreenShakeType { Small, Big, Long, VeryStrong }
