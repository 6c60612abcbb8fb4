/*
 * Sets the Animator's "Fade" bool while a collider tagged "Player" is inside this object's 2D
 * trigger, and clears it when that collider leaves.
 */
using UnityEngine;

public class Story_FrontObjects : MonoBehaviour
{
    [SerializeField] Animator _animator;
    
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            _animator.SetBool("Fade", true);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag == "Player")
        {
            _animator.SetBool("Fade", false);
        }
    }
}
