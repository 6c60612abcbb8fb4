/*
 * Follows the player with an orthographic camera, clamping the camera's x so its view stays within
 * minX..maxX, and eases toward the target each frame.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    [SerializeField]
    private Transform player;

    [SerializeField]
    private Vector3 offset;

    [SerializeField]
    private float minX, maxX, followSpeed = 6f;

    private float halfWidth;
    private Camera cam;
    
    void Start()
    {
        cam = GetComponent<Camera>();
        float h = 2f * cam.orthographicSize;
        float w = h * cam.aspect;
        // Half the visible width in world units. Example: orthographicSize 5 at aspect 1.6 gives a
        // height of 10, a width of 16 and a halfWidth of 8. It is computed once, so later changes
        // to size or aspect are not picked up.
        halfWidth = w / 2f;
    }

    void LateUpdate()
    {
        float cameraX = player.position.x + offset.x;
        float cameraY = player.position.y + offset.y;
        
        if (cameraX < minX + halfWidth )
        {
            cameraX = minX + halfWidth;
        } else if (cameraX > maxX - halfWidth)
        {
            cameraX = maxX - halfWidth;
        }
        
        Vector3 targetPosition = new Vector3(cameraX, cameraY, -10);
        // Each frame covers followSpeed times deltaTime of the remaining distance. Example: 6 ×
        // 0.033 ≈ 0.2 at 30 fps.
        transform.position = Vector3.Lerp(transform.position, targetPosition, followSpeed * Time.deltaTime);
    }
}
