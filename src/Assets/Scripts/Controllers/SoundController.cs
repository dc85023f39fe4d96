/*
 * Empty placeholder controller with a constructor and no state.
 */
using UnityEngine;
using Assets.Scripts;

namespace Assets.Scripts.Controllers
{
    public class SoundController
    {
        public SoundController()
        {
        }
    }
}
