/*
 * Sends this trigger's x and BatY to LevelController.TriggerBat when a collider tagged Player
 * enters, then ignores further entries.
 */
using Assets.Scripts;
using Assets.Scripts.Controllers;
using UnityEngine;

public class BatTrigger : MonoBehaviour
{
    private bool _used;
    public int BatY;

    private void OnEnable()
    {
        // Re-arms the trigger on restart.
        Assets.Scripts.Controllers.CharacterController.CharacterRestarted += CharacterControllerOnCharacterRestarted;
    }

    private void CharacterControllerOnCharacterRestarted()
    {
        _used = false;
    }

    private void OnDisable()
    {       
        Assets.Scripts.Controllers.CharacterController.CharacterRestarted -= CharacterControllerOnCharacterRestarted;
    }

    // Use this for initialization
    private void Start()
    {
        // Clamps BatY to -5..5: 8 becomes 5 and -7 becomes -5.
        if (BatY > 5)
            BatY = 5;
        else if (BatY < -5)
            BatY = -5;
    }

    private void OnTriggerEnter2D(Collider2D col2D)
    {
        if (_used)
        {
            return;
        }
        if (col2D.tag == "Player")
        {
            QuadaLia.Instance.LevelController.TriggerBat(transform.position.x, BatY);
            // Marked used only on a Player hit, so other colliders do not use it up.
            _used = true;
        }
    }
}
