/*
 * Gives the object a random z rotation from minRot to maxRot on each enable.
 */
using UnityEngine;

public class DirtRandomRotator : MonoBehaviour
{
    [SerializeField] private float minRot;
    [SerializeField] private float maxRot = 360;

    private void OnEnable()
    {
        transform.rotation = Quaternion.Euler(0, 0, Random.Range(minRot, maxRot));
    }
}
