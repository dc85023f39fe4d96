/*
 * A power-up that stops fire. It supplies the pop-up text and keeps a one-time trial flag and
 * per-level used flags in ObscuredPrefs. Use has the controller stop the fire, set its
 * fire-stopped flag and refresh the power-up display, then marks the trial as used.
 */
using Assets.Scripts.Controllers;

using i18n = Loc;
using CodeStage.AntiCheat.ObscuredTypes;

public class StopFirePowerUp : IPowerUp {

    #region Properties

    public PowerUpTypes Type {
        get { return PowerUpTypes.StopFire; }
    }

    public bool IsTrialUsed
    {
        get
        {
            // The HasKey check makes a key that has never been written count as an unused trial.
            return ObscuredPrefs.HasKey("SFTrial") && ObscuredPrefs.GetBool("SFTrial");
        }
        set
        {
            ObscuredPrefs.SetBool("SFTrial", value);
        }
    }

    #endregion

    #region Methods
    
    public string GetPopUpTitle() {
        return i18n.PowerUp_StopFire;
    }

    public string GetPopUpDescription() {
        return i18n.PowerUp_StopFireDesc;
    }

    public string GetPowerUpString(EpisodeTypes episode, int level)
    {
        // Level 3 yields "E", then the episode enum name, then "L3SF", and the SF suffix separates
        // these keys from other power-ups' keys.
        return string.Format("E{0}L{1}SF", episode, level);
    }

    public bool GetUsed(EpisodeTypes episode, int level) {
        var powerUp = GetPowerUpString(episode, level);
        return ObscuredPrefs.GetBool(powerUp);
    }

    public void Use(PowerUpController powerUpController) {
        powerUpController.StopFire();
        powerUpController.IsFireStopped = true;
        powerUpController.ShowPowerUps();
        // The trial flag is set on every use, whether that use was the trial or a paid one.
        IsTrialUsed = true;
    }

    public void SetUsed(EpisodeTypes episode, int level, bool used) {
        var powerUp = GetPowerUpString(episode, level);
        ObscuredPrefs.SetBool(powerUp, used);
    }

    #endregion
}
