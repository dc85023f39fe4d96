/*
 * Turns gameplay, store, ad and feedback events into analytics calls on the assigned PanAnalytics
 * instance. OnEnable subscribes one private handler to each static event source and OnDisable
 * removes the same set, so the pairing must stay symmetric when an event is added. Most handlers
 * send a user event (a name from UserEvents and an amount), a game event (a code from
 * _gameEventCodes and a dictionary of parameters), or both. The reward handler is the exception:
 * it credits bananas to the character and may queue a popup instead of tracking anything.
 */
using System;
using System.Collections.Generic;

using Facebook.Unity;

using Assets.Dranolio.PanAdMediation.Models;
using Assets.Dranolio.PanAnalytics;
using Assets.Dranolio.PanInAppBilling.Models;
using Assets.Dranolio.PanLog;
using Assets.Scripts.Managers;
using Assets.Scripts.Managers.MainMenu;
using Assets.Scripts.Models;

using Assets.Dranolio.PanAdMediation;

using UnityEngine;
using UnityEngine.Advertisements;

namespace Assets.Scripts.Controllers
{
    public class AnalyticsController : MonoBehaviour
    {
        public enum GameEvents
        {
            LevelPlayed,
            InfiniteRunPlayed,
            AdWatched,
            PowerUpUsed,
            CostumeBought,
            PlayerFeedback
        }
        public enum UserEvents
        {
            RewardedAdsWatched,
            InstertitialAdsWatched,
            EndlessPlayed,
            CostumeBought,
            LikeGame,
            DislikeGame,
            FreeBanana,
            SpentToCostume,
            SpentToPowerup
        }

        /// <summary>
        /// Created in the constructor, so handlers can log as soon as any event fires.
        /// </summary>
        private readonly PanLog _log;
        /// <summary>
        /// Must be assigned before the component is enabled, because subscribing in OnEnable
        /// dereferences it first and every handler calls through it.
        /// </summary>
        public PanAnalytics PanAnalytics;
        /// <summary>
        /// Maps each tracked game event to the code PanAnalytics receives. PlayerFeedback has no
        /// entry, so looking it up would throw KeyNotFoundException; each handler below uses one of
        /// the five mapped entries.
        /// </summary>
        private Dictionary<GameEvents, string> _gameEventCodes;

        public AnalyticsController()
        {
            _log = new PanLog( "AnalyticsController", DebugLevels.Warning );
            _gameEventCodes = new Dictionary<GameEvents, string>
            {
                { GameEvents.LevelPlayed    , "561234dcc2f21" },
                { GameEvents.InfiniteRunPlayed    , "561243a9b7ec8" },
                { GameEvents.AdWatched      , "561243b21bdca" },
                { GameEvents.PowerUpUsed    , "561243b836a8c" },
                { GameEvents.CostumeBought  , "561243bce49eb" },
            };
        }

        //////////////////////////////////////////////////////////////////////////
        /////  Listeners
        //////////////////////////////////////////////////////////////////////////
        private void OnEnable()
        {
            // The sources are reached by type name, so they outlive this component; subscribing
            // here and removing in OnDisable stops handlers from piling up when the component is
            // disabled and enabled again.
            AddAnalyticsEventListeners();
        }
        private void OnDisable()
        {
            RemoveAnalyticsEventListeners();
        }

        public void AddAnalyticsEventListeners()
        {
            PanAnalytics.RewardReceived += PanAnalyticsRewardReceived;

            QuadaLia.MaxAchievedLevelChanged += MaxAchievedLevelChanged;

            LevelController.LevelCompleted += LevelCompleted;
            StoreController.PaymentCompleted += PaymentCompleted;
            PanAdMediation.AdFinished += PanAdMediationAdFinished;
            PowerUpController.PowerUpActivated += PowerUpUsed;
            CharacterController.Died += CharacterDied;
            WardrobeController.CostumeBought += CostumeBought;
            InfiniteRunnerController.RunEnded += InfiniteRunEnded;
            RateUsManager.RateUsFeedbackReceived += RateUsFeedbackReceived;
            MainMenuManager.FreeBananaReceived += FreeBananaReceived;
        }
        public void RemoveAnalyticsEventListeners()
        {
            PanAnalytics.RewardReceived -= PanAnalyticsRewardReceived;

            QuadaLia.MaxAchievedLevelChanged -= MaxAchievedLevelChanged;

            LevelController.LevelCompleted -= LevelCompleted;
            StoreController.PaymentCompleted -= PaymentCompleted;
            PanAdMediation.AdFinished -= PanAdMediationAdFinished;
            PowerUpController.PowerUpActivated -= PowerUpUsed;
            CharacterController.Died -= CharacterDied;
            WardrobeController.CostumeBought -= CostumeBought;
            InfiniteRunnerController.RunEnded -= InfiniteRunEnded;
            RateUsManager.RateUsFeedbackReceived -= RateUsFeedbackReceived;
            MainMenuManager.FreeBananaReceived -= FreeBananaReceived;
        }

        private void PanAnalyticsRewardReceived( string reward, string rewardType )
        {
            // Only banana rewards are handled. A null rewardType throws here, and a reward string
            // that is not an integer is silently ignored.
            if ( rewardType.Equals( "banana" ) )
            {
                int bananaAmount;
                if ( int.TryParse( reward, out bananaAmount ) )
                {
                    QuadaLia.Instance.CharacterController.CollectBanana( bananaAmount, false );
                    // The confirmation popup is shown only when the Welcome panel is open;
                    // elsewhere the bananas are still credited without a popup.
                    if ( QuadaLia.Instance.UiController.CurrentPanel == Panels.Welcome )
                    {
                        // Opening the popup is deferred through DoAfterFixedUpdate rather than
                        // done inside the event callback.
                        QuadaLia.Instance.DoAfterFixedUpdate( () =>
                        {
                            QuadaLia.Instance.UiController.OpenGeneralInformationPopUp(
                                Loc.Success, string.Format( Loc.Earned_Banana, bananaAmount ), QuadaliaGeneralInformationSubTypes.BananaEarned );
                        } );
                    }
                }
            }
        }

        private void FreeBananaReceived()
        {
            PanAnalytics.TrackUserEvent( UserEvents.FreeBanana.ToString(), 1 );
        }

        //////////////////////////////////////////////////////////////////////////
        /////  Callbacks
        //////////////////////////////////////////////////////////////////////////
        public void OnGetDeepLink(IGetDeepLinkResult result)
        {
            // Empty or null deep links are not tracked; a null result itself would throw.
            if ( !string.IsNullOrEmpty( result.DeepLink ) )
            {
                PanAnalytics.TrackDeepLink(result.DeepLink);
            }
        }
        private void MaxAchievedLevelChanged( int level )
        {
            PanAnalytics.TrackProgress( level );
        }
        private void CostumeBought( Costume costume, int price )
        {
            _log.Write( string.Format( "CostumeBought> CostumeType: {0}", costume.CostumeType ) );
            // The price goes in as the amount of the SpentToCostume user event, so the total spent
            // on costumes accumulates there, while the game event records only the costume type.
            PanAnalytics.TrackUserEvent( UserEvents.SpentToCostume.ToString(), price );
            PanAnalytics.TrackGameEvent(
                _gameEventCodes[GameEvents.CostumeBought],
                new Dictionary<string, object>
                {
                    {"Type", costume.CostumeType.ToString()}
                }
            );
        }
        private void RateUsFeedbackReceived( FeedBackTypes feedBack )
        {
            _log.Write( string.Format( "RateUsFeedbackReceived> FeedBack: {0}", feedBack ) );

            // Any feedback other than Positive or Negative is logged but not tracked.
            switch ( feedBack )
            {
                case FeedBackTypes.Positive:
                    PanAnalytics.TrackUserEvent( UserEvents.LikeGame.ToString(), 1 );
                    break;
                case FeedBackTypes.Negative:
                    PanAnalytics.TrackUserEvent( UserEvents.DislikeGame.ToString(), 1 );
                    break;
                default:
                    break;
            }
        }
        private void InfiniteRunEnded( DeathReason deathReason, int score )
        {
            // Score is sent as a 500-wide bucket, not a raw value: a score of 1234 is sent as
            // "1000 to 1500".
            PanAnalytics.TrackGameEvent(
                _gameEventCodes[GameEvents.InfiniteRunPlayed],
                new Dictionary<string, object>
                {
                    { "Reason",  deathReason.ToString() },
                    { "Score", CategoriseData(score, 500f )}
                }
            );
        }
        private void PowerUpUsed( PowerUpTypes powerUpType )
        {
            _log.Write( string.Format( "PowerUpActivated> PowerUpType: {0}", powerUpType ) );
            // The amount spent is the current price from PowerUpController, looked up when the
            // event arrives.
            PanAnalytics.TrackUserEvent( UserEvents.SpentToPowerup.ToString(), QuadaLia.Instance.PowerUpController.GetPowerUpPrice( powerUpType ) );
            PanAnalytics.TrackGameEvent(
                _gameEventCodes[GameEvents.PowerUpUsed],
                new Dictionary<string, object>
                {
                    { "Type", powerUpType.ToString() }
                }
            );
        }
        private void PanAdMediationAdFinished( AdFinishedEventArgs adFinishedEventArgs )
        {
            // A rewarded video counts only when Success is true. An interstitial counts whether or
            // not it succeeded, because this branch does not check Success.
            if ( adFinishedEventArgs.Success && adFinishedEventArgs.AdType == AdTypes.RewardedVideo )
            {
                PanAnalytics.TrackUserEvent( UserEvents.RewardedAdsWatched.ToString(), 1 );
            }
            else if ( adFinishedEventArgs.AdType == AdTypes.Interstitial )
            {
                PanAnalytics.TrackUserEvent( UserEvents.InstertitialAdsWatched.ToString(), 1 );
            }
            // The AdWatched game event is sent for every finished ad, including failed ones and
            // types that match neither branch above.
            PanAnalytics.TrackGameEvent(
                _gameEventCodes[GameEvents.AdWatched],
                new Dictionary<string, object>
                {
                    { "Provider", adFinishedEventArgs.Provider.Provider.ToString() },
                    { "Type", adFinishedEventArgs.AdType.ToString() }
                }
            );
        }
        private void PaymentCompleted( StoreController.PaymentResult result, string itemId, PaymentCompletedEventArgs paymentCompletedEventArgs )
        {
            // Failed or cancelled payments are not tracked.
            if ( result == StoreController.PaymentResult.Success )
            {
                // The price is written out and parsed back as a float with the invariant culture,
                // so a device locale that uses a comma decimal separator does not change the
                // value.
                PanAnalytics.TrackPayment( itemId, float.Parse( paymentCompletedEventArgs.Price.ToString( System.Globalization.CultureInfo.InvariantCulture ), System.Globalization.CultureInfo.InvariantCulture ), paymentCompletedEventArgs.Currency );
            }
        }
        private void LevelCompleted( EpisodeTypes episodeTypes, int level, LevelResults result, int failCount )
        {
            _log.Write( "Level completed received" );
            if ( result != LevelResults.Succeeded )
            {
                return; //Let's not send feedback about failed levels.
            }

            // GetAchievedLevel combines level and episode, and the value it returns is what is
            // sent as Level.
            var realLevel = LevelController.GetAchievedLevel( level, episodeTypes ); //We also have level.
            PanAnalytics.TrackGameEvent(
                _gameEventCodes[GameEvents.LevelPlayed],
                new Dictionary<string, object>
                {
                    { "Level", realLevel },
                    { "Result",  result.ToString() }
                }
            );

        }
        private void CharacterDied( DeathReason deathReason, int diedInRegion )
        {
            // Deaths in the infinite run are reported once, through InfiniteRunEnded, so they are
            // skipped here.
            if ( QuadaLia.Instance.CurrentEpisode == EpisodeTypes.InfiniteRun )
            {
                return;
            }
            _log.Write( "Character Died" );

            var realLevel = LevelController.GetAchievedLevel( QuadaLia.Instance.CurrentLevel, QuadaLia.Instance.CurrentEpisode ); //We also have level.
            // Reuses the LevelPlayed code, so succeeded levels and deaths land on the same event
            // and are told apart by Result. A death in region 3 sends Region "R3".
            PanAnalytics.TrackGameEvent(
                _gameEventCodes[GameEvents.LevelPlayed],
                new Dictionary<string, object>
                {
                    { "Level", realLevel },
                    { "Result",  deathReason.ToString() },
                    { "Region", "R" + diedInRegion }
                }
            );
        }

        public static string CategoriseData( int value, float categorySize )
        {
            // FloorToInt rounds down, so a negative value falls in the bucket below zero: -1 with
            // size 500 gives category -1 and "-500 to 0". A categorySize of zero divides to
            // infinity or NaN and does not give a usable bucket.
            var category = Mathf.FloorToInt( value / categorySize );

            // The float bounds are formatted with the current culture when concatenated;
            // whole-number sizes such as 500 print without decimals.
            return category * categorySize + " to " + (category + 1) * categorySize;
        }
    }
}
