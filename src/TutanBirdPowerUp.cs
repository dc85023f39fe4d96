/*
 * A power-up reported as the TutanBird type that shows the head-start title and description. It
 * keeps a one-time trial flag under its own key and per-level used flags in ObscuredPrefs. Use
 * only asks the controller to fly with the bird and then marks the trial as used. Unlike the stop
 * power-ups, it sets no controller flag and does not refresh the power-up display.
 */
using Assets.Scripts.Controllers;
using i18n = Loc;
using CodeStage.AntiCheat.ObscuredTypes;

public class TutanBirdPowerUp : IPowerUp {

    #region Properties

    public PowerUpTypes Type {
        get { return PowerUpTypes.TutanBird; }
    }

    public bool IsTrialUsed
    {
        get
        {
            // A missing key counts as an unused trial.
            return ObscuredPrefs.HasKey("HSTrial") && ObscuredPrefs.GetBool("HSTrial");
        }
        set
        {
            ObscuredPrefs.SetBool("HSTrial", value);
        }
    }

    #endregion

    #region Methods

    public string GetPopUpTitle() {
        return i18n.PowerUp_HeadStart;
    }

    public string GetPopUpDescription() {
        return i18n.PowerUp_HeadStartDesc;
    }

    public string GetPowerUpString(EpisodeTypes episode, int level)
    {
        // Level 3 yields "E", then the episode enum name, then "L3TB", and TB is a different
        // suffix from the HS used by the trial key.
        return string.Format("E{0}L{1}TB", episode, level);
    }

    public bool GetUsed(EpisodeTypes episode, int level) {
        var powerUp = GetPowerUpString(episode, level);
        return ObscuredPrefs.GetBool(powerUp);
    }

    public void Use(PowerUpController powerUpController) {
        powerUpController.FlyWithTutanBird();
        IsTrialUsed = true;
    }

    public void SetUsed(EpisodeTypes episode, int level, bool used) {
        var powerUp = GetPowerUpString(episode, level);
        ObscuredPrefs.SetBool(powerUp, used);
    }

    #endregion
}
