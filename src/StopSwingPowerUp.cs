/*
 * A power-up that stops swings. It supplies the pop-up text and keeps a one-time trial flag and
 * per-level used flags in ObscuredPrefs. Use has the controller stop the swings, set its
 * swings-stopped flag and refresh the power-up display, then marks the trial as used.
 */
using Assets.Scripts.Controllers;
using i18n = Loc;
using CodeStage.AntiCheat.ObscuredTypes;

public class StopSwingPowerUp : IPowerUp {

    #region Properties

    public PowerUpTypes Type {
        get { return PowerUpTypes.StopSwing; }
    }

    public bool IsTrialUsed
    {
        get
        {
            // A key that has never been stored reads as false, so the trial is still on offer.
            return ObscuredPrefs.HasKey("SSTrial") && ObscuredPrefs.GetBool("SSTrial");
        }
        set
        {
            ObscuredPrefs.SetBool("SSTrial", value);
        }
    }

    #endregion

    #region Methods

    public string GetPopUpTitle()
    {
        return i18n.PowerUp_StopSwing;
    }

    public string GetPopUpDescription()
    {
        return i18n.PowerUp_StopSwingDesc;
    }

    public string GetPowerUpString(EpisodeTypes episode, int level)
    {
        // Level 3 yields "E", then the episode enum name, then "L3SS", which is distinct from the
        // spear power-up's "L3SSP".
        return string.Format("E{0}L{1}SS", episode, level);
    }

    public bool GetUsed(EpisodeTypes episode, int level) {
        var powerUp = GetPowerUpString(episode, level);
        return ObscuredPrefs.GetBool(powerUp);
    }

    public void Use(PowerUpController powerUpController) {
        powerUpController.StopSwings();
        powerUpController.IsSwingsStopped = true;
        powerUpController.ShowPowerUps();
        // The trial is marked used on every call, paid or not, so after the first use the trial is
        // never offered again.
        IsTrialUsed = true;
    }

    public void SetUsed(EpisodeTypes episode, int level, bool used) {
        var powerUp = GetPowerUpString(episode, level);
        ObscuredPrefs.SetBool(powerUp, used);
    }

    #endregion
}
