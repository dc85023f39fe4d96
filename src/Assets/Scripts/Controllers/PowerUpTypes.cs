namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// Stored as one byte in clientconstants. Armor is the tutorial's name for the power-up
    /// against fire deaths, StopFire.
    /// </summary>
    public enum PowerUpTypes
    {
        StopFire = 0,
        Armor = StopFire,
        StopSwing = 1,
        TutanBird = 2,
        ExtraTime = 3,
        JawStopper = 4,
        NoBats = 5
    }
}
