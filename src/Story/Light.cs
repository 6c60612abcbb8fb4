/*
 * Drives an Animator's Show flag from a 2D trigger: the flag is cleared while a collider tagged
 * Player is inside and set again when it leaves.
 */
using UnityEngine;


namespace Story {
    public class Light : MonoBehaviour {

        [SerializeField]
        private Animator _animator;

        private void OnTriggerEnter2D (Collider2D collision) {
            if (collision.tag == "Player") {
                _animator.SetBool("Show", false);
            }
        }
 
        private void OnTriggerExit2D (Collider2D collision) {
            if (collision.tag == "Player") {
                _animator.SetBool("Show", true);
            }
        }
    }
}
