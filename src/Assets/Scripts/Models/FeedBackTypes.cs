/*
 * Kinds of player feedback the game tells apart: Positive, Negative and Rated.
 */
namespace Assets.Scripts.Models
{
    public enum FeedBackTypes
    {
        Positive,
        Negative,
        Rated
    }
}
