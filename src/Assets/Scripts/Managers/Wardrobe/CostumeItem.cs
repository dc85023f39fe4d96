/*
 * Represents one costume slot in the wardrobe carousel. Initialize assigns the costume, dresses
 * the slot's skeleton and sets the bought state, whose setter tints the skeleton white when bought
 * and gray when not. Each frame the slot grows as it nears the horizontal position of its
 * grandparent transform, and its animation stays frozen until PlaySkeletonAnimation is called;
 * clicks are passed on to the wardrobe manager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Managers.Wardrobe
{
    public class CostumeItem : MonoBehaviour
    {
        private bool _isBought;
        private WardrobeManager _wardrobeManager;
        private RectTransform _rectTransform;
        private Button _buttonComponent;
        public Costume Costume;
        public SkeletonAnimation SkeletonAnimation;
        public int Order;

        public bool IsBought
        {
            get { return _isBought; }
            set
            {
                // Coming-soon costumes ignore every assignment, so _isBought keeps its value and
                // the black tint set in Initialize stays.
                if (Costume.CostumeType == Models.CostumeTypes.COMINGSOON)
                {
                    return;
                }
                _isBought = value;
                if (_isBought)
                {
                    SkeletonAnimation.Skeleton.SetColor(Color.white);
                }
                else
                {
                    SkeletonAnimation.Skeleton.SetColor(Color.gray);
                }
            }
        }

        private void Awake()
        {
            _rectTransform = this.GetComponent<RectTransform>();
            _buttonComponent = GetComponent<Button>();
        }

        private void Start()
        {
            _wardrobeManager = QuadaLia.Instance.WardrobeController.WardrobeManager;
            SkeletonAnimation.state.SetAnimation(0, "normal", true);
            // The looping normal animation is set but frozen at time scale zero;
            // PlaySkeletonAnimation and StopSkeletonAnimation switch the scale between 1 and 0.
            SkeletonAnimation.state.TimeScale = 0;
        }

        private void Update()
        {
            var dist = Math.Abs(transform.parent.parent.position.x - _rectTransform.position.x);
            if (dist > 8)
            {
                _rectTransform.localScale = Vector3.one;
            }
            else
            {
                // Cubic growth within 8 units of the grandparent's x: at distance 0 the scale is
                // 512 / 400 + 1 = 2.28, at 4 it is 64 / 400 + 1 = 1.16, and at 8 it reaches 1,
                // joining the branch above without a jump.
                var f = (8 - dist) * (8 - dist) * (8 - dist) / 400 + 1;
                _rectTransform.localScale = new Vector3(f, f, f);
            }
        }

        public void Initialize(Costume costume, bool isBought)
        {
            Costume = costume;
            if (costume.CostumeType == Models.CostumeTypes.COMINGSOON)
            {
                SkeletonAnimation.Skeleton.SetColor(Color.black);
            }
            else
            {
                QuadaLia.Instance.WardrobeController.ChangeCostume(SkeletonAnimation.skeleton, costume.CostumeType);
            }
            IsBought = isBought;
        }

        public void OnButtonClick()
        {
            // _wardrobeManager is fetched in Start, so a click is handled only once Start has run.
            _wardrobeManager.OnCostumeClicked(this);
        }
        
        public void PlaySkeletonAnimation()
        {
            SkeletonAnimation.state.TimeScale = 1;
        }

        public void StopSkeletonAnimation()
        {
            SkeletonAnimation.state.TimeScale = 0;
        }
    }
}
