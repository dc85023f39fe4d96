/*
 * A collectible banana that decides on Start whether its sprite is visible and reports a prize
 * amount, which ShowText displays as floating text.
 */
using UnityEngine;
using Assets.Scripts.Controllers;


namespace Assets.Scripts
{
    public class Banana : MonoBehaviour
    {
        private const float TextDuration = 1f;
        private const float TextDelay = 0f;
        private readonly Color _textColor = Color.yellow;
        private readonly Vector3 _textMoveDistance = Vector3.up;
        private int _amount;

        public void Start()
        {
            // Only an object named exactly Banana changes its sprite visibility. Outside the
            // infinite run, the sprite shows only when the stored maximum achieved level equals
            // the achieved-level value computed for the current level and episode.
            if (gameObject.name == "Banana")
            {
                if (QuadaLia.Instance.CurrentEpisode == EpisodeTypes.InfiniteRun)
                {
                    gameObject.GetComponent<SpriteRenderer>().enabled = true;
                }
                else
                {
                    gameObject.GetComponent<SpriteRenderer>().enabled =
                        QuadaLia.Instance.MaxAchievedLevel ==
                        LevelController.GetAchievedLevel(QuadaLia.Instance.CurrentLevel, QuadaLia.Instance.CurrentEpisode);
                }
            }
        }

        public int Amount
        {
            get
            {
                if (QuadaLia.Instance.CurrentEpisode == EpisodeTypes.InfiniteRun)
                {
                    _amount = QuadaLia.Instance.InfiniteRunnerController.CurrentBananaPrize;
                }
                else
                {
                    // Outside the infinite run, the prize is the integer value of the current
                    // episode enum, so the amount follows how the episode values are numbered.
                    _amount = (int)  QuadaLia.Instance.CurrentEpisode;
                }
                return _amount;
            }
        }

        public void ShowText()
        {
            MovingText.Move(transform.position, transform.position + _textMoveDistance, _textColor, string.Format("+{0}", Amount), TextDuration, TextDelay);
        }
    }
}
