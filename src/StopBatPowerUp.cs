/*
 * A power-up that stops bats, reported as the NoBats type. It supplies the pop-up text and keeps a
 * one-time trial flag and per-level used flags in ObscuredPrefs. Use has the controller stop the
 * bats, set its bat-stopped flag and refresh the power-up display, then marks the trial as used.
 */
using Assets.Scripts.Controllers;
using i18n = Loc;
using CodeStage.AntiCheat.ObscuredTypes;

public class StopBatPowerUp : IPowerUp {

    #region Properties

    public PowerUpTypes Type {
        get { return PowerUpTypes.NoBats; }
    }

    public bool IsTrialUsed
    {
        get
        {
            // A missing key reads as an unused trial, so the trial stays available until Use first
            // stores true.
            return ObscuredPrefs.HasKey("SBTrial") && ObscuredPrefs.GetBool("SBTrial");
        }
        set
        {
            ObscuredPrefs.SetBool("SBTrial", value);
        }
    }

    #endregion

    #region Methods

    public string GetPopUpTitle() {
        return i18n.PowerUp_NoBats;
    }

    public string GetPopUpDescription() {
        return i18n.PowerUp_NoBatsDesc;
    }

    public string GetPowerUpString(EpisodeTypes episode, int level)
    {
        // The episode formats as its enum name, so level 3 yields "E", then that name, then
        // "L3SB". The SB suffix keeps these keys apart from other power-ups' keys.
        return string.Format("E{0}L{1}SB", episode, level);
    }

    public bool GetUsed(EpisodeTypes episode, int level) {
        var powerUp = GetPowerUpString(episode, level);
        return ObscuredPrefs.GetBool(powerUp);
    }

    public void Use(PowerUpController powerUpController) {
        powerUpController.StopBats();
        powerUpController.IsBatStopped = true;
        powerUpController.ShowPowerUps();
        IsTrialUsed = true;
    }

    public void SetUsed(EpisodeTypes episode, int level, bool used) {
        var powerUp = GetPowerUpString(episode, level);
        ObscuredPrefs.SetBool(powerUp, used);
    }

    #endregion
}
