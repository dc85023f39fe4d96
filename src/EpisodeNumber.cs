/*
 * Keeps an episode count in a ScriptableObject singleton loaded from Resources, falling back to a
 * fresh in-memory instance whose count starts at 1.
 */
using UnityEngine;

public sealed class EpisodeNumber : ScriptableObject
{
    const string assetName = "EpisodeCount";
    const string assetPath = "Resources";
    const string assetExtension = ".asset";

    private static EpisodeNumber instance;

    [SerializeField]
    private int m_NumberOfEpisode = 1;

    public int Get
    {
        get { return m_NumberOfEpisode; }
        set
        {
            m_NumberOfEpisode = value;
            DirtyEditor();
        }
    }

    public static EpisodeNumber Instance
    {
        get
        {
            if (instance == null)
            {
                // Looks for an asset named EpisodeCount in the Resources folders. The result is
                // cached, so later reads skip the load.
                instance = Resources.Load(assetName) as EpisodeNumber;
                if (instance == null)
                {
                    // If not found, create the ScriptableObject.
                    instance = CreateInstance<EpisodeNumber>();
                }
            }

            return instance;
        }
    }

    public static void DirtyEditor()
    {

    }
}
