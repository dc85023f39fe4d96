namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// The panel the UI shows. Playing a level is one state under six names: OpenGamePanel sets
    /// Game, while VictoryManager tests InGame, TutorialActions Play, EveryplayController
    /// Gameplay, the hazard sounds MainPanel and InputController None.
    /// </summary>
    public enum Panels
    {
        None,
        Game = None,
        InGame = None,
        Play = None,
        Gameplay = None,
        MainPanel = None,
        Welcome,
        LevelSelect,
        Pause,
        Victory,
        Store,
        Wardrobe,
        Rate,
        Info,
        Tutorial
    }
}
