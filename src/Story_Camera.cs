/*
 * Moves a camera toward either a character or a sky transform, adding the current profile's
 * offset, and eases the orthographic size toward the profile's zoom. CheckPos clamps the
 * horizontal position so the view rectangle stays inside the left and right limits of the
 * environment that Story_EnvManager currently reports. Init and FixPos set position and size at
 * once, and Update interpolates both every frame. Switch toggles the target and ChangePorfile
 * cycles through Profiles. IsInCamera tests points against the width and height that CheckPos last
 * computed.
 */
using UnityEngine;

public  class Story_Camera : MonoBehaviour
{
    public Transform CharacterPos;
    public Transform SkyPos;

    public Transform Camera;
    public Camera MyCamera;


    public Vector3 Offset;
    public float FollowSpeed;
    public float ZoomSpeed;

    private Target _currentTarget;
    private float currentFOV;

    private float height ;
    private float width;

    public Profile[] Profiles;

    public int CurrentProfile;
    // Start is called before the first frame update
    void Start()
    {

        // Width and height start from the orthographic size; CheckPos keeps them at the current
        // profile's zoom for the clamp and the visibility test.
        height = MyCamera.orthographicSize * 2;
        width = height * MyCamera.aspect;

    }

    public void Init()
    {
        currentFOV = MyCamera.fieldOfView;

        // Position is set directly rather than lerped, so the first frame already shows the
        // clamped view; GetCurrentProfile needs Profiles to be non-empty.
        Camera.position = CheckPos(GetTarget().position + GetCurrentProfile().Offset);
        MyCamera.orthographicSize = GetCurrentProfile().Zoom;
    }

    public void SetTarget(Target t)
    {
        _currentTarget = t;
    }
    public void Switch()
    {
        if (_currentTarget == Target.Character)
        {
            SetTarget(Target.Sky);
        }
        else
        {
            SetTarget(Target.Character);
        }
    }

    public void FixPos()
    {
        Camera.position = CheckPos(GetTarget().position + GetCurrentProfile().Offset); 
        MyCamera.orthographicSize = GetCurrentProfile().Zoom;

    }

    public void ChangePorfile()
    {
        CurrentProfile++;
        // Wraps around: with three profiles, index 2 becomes 3 and is then reset to 0.
        if(CurrentProfile > Profiles.Length - 1)
        {
            CurrentProfile = 0;
        }
        
    }
    public void SetFOV(float f)
    {
        currentFOV = f;
    }
    public Transform GetTarget()
    {
        switch (_currentTarget)
        {
            case Target.Sky:
                return SkyPos;
             

            case Target.Character:
                return CharacterPos;

        }
        // Fallback when the target matches no case: the camera follows its own transform plus the
        // offset.
        return Camera;
    }

    private Vector3 CheckPos(Vector3 p)
    {
        // The view the camera snaps or eases to is the current profile's zoom.
        height = GetCurrentProfile().Zoom * 2;
        width = height * MyCamera.aspect;

        // Example: zoom 5 with aspect 1.6 gives height 10 and width 16, and a RightLimit of 20
        // caps x at 12 so the right edge sits on the limit. The left check runs second, so when
        // the environment is narrower than the view, the left limit wins.
        if(p.x + width  / 2 > Story_EnvManager.Instance.GetEnv().RightLimit)
        {
            p.x = Story_EnvManager.Instance.GetEnv().RightLimit - width / 2;
        }

        if (p.x - width  / 2 < Story_EnvManager.Instance.GetEnv().LeftLimit)
        {
            p.x = Story_EnvManager.Instance.GetEnv().LeftLimit + width / 2;
        }

        return p;
    }
    public Profile GetCurrentProfile()
    {
       
        return Profiles[CurrentProfile];
    }

    // Update is called once per frame
    void Update()
    {
      
            // The factor FollowSpeed * deltaTime moves the camera a fraction of the remaining
            // distance each frame, so it slows as it nears the clamped target.
            Camera.position = Vector3.Lerp(Camera.position, CheckPos(GetTarget().position + GetCurrentProfile().Offset), FollowSpeed * Time.deltaTime);

        
        MyCamera.orthographicSize = Mathf.Lerp(MyCamera.orthographicSize, GetCurrentProfile().Zoom, Time.deltaTime * ZoomSpeed);
    }


    /// <summary>
    /// Tests against the view rectangle of the current profile's zoom, centred on the camera
    /// position.
    /// </summary>
    public bool IsInCamera(Vector3 pos)
    {
        if (pos.x > Camera.position.x + width / 2) return false;
        if (pos.x < Camera.position.x - width / 2) return false;
        if (pos.y > Camera.position.y + height / 2) return false;
        if (pos.y < Camera.position.y - height / 2) return false;


        return true;
    }

    public enum Target
    {
        Sky,
        Character
    }
    [System.Serializable]
    public class Profile
    {
        public Vector3 Offset;
        public float Zoom;
    }
}
