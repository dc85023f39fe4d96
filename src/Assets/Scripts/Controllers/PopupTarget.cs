/*
 * Whether a pop-up opens over the game or over the GUI.
 */
namespace Assets.Scripts.Controllers
{
    public enum PopupTarget
    {
        OverGame,
        OverGui
    }
}
