/*
 * Reasons a player death is given: the hazards, Time, or Tutorial.
 */
namespace Assets.Scripts.Controllers
{
    public enum DeathReason
    {
        Block,
        Water,
        Fire,
        Pendulum,
        Time,
        Tutorial
    }
}
