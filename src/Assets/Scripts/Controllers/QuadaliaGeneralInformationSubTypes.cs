namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// Kind of general information pop-up. The value indexes
    /// Window_PopUp_GeneralInformation.SpritesGeneralInformation; None (0) shows no icon.
    /// </summary>
    public enum QuadaliaGeneralInformationSubTypes
    {
        None,
        Successful,
        Fail,
        BananaEarned,
        InternetConnectionError,
        NotEnoughBananas,
        Time,
        ComingSoon,
        FreeRun
    }
}
