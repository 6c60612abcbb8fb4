using UnityEngine;

public class Story_SideWalk : MonoBehaviour
{
    [SerializeField]
    private GameObject _rainDrops;

    private void Start()
    {
        _rainDrops.SetActive(false);
    }

    private void OnEnable()
    {
        // Guarded because this may enable before or after Story_GamePlay exists; if missing no
        // rain is shown.
        if (Story_GamePlay.Instance)
        {
            Story_GamePlay.Instance.OnChangeRain += Instance_OnChangeRain;
        }
    }

    private void Instance_OnChangeRain(bool obj)
    {
        _rainDrops.SetActive(obj);
    }

    private void OnDisable()
    {
        if (Story_GamePlay.Instance)
        {
            Story_GamePlay.Instance.OnChangeRain -= Instance_OnChangeRain;
        }
    }
}
