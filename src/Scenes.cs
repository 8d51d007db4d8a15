/// <summary>
/// Holds the scene name strings for home, level select and game.
/// </summary>
public static class Scenes
{
  public static string HOME = "Home";
  public static string LEVEL_SELECT = "LevelSelect";
  public static string GAME = "Game";
}
