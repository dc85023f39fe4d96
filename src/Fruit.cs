/*
 * Any 2D collider entering this trigger loads the scene at the next build index.
 */
using Assets.Scripts.Controllers;
using UnityEngine;

public class Fruit : MonoBehaviour
{

    public Assets.Scripts.Controllers.CharacterController CharacterController;

    void OnTriggerEnter2D(Collider2D collider)
    {
        Application.LoadLevel(Application.loadedLevel + 1);
    }
}
