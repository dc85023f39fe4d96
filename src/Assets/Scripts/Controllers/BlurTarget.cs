/*
 * What a blur covers: the game view or the GUI.
 */
namespace Assets.Scripts.Controllers
{
    public enum BlurTarget
    {
        Game,
        GUI
    }
}
