/*
 * Holds the camera and player horizontal limits for one environment, and exposes the most recently
 * awoken instance through Instance, which is cleared on destroy.
 */
using UnityEngine;

public class Story_Env : MonoBehaviour
{

    private static Story_Env _refrence;
    public static Story_Env Instance { get { return _refrence; } }

   


    public float LeftLimit;
    public float RightLimit;
    public float PlayerLeftLimit;
    public float PlayerRightLimit;
    void Awake()
    {
        _refrence = this;
    }

    private void OnDestroy()
    {
        _refrence = null;
    }
}
