namespace DungeonChess.Tests
{
    /// <summary>
    /// Loads the config and the prefabs once, as GameStateManager.Switch does at the start.
    /// </summary>
    public static class Game
    {
        // Each test run starts as a first run of the game: no save.
        static Game()
        {
            UnityEngine.PlayerPrefs.DeleteAll();
        }

        public static void Ready()
        {
            if (!SuperConfig.IsDone)
            {
                SuperConfig.LoadAsync(null);
            }
            if (!SuperResource.IsDone)
            {
                SuperResource.LoadAsync();
            }
        }
    }
}
