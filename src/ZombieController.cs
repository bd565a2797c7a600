/*
 * Wanders a Rigidbody-driven character on flat ground. Every second ChangeState decides, with
 * probability mobility, whether to walk, and picks a new horizontal direction, while FixedUpdate
 * moves and turns the body whenever the Move flag is set. Touching a trigger tagged MainCamera
 * plays a death animation and restarts the loop a second later.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ZombieController : MonoBehaviour
{
    [SerializeField]
    private Animator animator;
    [SerializeField] 
    private Rigidbody rigidbody;
    [SerializeField]
    private float speedMove;
    [SerializeField]
    private float rotationSpeed;
    private Vector3 DirectionMove;
    [Range(0, 1)]
    [SerializeField]
    private float mobility = 0.5f;
    /// <summary>
    /// Stored in the Animator's Move parameter, so the animation and the movement read the same
    /// flag.
    /// </summary>
    private bool move
    {
        set { animator.SetBool("Move", value); }
        get { return animator.GetBool("Move"); }
    }

    private void OnEnable()
    {
        StartCoroutine(ChangeState());
    }

    private void Start()
    {
        // Appends the instance id to give each instance a distinct name.
        name = $"{name} {GetInstanceID()}";
    }

    IEnumerator ChangeState()
    {
        var delay = new WaitForSeconds(1);
        while (true)
        {

            yield return delay;
            // Example: mobility 0.5 walks in about half of the seconds; 0 never walks, and 1
            // always does.
            move = Random.value <= mobility;
            if (move)
            {
                DirectionMove = Random.onUnitSphere;
                // Zeroing y and renormalizing keeps the direction horizontal with unit length.
                DirectionMove.y = 0;
                DirectionMove.Normalize();
            }
        }
    }

    void FixedUpdate()
    {
        if (move)
        {
            Vector3 nextPosition = rigidbody.position + DirectionMove * speedMove * Time.deltaTime;
            rigidbody.MovePosition(nextPosition);
            // The look target is the step direction.
            Quaternion newRotate = Quaternion.LookRotation(nextPosition - rigidbody.position, Vector3.up);
            // Turns part of the way each step, by rotationSpeed × deltaTime, for a gradual turn.
            newRotate = Quaternion.Slerp(rigidbody.rotation, newRotate, rotationSpeed * Time.deltaTime);
            rigidbody.MoveRotation(newRotate);
        }

    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("MainCamera"))
        {
            // The wander loop stops and starts again 1 second later.
            move = false;
            StopAllCoroutines();
            animator.SetFloat("RandDeath", Random.value);
            animator.SetTrigger("Death");
            Invoke("InvokeStart", 1f);
        }
    }

    void InvokeStart()
    {
        StartCoroutine(ChangeState());
    }
}
