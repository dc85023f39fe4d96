/*
 * Holds references, set elsewhere, to a scroll area's RectTransform and its episode-select
 * buttons.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScrollContainer : MonoBehaviour
{
    public RectTransform RectTransformScrollContainer;

    public List<Button_PauseCanvas_EpisodeSelect> EpisodeItems;
}
