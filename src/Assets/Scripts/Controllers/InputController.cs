/*
 * Turns raw touches into game input. While no panel other than the tutorial is open, Update reads
 * the first touch and routes it to OnPointerDown, OnPointerUp or OnDrag. Each press is tested
 * against on-screen hit areas in a fixed order (replay, power-up bar, pause corner) before it
 * reaches either a registered custom handler or the character controller. Hit areas are computed
 * from the screen size rather than from UI raycasts. Buttons fire on release only if the release
 * lands on the same area within 0.4 s of the press.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.PowerUp;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Controllers
{
    public class InputController : MonoBehaviour
    {
        public enum InputEventType
        {
            PointerDown = 0,
            PointerUp = 1,
            Drag = 2,
        }

        /// <summary>
        /// Receives the event kind, screen position and finger id. Once registered, it takes over
        /// all non-button input from the character.
        /// </summary>
        public delegate void InputHandler(InputEventType type, Vector2 pos, int pid);

        /// <summary>
        /// Pixels the finger must move from the press point before drags are forwarded. It is
        /// compared squared, so the squared distance must reach 25.
        /// </summary>
        private const int pixelDragThreshold = 5;

        [NonSerialized] public bool TouchStarted;
        [NonSerialized] public bool dragStarted;
        [NonSerialized] public bool HasCustomHandler;
        [NonSerialized] public bool IsInTutorial;
        /// <summary>
        /// Last touch position; drags sent to the character carry the movement since this point.
        /// </summary>
        [NonSerialized] public Vector2 previousPosition;

        public InputHandler CustomHandler;
        public Image PauseButtonImage;
        public List<PowerUpTypes> PowerUpsInThisLevel;

        [NonSerialized] private Vector2 pressPosition;

        private CharacterController _characterController;
        private LevelController _levelController;
        private UIController _uiController;

        private bool replayPressed;
        private bool pausePressed;
        private bool puPressed;
        private PowerUpEntry pressedPUItem;

        /// <summary>
        /// Lets other code disable the pause corner. It also gates the release path for replay and
        /// pause presses.
        /// </summary>
        [NonSerialized] public bool CanPressPauseButton = true;

        /// <summary>
        /// Stays at -1 until a press records Time.unscaledTime, which keeps counting while the game
        /// is paused.
        /// </summary>
        private float replayPressTime = -1f;
        private float pausePressTime = -1f;
        private float puPressTime = -1f;
        /// <summary>
        /// Power-up slot hit on press; the release must hit the same slot.
        /// </summary>
        private int pressedIndex = -1;

        void OnEnable()
        {
            _characterController = QuadaLia.Instance.CharacterController;
            _uiController = QuadaLia.Instance.UiController;
            // Added here and removed in OnDisable, so a disabled controller gets no refresh calls.
            PowerUpController.PowerUpActivated += UpdatePowerUpsInThisLevel;
            LevelController.LevelStarted += LevelStarted;
        }

        void OnDisable()
        {
            PowerUpController.PowerUpActivated -= UpdatePowerUpsInThisLevel;
            LevelController.LevelStarted -= LevelStarted;
        }

        void LevelStarted(EpisodeTypes episodeType, int currentLevel)
        {
            // The order of this list defines the slot index used by the power-up hit tests.
            PowerUpsInThisLevel = QuadaLia.Instance.PowerUpController.GetAvailableTypesOnLevel(episodeType, currentLevel);
        }

        public void UpdatePowerUpsInThisLevel(PowerUpTypes type)
        {
            PowerUpsInThisLevel = QuadaLia.Instance.PowerUpController.GetAvailableTypesOnLevel(QuadaLia.Instance.CurrentEpisode, QuadaLia.Instance.CurrentLevel);
        }

        public void RegisterCustomInputHandler(InputHandler handler)
        {
            CustomHandler = handler;
            HasCustomHandler = true;
        }

        public void UnregisterCustomInputHandler()
        {
            CustomHandler = null;
            HasCustomHandler = false;
        }

        public void OnPointerDown(Vector2 pos, int pId)
        {
            // Cleared on every press, so a flag left from an earlier touch cannot send the next
            // release down the pause path.
            pausePressed = false;

            // A hit on a button returns here, so that press never reaches the custom handler or
            // the character.
            if (CheckReplayButtonDown(pos)) return;
            if (CheckPowerUpDown(pos)) return;
            if (CanPressPauseButton && CheckPauseButtonDown(pos)) return;

            if (HasCustomHandler)
            {
                pressPosition = pos;
                previousPosition = pos;
                TouchStarted = true;
                CustomHandler(InputEventType.PointerDown, pos, pId);
                return;
            }

            // Without a custom handler, only finger 0 reaches the character, and not during the
            // tutorial.
            if (pId == 0 && !IsInTutorial)
            {
                pressPosition = pos;
                previousPosition = pos;
                TouchStarted = true;
                _characterController.Pressed();
            }
        }

        public void OnPointerUp(Vector2 pos, int pId)
        {
            // A replay or pause release ends here. Otherwise the power-up check always runs and
            // clears its own state, and then the release still goes on to the handler or the
            // character.
            if (replayPressed && CanPressPauseButton)
            {
                CheckReplayButtonUp(pos);
                return;
            }

            if (pausePressed && CanPressPauseButton)
            {
                CheckPauseButtonUp(pos);
                return;
            }

            CheckPowerUpUp(pos);

            if (HasCustomHandler)
            {
                TouchStarted = false;
                dragStarted = false;
                CustomHandler(InputEventType.PointerUp, pos, pId);
                return;
            }

            if (pId == 0 && !IsInTutorial)
            {
                TouchStarted = false;
                dragStarted = false;
                _characterController.Release();
            }
        }

        public void OnDrag(Vector2 pos, int pId)
        {
            // Drags are ignored while the pause corner is held and until Update sets dragStarted.
            if (!pausePressed && dragStarted && HasCustomHandler)
            {
                CustomHandler(InputEventType.Drag, pos, pId);
                return;
            }

            if (!pausePressed && dragStarted && pId == 0 && !IsInTutorial)
                _characterController.Drag(pos - previousPosition);
        }

        void Update()
        {
            // Input is read only when no panel is open or the tutorial panel is open.
            if (_uiController.CurrentPanel != Panels.None && _uiController.CurrentPanel != Panels.Tutorial) return;

            if (Input.touchCount > 0)
            {
                // Only the first touch is read; any further fingers are ignored.
                var touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    OnPointerDown(touch.position, touch.fingerId);
                }
                else if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended)
                {
                    OnPointerUp(touch.position, touch.fingerId);
                }
                else if (!_characterController.IsInputBlocked)
                {
                    if (!dragStarted)
                        dragStarted = (pressPosition - touch.position).sqrMagnitude >= pixelDragThreshold * pixelDragThreshold;

                    // Frames with no movement send nothing.
                    if (touch.deltaPosition.sqrMagnitude > 0f)
                        OnDrag(touch.position, touch.fingerId);

                    previousPosition = touch.position;
                }
            }
        }

        private bool CheckReplayButtonDown(Vector2 pos)
        {
            return false;
        }

        private void CheckReplayButtonUp(Vector2 pos)
        {
        }

        private bool CheckPauseButtonDown(Vector2 pos)
        {
            // The pause corner works only while the character is mortal; CharacterDied in the
            // runner turns that off.
            if (!_characterController.IsMortal) return false;

            // The hit area is a square at the top-right corner whose side is 10% of the screen
            // width. Touch y grows upward, so on 1080x1920 the area is x > 972 and y > 1812.
            var buttonSize = Screen.width * 0.1f;
            if (pos.x > Screen.width - buttonSize && pos.y > Screen.height - buttonSize)
            {
                pausePressed = true;
                pausePressTime = Time.unscaledTime;
                // Dims the icon as press feedback. The fade ignores time scale, so it still
                // animates while the game is paused.
                PauseButtonImage.CrossFadeColor(new Color32(120, 120, 120, 255), 0.2f, true, false);
                return true;
            }

            return false;
        }

        private void CheckPauseButtonUp(Vector2 pos)
        {
            var buttonSize = Screen.width * 0.1f;
            // Pause fires only if the release is still inside the corner and within 0.4 s of the
            // press; the icon is restored either way.
            if (pausePressed && pos.x > Screen.width - buttonSize && pos.y > Screen.height - buttonSize && Time.unscaledTime - pausePressTime < 0.4f)
                _uiController.PauseButtonPressed();

            PauseButtonImage.CrossFadeColor(new Color32(255, 255, 255, 255), 0.2f, true, false);
            pausePressed = false;
        }

        private PowerUpEntry GetPowerUpByIndex(int i)
        {
            // Finds the entry for a slot's type with a linear search and returns null if the
            // controller has no entry of that type.
            var type = PowerUpsInThisLevel[i];
            foreach (var entry in QuadaLia.Instance.PowerUpController.PowerUpEntries)
            {
                if (entry.Type == type) return entry;
            }

            return null;
        }

        private bool CheckPowerUpDown(Vector2 pos)
        {
            if (!_uiController.ArePowerupsVisible) return false;

            // Converts pixels to a reference height of 600 units before comparing with CellWidth.
            var scale = 600f / Screen.height;
            // Only the bottom strip, one cell high, counts as the power-up bar.
            if (pos.y * scale < PowerupContainerPositionInitializer.CellWidth)
            {
                var distanceFromRight = (Screen.width - pos.x) * scale;
                // Slots run from the right edge after a 20-unit margin, with the last listed type
                // nearest the edge. With CellWidth 80, 3 types and a distance of 130: floor(110 /
                // 80) = 1, so the index is 3 - 1 - 1 = 1. A touch inside the margin gives
                // floor(-0.125) = -1, so the index equals Count and is rejected.
                pressedIndex = PowerUpsInThisLevel.Count - Mathf.FloorToInt((distanceFromRight - 20f) / PowerupContainerPositionInitializer.CellWidth) - 1;
                if (pressedIndex < 0 || pressedIndex >= PowerUpsInThisLevel.Count) return false;

                puPressed = true;
                puPressTime = Time.unscaledTime;
                pressedPUItem = GetPowerUpByIndex(pressedIndex);
                // A type with no entry still counts as a press; only the dimming is skipped.
                if (pressedPUItem != null)
                    pressedPUItem.Icon.CrossFadeColor(new Color32(120, 120, 120, 255), 0.2f, true, false);
                return true;
            }

            return false;
        }

        private void CheckPowerUpUp(Vector2 pos)
        {
            var scale = 600f / Screen.height;
            if (pos.y * scale < PowerupContainerPositionInitializer.CellWidth && puPressed)
            {
                var distanceFromRight = (Screen.width - pos.x) * scale;
                var index = PowerUpsInThisLevel.Count - Mathf.FloorToInt((distanceFromRight - 20f) / PowerupContainerPositionInitializer.CellWidth) - 1;
                // Activates only on a quick tap that starts and ends on the same slot.
                if (index >= 0 && index < PowerUpsInThisLevel.Count && index == pressedIndex && Time.unscaledTime - puPressTime < 0.4f)
                {
                    QuadaLia.Instance.PowerUpController.Activate(pressedPUItem.Type);
                    _uiController.HideReplayFailButton();
                }
            }

            if (pressedPUItem != null)
                pressedPUItem.Icon.CrossFadeColor(new Color32(255, 255, 255, 255), 0.2f, true, false);

            // Reset on every release, whether or not a power-up was pressed.
            pressedPUItem = null;
            puPressed = false;
        }
    }
}
