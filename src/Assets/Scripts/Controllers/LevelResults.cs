/*
 * How a level attempt ends: success, death, or the time limit exceeded.
 */
namespace Assets.Scripts.Controllers
{
    public enum LevelResults
    {
        Succeeded,
        Died,
        TimeLimitExceeded
    }
}
