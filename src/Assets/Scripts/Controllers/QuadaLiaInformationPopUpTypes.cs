namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// The pop-ups UIController opens. PowerUp is the name PowerUp_PopUp closes PowerUpPopUp by.
    /// </summary>
    public enum QuadaLiaInformationPopUpTypes
    {
        None,
        NotEnoughBananaPopUp,
        GeneralInformationPopUp,
        RecordingOptionsPopUp,
        PowerUpPopUp,
        PowerUp = PowerUpPopUp,
        FreeRunPopUp,
        StoreBananaOptionsPopUp,
        NoAdsRemainingPopup,
        CostumeUnlockedPopup
    }
}
