using IxmeRen;

namespace Valvozo
{
    /// <summary>
    /// The game: the engine app with the menu, game and credits states, starting at the menu.
    /// Remembers which of the seven levels have been beaten while it runs.
    /// </summary>
    public class GameAppValvozo : EngineApp
    {
        private string level;
        private bool[] levelsComplete = new bool[7];

        /// <param name="level">The level named on the command line, or null.</param>
        public GameAppValvozo(string level)
        {
            this.level = level;
        }

        /// <summary>Whether each level (0 to 6) has been beaten.</summary>
        public bool[] LevelsComplete { get { return levelsComplete; } }

        public override void Init()
        {
            GameStateValvozo game = new GameStateValvozo(this, level);
            GameState = game;
            MenuState menu = new MenuState(this);

            StateMgr.AddState(menu);
            StateMgr.AddState(game);
            StateMgr.AddState(new CreditsState(this));
            StateMgr.Start(menu);
        }
    }
}
