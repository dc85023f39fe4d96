/*
 * Keeps the camera trailing a target horizontally, five units ahead, with its height fixed at
 * zero, and eases it into place each LateUpdate with SmoothDamp. StartActions,
 * IsCameraFollow(false) and opening the pause panel switch following off. FollowModeOn,
 * IsCameraFollow(true) and closing the pause panel switch it back on.
 */
using UnityEngine;
using Assets.Scripts.Controllers;

namespace Assets.Scripts
{
    public class Camera2DFollow : MonoBehaviour
    {
        private Vector3 _mCurrentVelocity;
        private Vector3 _mLookAheadPos;
        private float _mOffsetZ;
        private readonly float _xOffset = 5f;

        private bool _cameraFollow = true;
        public Camera Camera;
        public Transform Target;
        public float Damping = 1f;
        private void OnLevelWasLoaded(int level)
        {
            Target = GameObject.Find("Character").transform;
        }
        public void StartActions()
        {
            // Stops following and frames the target close up, slightly right of it at its own
            // height, with a smaller orthographic size.
            _cameraFollow = false;
            transform.position = new Vector3(Target.position.x + 1.8f, Target.position.y, -10f);
            Camera.orthographicSize = 2.5f;

        }

        public void FollowModeOn()
        {
            _cameraFollow = true;
        }
        
        private void LateUpdate()
        {
            if (_cameraFollow)
            {
                // Y is pinned to 0, so the camera never tracks the target vertically. _mOffsetZ
                // keeps the depth measured in Start.
                Vector3 aheadTargetPos = new Vector3(Target.position.x + _xOffset, 0, 0);
                Vector3 newPos = aheadTargetPos + Vector3.forward * _mOffsetZ;
                // Smoothly move the camera towards that target position
                Vector3 aheadPos = Vector3.SmoothDamp(transform.position, newPos, ref _mCurrentVelocity, Damping);
                transform.position = aheadPos;
            }
        }

        public void IsCameraFollow(bool follow)
        {
            _cameraFollow = follow;
        }

        public void EqualsTransform()
        {
            transform.position = new Vector3(Target.position.x + _xOffset, 0, -10f);
        }

        private void Awake()
        {
        }

        public void Start()
        {
            EqualsTransform();
            // EqualsTransform must run first so the camera sits at z = -10. The stored offset is
            // that depth minus the target's z.
            _mOffsetZ = (transform.position -  Target.position).z;
            transform.parent = null;

            QuadaLia.Instance.UiController.PanelOpening += PanelOpening;
            QuadaLia.Instance.UiController.PanelClosed += PanelClosed;
        }

        private void PanelClosed(Panels panel)
        {
            if (panel == Panels.Pause)
            {
                _cameraFollow = true;
            }
        }

        private void PanelOpening(Panels panel)
        {
            if (panel == Panels.Pause)
            {
                _cameraFollow = false;
            }
        }
    }
}
