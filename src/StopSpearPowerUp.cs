/*
 * A power-up that stops spears, reported as the JawStopper type with the jaw-stopper texts. It
 * keeps a one-time trial flag and per-level used flags in ObscuredPrefs. Use has the controller
 * stop the spears, set its spear-stopped flag and refresh the power-up display, then marks the
 * trial as used.
 */
using Assets.Scripts.Controllers;
using i18n = Loc;
using CodeStage.AntiCheat.ObscuredTypes;

public class StopSpearPowerUp : IPowerUp {

    #region Properties

    public PowerUpTypes Type {
        get { return PowerUpTypes.JawStopper; }
    }

    public bool IsTrialUsed
    {
        get
        {
            // An absent key counts as an unused trial, so the trial stays available until Use runs
            // once.
            return ObscuredPrefs.HasKey("SSPTrial") && ObscuredPrefs.GetBool("SSPTrial");
        }
        set
        {
            ObscuredPrefs.SetBool("SSPTrial", value);
        }
    }

    #endregion

    #region Methods

    public string GetPopUpTitle() {
        return i18n.PowerUp_JawStopper;
    }

    public string GetPopUpDescription() {
        return i18n.PowerUp_JawStopperDesc;
    }

    public string GetPowerUpString(EpisodeTypes episode, int level)
    {
        // The SSP suffix differs from the swing power-up's SS, so level 3 gives "E", then the
        // episode name, then "L3SSP", and the two never share a key.
        return string.Format("E{0}L{1}SSP", episode, level);
    }

    public bool GetUsed(EpisodeTypes episode, int level) {
        var powerUp = GetPowerUpString(episode, level);
        return ObscuredPrefs.GetBool(powerUp);
    }

    public void Use(PowerUpController powerUpController) {
        powerUpController.StopSpear();
        powerUpController.IsSpearStopped = true;
        powerUpController.ShowPowerUps();
        IsTrialUsed = true;
    }

    public void SetUsed(EpisodeTypes episode, int level, bool used) {
        var powerUp = GetPowerUpString(episode, level);
        ObscuredPrefs.SetBool(powerUp, used);
    }

    #endregion
}
