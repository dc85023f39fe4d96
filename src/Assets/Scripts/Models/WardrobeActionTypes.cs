namespace Assets.Scripts.Models
{
    /// <summary>
    /// What the wardrobe's action button asks for. Use is the name WardrobeManager raises for
    /// Wear, which WardrobeController handles.
    /// </summary>
    public enum WardrobeActionTypes
    {
        Buy,
        Wear,
        Use = Wear
    }
}
