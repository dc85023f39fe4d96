namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// A paid power-up: its pop-up texts, its one free trial, whether it was used on a level, and
    /// its effect.
    /// </summary>
    public interface IPowerUp
    {
        PowerUpTypes Type { get; }

        bool IsTrialUsed { get; set; }

        string GetPopUpTitle();

        string GetPopUpDescription();

        bool GetUsed(EpisodeTypes episode, int level);

        void SetUsed(EpisodeTypes episode, int level, bool used);

        void Use(PowerUpController powerUpController);
    }
}
