/*
 * Creates one of seven built-in level classes from the level number in the shared game state and
 * enters it; Unload clears it again. For numbers outside 0 to 6 no case matches, so whatever
 * currentLevel held is entered again, and with nothing held the call on null throws a
 * NullReferenceException.
 */
namespace Valvozo.Levels
{
    public class LevelManagerStatic
    {
        GameStateValvozo gameState;
        int LevelNumber { get { return gameState.LevelNumber; } set { gameState.LevelNumber = value; } }

        private LevelBase currentLevel = null;
        public LevelBase CurrentLevel { get { return currentLevel; } }

        public LevelManagerStatic(GameStateValvozo gameState)
        {
            this.gameState = gameState;
        }

        public void Load()
        {
            switch (LevelNumber)
            {
                case 0:
                    currentLevel = new LaserBarf.LevelLaserBarf(gameState);
                    break;
                case 1:
                    currentLevel = new Music.LevelMusic(gameState);
                    break;
                case 2:
                    currentLevel = new Rails.LevelRails(gameState);
                    break;
                case 3:
                    currentLevel = new Volcano.LevelVolcano(gameState);
                    break;
                case 4:
                    currentLevel = new WackaMole.LevelMole(gameState);
                    break;
                case 5:
                    currentLevel = new Hive.LevelHive(gameState);
                    break;
                case 6:
                    currentLevel = new ThreeEye.LevelThreeEye(gameState);
                    break;
            }
            IxmeRen.CEDebug.WriteLine("Entering level...");
            currentLevel.Enter();
        }

        /// <summary>
        /// Clears the current level without replacing it, so CurrentLevel still returns the cleared
        /// instance.
        /// </summary>
        internal void Unload()
        {
            currentLevel.Clear();
        }
    }
}
