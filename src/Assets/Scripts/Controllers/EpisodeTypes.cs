namespace Assets.Scripts.Controllers
{
    /// <summary>
    /// Episodes by number, from 1: the value names the scene Episode{n}, each episode holds the
    /// 15 levels after those of the one before, and QuadaLia.MaxAchievedEpisode counts the same
    /// way. None (0) means not loaded yet; Jungle is the first episode under its other name.
    /// InfiniteRun loads the scene Infinite; its value stays clear of 6, the episode count that
    /// MaxAchievedEpisode reaches once the last level is beaten.
    /// </summary>
    public enum EpisodeTypes
    {
        None = 0,
        River = 1,
        Jungle = River,
        Swamp = 2,
        Volcano = 3,
        Horror = 4,
        Temple = 5,
        InfiniteRun = 10
    }
}
