/*
 * Runs the in-level power-ups: Start builds six IPowerUp objects, GetAvailableTypesOnLevel decides
 * which ones are offered, and the purchase flow charges a free trial or bananas before applying
 * the effect. A purchase goes Activate, which stores the chosen type and opens the popup, then
 * UsePowerUp, which checks the trial or the price, then AfterUsePowerUp once the popup has closed,
 * which pays, calls Use on the matching power-up and raises PowerUpActivated. Used flags live
 * inside each IPowerUp and are keyed by the level controller's current episode and level. Most
 * methods therefore need EpisodeStarted to have run first. The bird power-up is a chain of
 * LeanTween callbacks: FlyWithTutanBird, then GoToStone, then GoBird.
 */
using System.Collections.Generic;
using Assets.Scripts.Helpers;
using Assets.Scripts.PowerUp;
using Spine.Unity;
using UnityEngine;

namespace Assets.Scripts.Controllers
{
    public class PowerUpController : MonoBehaviour
    {
        private CharacterController _characterController;
        private PowerUpTypes _currentPowerUpType;
        /// <summary>
        /// Local x of the bird captured in Start. Each fly-in tween starts from this value, even
        /// after GoBird has sent the bird far off to the right.
        /// </summary>
        private float _initialBirdPosition;

        /// <summary>
        /// Assigned only in EpisodeStarted, not in Start. Anything that reads it before an episode
        /// has started gets null.
        /// </summary>
        private LevelController _levelController;
        private UIController _uiController;
        private List<IPowerUp> PowerUpList;

        /// <summary>
        /// Static event, raised in AfterUsePowerUp after the power-up has been paid for and its Use
        /// has run.
        /// </summary>
        public static event System.Action<PowerUpTypes> PowerUpActivated;

        /// <summary>
        /// Four hazard flags that ResetPowerUpBooleans clears together.
        /// </summary>
        public bool IsFireStopped;
        public bool IsSwingsStopped;
        public bool IsBatStopped;
        public bool IsSpearStopped;
        public PowerUp_PopUp PowerUpPopUp;
        public List<PowerUpEntry> PowerUpEntries = new List<PowerUpEntry>();
        public SkeletonAnimation TutanBirdAnimation;

        /// <summary>
        /// Direct references to the same objects held in PowerUpList. They let the per-type methods
        /// and GetAvailableTypesOnLevel reach one power-up without searching the list.
        /// </summary>
        private IPowerUp extraTimePowerUp;
        private IPowerUp stopFirePowerUp;
        private IPowerUp stopSpearPowerUp;
        private IPowerUp stopSwingPowerUp;
        private IPowerUp tutanBirdPowerUp;
        private IPowerUp stopBatPowerUp;

        private void OnEnable()
        {
            // The event is static, so the handler is removed again in OnDisable. Otherwise a
            // disabled or destroyed controller would still be called.
            QuadaLia.EpisodeStarted += EpisodeStarted;
        }

        private void OnDisable()
        {
            QuadaLia.EpisodeStarted -= EpisodeStarted;
        }

        private void Start()
        {
            _initialBirdPosition = TutanBirdAnimation.transform.localPosition.x;

            _characterController = QuadaLia.Instance.CharacterController;
            _uiController = QuadaLia.Instance.UiController;

            // The list order is ExtraTime, StopFire, StopSpear, StopSwing, TutanBird, StopBat.
            // Every lookup by Type in this class takes the first match.
            PowerUpList = new List<IPowerUp>();
            extraTimePowerUp = new ExtraTimePowerUp();
            stopFirePowerUp = new StopFirePowerUp();
            stopSpearPowerUp = new StopSpearPowerUp();
            stopSwingPowerUp = new StopSwingPowerUp();
            tutanBirdPowerUp = new TutanBirdPowerUp();
            stopBatPowerUp = new StopBatPowerUp();

            PowerUpList.Add(extraTimePowerUp);
            PowerUpList.Add(stopFirePowerUp);
            PowerUpList.Add(stopSpearPowerUp);
            PowerUpList.Add(stopSwingPowerUp);
            PowerUpList.Add(tutanBirdPowerUp);
            PowerUpList.Add(stopBatPowerUp);
        }

        private void EpisodeStarted(EpisodeTypes episodeTypes)
        {
            _levelController = QuadaLia.Instance.LevelController;
        }

        public int GetPowerUpPrice(PowerUpTypes powerUpType)
        {
            // The base fee is multiplied by the episode's enum value. For example, a fee of 10 in
            // an episode whose value is 3 costs 30.
            var basePrice = Constants.PowerUpFees[powerUpType];
            return basePrice*(int) QuadaLia.Instance.CurrentEpisode;
        }

        public void FlyWithTutanBird()
        {
            // Marks the bird as used for this level, then blocks input, makes the character
            // immortal and stops the camera from following. The Rigidbody2D is made kinematic and
            // the collider a trigger, so physics does not fight the tweens that move the
            // character.
            SetPowerUpUsed(tutanBirdPowerUp, true);

            _characterController.IsInputBlocked = true;
            _characterController.IsQuadaliaFlying = true;
            _characterController.IsMortal = false;
            _levelController.HalfTime(true);
            _uiController.MainCamera.GetComponent<Camera2DFollow>().IsCameraFollow(false);

            _characterController.StartFlying();
            TutanBirdAnimation.gameObject.SetActive(true);
            TutanBirdAnimation.state.AddAnimation(1, "animation", true, 0.1f);
            _characterController.GetComponent<Rigidbody2D>().isKinematic = true;
            _characterController.GetComponent<BoxCollider2D>().isTrigger = true;

            // Stops any tween still running on the bird, such as a fly-off from an earlier GoBird.
            // After that the bird flies in over 0.25 s to one unit left of the character.
            LeanTween.cancel(TutanBirdAnimation.gameObject);
            LeanTween.moveX(
                TutanBirdAnimation.gameObject,
                _characterController.transform.position.x - 1.00f,
                0.25f)
                .setFrom(_initialBirdPosition)
                .setOnComplete(GoToStone);

            _characterController.CharacterAudioController.PlayBirdAudio();
        }

        private void GoToStone()
        {
            // Over 1 s, the bird, the character and the camera all tween to HeadStartTarget's x,
            // with the bird kept one unit behind. All three use the same duration, so only the
            // character's tween chains on to GoBird.
            _characterController.ActorAnimator.SetInteger("State", 3);
            _characterController.ActorAnimator.Play("havada");

            LeanTween.moveX(
                TutanBirdAnimation.gameObject,
                _levelController.CurrentLevelData.HeadStartTarget.position.x - 1,
                1.0f)
                .setFrom(_characterController.transform.position.x - 1.00f)
                ;

            LeanTween.moveX(
                _characterController.gameObject,
                _levelController.CurrentLevelData.HeadStartTarget.position.x,
                1.0f)
                .setFrom(_characterController.transform.position.x)
                .setOnComplete(GoBird);

            LeanTween.moveX(
                _uiController.MainCamera.gameObject,
                _levelController.CurrentLevelData.HeadStartTarget.position.x,
                1.0f)
                .setFrom(_uiController.MainCamera.transform.position.x);

            // Feeds ChangeFillBarAmount values that run from 100 down to 60 over one second.
            LeanTween.value(gameObject, _levelController.ChangeFillBarAmount, 100, 60, 1f)
                ;
        }

        private void GoBird()
        {
            // Gives the character back to physics, then sends the bird on a 5 s flight to x =
            // 1000.
            _characterController.StopFlying();
            _characterController.GetComponent<Rigidbody2D>().isKinematic = false;

            LeanTween.moveX(
                TutanBirdAnimation.gameObject,
                1000.00f,
                5f)
                .setFrom(_levelController.CurrentLevelData.HeadStartTarget.position.x - 1)
                .setOnComplete(() =>
                {
                    // When the flight ends, the bird is parked at x = 1000000, keeping its y and
                    // z.
                    TutanBirdAnimation.transform.position = new Vector3(1000000f,
                        TutanBirdAnimation.transform.position.y,
                        TutanBirdAnimation.transform.position.z);
                });

            // Undoes the input, camera, animator, flying, trigger and mortality changes made in
            // FlyWithTutanBird.
            _characterController.IsInputBlocked = false;
            _uiController.MainCamera.GetComponent<Camera2DFollow>().IsCameraFollow(true);
            _characterController.ActorAnimator.SetInteger("State", 0);
            _characterController.IsQuadaliaFlying = false;
            _characterController.GetComponent<BoxCollider2D>().isTrigger = false;
            _characterController.IsMortal = true;

            // Shows the power-up bar again and hides the replay button.
            _uiController.ShowPowerups();
            _uiController.HideReplayFailButton();
        }

        public void StopBats()
        {
            // Each hazard stopper follows the same pattern: mark it used for this level, raise the
            // global event, then refresh the UI so the used power-up drops off the bar.
            SetPowerUpUsed(stopBatPowerUp, true);
            QuadaLia.Instance.FireStopBatEvent();
            _uiController.RefreshPowerUps();
        }

        public void StopSwings()
        {
            SetPowerUpUsed(stopSwingPowerUp, true);
            QuadaLia.Instance.FireStopSwingsEvent();
            _uiController.RefreshPowerUps();
        }

        public void StopFire()
        {
            SetPowerUpUsed(stopFirePowerUp, true);
            QuadaLia.Instance.FireStopFireEvent();
            _uiController.RefreshPowerUps();
        }

        public void AddExtraTime()
        {
            // Extra time goes through the level controller rather than through a global event.
            SetPowerUpUsed(extraTimePowerUp, true);
            _levelController.EnableTimePowerUp(true);
            _uiController.RefreshPowerUps();
        }

        public void StopSpear()
        {
            SetPowerUpUsed(stopSpearPowerUp, true);
            QuadaLia.Instance.FireStopSpearEvent();
            _uiController.RefreshPowerUps();
        }

        public void ResetPowerUpUsage()
        {
            // Clears the used flag of all six power-ups for the current episode and level only.
            foreach (var pu in PowerUpList)
                pu.SetUsed(_levelController.Episode, _levelController.CurrentLevel, false);
        }

        /// <summary>
        /// Gives the type's position among the types offered on the current level, and the count of
        /// those types. For example, with [TutanBird, ExtraTime, StopFire] on offer, StopFire gives
        /// total 3 and index 2. A type that is not offered, such as one already used, gives index
        /// -1.
        /// </summary>
        public void GetIndexPowerUpOnLevel(PowerUpTypes type, out int total, out int index)
        {
            var list = GetAvailableTypesOnLevel(_levelController.Episode, _levelController.CurrentLevel);
            total = list.Count;
            for(var i=0; i<list.Count; i++)
                if (list[i] == type)
                {
                    index = i;
                    return;
                }
            index = -1;
        }

        /// <summary>
        /// Every used flag is keyed by the level controller's current episode and level.
        /// </summary>
        void SetPowerUpUsed(IPowerUp pu, bool used)
        {
            pu.SetUsed(_levelController.Episode, _levelController.CurrentLevel, used);
        }

        /// <summary>
        /// Returns the power-ups to offer for an episode and level, leaving out any that are
        /// already used.
        /// </summary>
        public List<PowerUpTypes> GetAvailableTypesOnLevel(EpisodeTypes episode, int level)
        {
            var typesList = new List<PowerUpTypes>();

            // For the level being played, the offer follows the flags in the level data, in the
            // order TutanBird, ExtraTime, StopFire, StopSwing, JawStopper, NoBats.
            if (_levelController.Episode == episode && _levelController.CurrentLevel == level)
            {
                if (_levelController.CurrentLevelData.IsTutanBirdEnabled)
                    if (!tutanBirdPowerUp.GetUsed(_levelController.Episode, _levelController.CurrentLevel))
                        typesList.Add(PowerUpTypes.TutanBird);

                if (_levelController.CurrentLevelData.IsExtraTimeEnabled)
                    if (!extraTimePowerUp.GetUsed(_levelController.Episode, _levelController.CurrentLevel))
                        typesList.Add(PowerUpTypes.ExtraTime);

                if (_levelController.CurrentLevelData.IsStopFireEnabled)
                    if (!stopFirePowerUp.GetUsed(_levelController.Episode, _levelController.CurrentLevel))
                        typesList.Add(PowerUpTypes.StopFire);

                if (_levelController.CurrentLevelData.IsStopSwingsEnabled)
                    if (!stopSwingPowerUp.GetUsed(_levelController.Episode, _levelController.CurrentLevel))
                        typesList.Add(PowerUpTypes.StopSwing);

                if (_levelController.CurrentLevelData.IsStopSpearEnabled)
                    if (!stopSpearPowerUp.GetUsed(_levelController.Episode, _levelController.CurrentLevel))
                        typesList.Add(PowerUpTypes.JawStopper);

                if (_levelController.CurrentLevelData.IsStopBatEnabled)
                    if (!stopBatPowerUp.GetUsed(_levelController.Episode, _levelController.CurrentLevel))
                        typesList.Add(PowerUpTypes.NoBats);
            }
            else
            {
                // For any other level, fixed episode rules apply. Episodes whose enum value is
                // above Jungle get the bird and extra time, and so do River levels from 7 up.
                // IsPowerUpUsed still checks usage for the current level, not the one requested.
                if ((int) episode > (int) EpisodeTypes.Jungle ||
                    (episode == EpisodeTypes.River && level >= 7))
                {
                    if (!IsPowerUpUsed(PowerUpTypes.TutanBird))
                        typesList.Add(PowerUpTypes.TutanBird);

                    if (!IsPowerUpUsed(PowerUpTypes.ExtraTime))
                        typesList.Add(PowerUpTypes.ExtraTime);
                }

                // On top of that, at most one stopper is added, matched to the episode's hazard:
                // Swamp gets StopSwing, Volcano StopFire, Horror NoBats and Temple JawStopper.
                if (episode == EpisodeTypes.Swamp)
                {
                    if (!IsPowerUpUsed(PowerUpTypes.StopSwing))
                        typesList.Add(PowerUpTypes.StopSwing);
                }
                else if (episode == EpisodeTypes.Volcano)
                {
                    if (!IsPowerUpUsed(PowerUpTypes.StopFire))
                        typesList.Add(PowerUpTypes.StopFire);
                }
                else if (episode == EpisodeTypes.Horror)
                {
                    if (!IsPowerUpUsed(PowerUpTypes.NoBats))
                        typesList.Add(PowerUpTypes.NoBats);
                }
                else if (episode == EpisodeTypes.Temple)
                {
                    if (!IsPowerUpUsed(PowerUpTypes.JawStopper))
                        typesList.Add(PowerUpTypes.JawStopper);
                }
            }

            return typesList;
        }

        public void ControlActivePowerUps()
        {
        }

        /// <summary>
        /// Returns the used flag for the current episode and level. A type with no matching
        /// power-up returns true, so it counts as unavailable.
        /// </summary>
        public bool IsPowerUpUsed(PowerUpTypes type)
        {
            foreach (var pu in PowerUpList)
                if (type == pu.Type)
                    return pu.GetUsed(_levelController.Episode, _levelController.CurrentLevel);

            return true;
        }

        public void Activate(PowerUpTypes powerUpType)
        {
            // UsePowerUp and AfterUsePowerUp both read this field, so Activate has to be called
            // before them.
            _currentPowerUpType = powerUpType;

            _uiController.OpenQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.PowerUpPopUp);
            _uiController.HidePowerups();

            foreach (IPowerUp powerUp in PowerUpList)
            {
                // Fills the popup's title and description from the power-up whose type matches.
                if (powerUp.Type == powerUpType)
                    PowerUpPopUp.SetPowerUpPop(powerUp.GetPopUpTitle(), powerUp.GetPopUpDescription(), powerUpType);
            }
        }

        public void UsePowerUp()
        {
            // A remaining trial makes the purchase free. Otherwise the banana count must reach the
            // price; for example, 25 bananas against a price of 30 swaps the popup for the
            // not-enough-bananas one.
            var bananaCount = _characterController.GetBananaCount();
            if (!CheckForTrial(_currentPowerUpType) && bananaCount < GetPowerUpPrice(_currentPowerUpType))
            {
                _uiController.CloseQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.PowerUpPopUp,
                    () => { _uiController.OpenQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.NotEnoughBananaPopUp); });
                return;
            }

            // The rest of the purchase runs as the close callback, so the effect starts only after
            // the popup has closed.
            _uiController.CloseQuadaLiaPopUp(QuadaLiaInformationPopUpTypes.PowerUpPopUp, AfterUsePowerUp);
            _uiController.UiAudioController.PlayPopUpCloseAudio();
        }

        public void AfterUsePowerUp()
        {
            // The trial is used before any bananas are spent. The price is computed again here for
            // the deduction.
            if (CheckForTrial(_currentPowerUpType))
                UseTrial(_currentPowerUpType);
            else
                _characterController.SetBananaCount(_characterController.GetBananaCount() - GetPowerUpPrice(_currentPowerUpType));
            
            _characterController.UsePowerup();

            // Only the first power-up with a matching type is used.
            foreach (var pu in PowerUpList)
                if (_currentPowerUpType == pu.Type)
                {
                    pu.Use(this);
                    break;
                }

            if (PowerUpActivated != null)
                PowerUpActivated(_currentPowerUpType);

            _uiController.OpenGamePanel();
        }

        public void ShowPowerUps()
        {
            _uiController.ShowPowerups();
        }

        /// <summary>
        /// True while the matching power-up's trial is unused, and false for an unknown type. The
        /// trial flag is one per power-up, not one per level.
        /// </summary>
        public bool CheckForTrial(PowerUpTypes powerUpType)
        {
            foreach (IPowerUp powerUp in PowerUpList)
            {
                if (powerUpType == powerUp.Type)
                    return !powerUp.IsTrialUsed;
            }
            return false;
        }

        public void UseTrial(PowerUpTypes powerUpType)
        {
            foreach (IPowerUp powerUp in PowerUpList)
            {
                if (powerUpType == powerUp.Type)
                {
                    powerUp.IsTrialUsed = true;
                    break;
                }
            }
        }

        public void ResetPowerUpBooleans()
        {
            // Clears all four hazard flags.
            IsBatStopped = false;
            IsFireStopped = false;
            IsSpearStopped = false;
            IsSwingsStopped = false;
        }
    }
}
