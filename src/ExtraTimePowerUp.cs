/*
 * Implements the ExtraTime power-up: it supplies its localized texts and records in ObscuredPrefs
 * whether the free trial was used and whether the power-up was used on each episode and level. Use
 * adds time through the controller, refreshes the shown power-ups and marks the trial as used.
 */
using Assets.Scripts.Controllers;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class ExtraTimePowerUp : IPowerUp
{
    public PowerUpTypes Type
    {
        get
        {
            return PowerUpTypes.ExtraTime;
        }
    }
    public bool IsTrialUsed
    {
        // A missing key counts as unused.
        get { return ObscuredPrefs.HasKey("ETTrial") && ObscuredPrefs.GetBool("ETTrial"); }
        set { ObscuredPrefs.SetBool("ETTrial", value); }
    }
    public string GetPopUpTitle()
    {
        return Loc.PowerUp_ExtraTime;
    }
    public string GetPopUpDescription()
    {
        return Loc.PowerUp_ExtraTimeDesc;
    }
    
    public string GetPowerUpString(EpisodeTypes episode, int level)
    {
        // The episode appears as its enum name, so the key differs per episode and per level.
        return string.Format("E{0}L{1}ET", episode, level);
    }
    public bool GetUsed(EpisodeTypes episode, int level)
    {
        var info = GetPowerUpString(episode, level);
        return ObscuredPrefs.GetBool(info);
    }

    public void Use(PowerUpController powerUpController)
    {
        powerUpController.AddExtraTime();
        powerUpController.ShowPowerUps();
        IsTrialUsed = true;
    }

    public void SetUsed(EpisodeTypes episode, int level, bool used)
    {
        var info = GetPowerUpString(episode, level);
        ObscuredPrefs.SetBool(info, used);
    }
}
