using UnityEngine;

public class Story_SideWalk : MonoBehaviour
{
    [SerializeField]
    private GameObject _rainDrops;

    private void Start()
    {
        _rainDrops.SetActive(false);
        OnEnable();
    }

    private void OnEnable()
    {
        // Guarded because this may enable before Story_GamePlay exists; Start then subscribes
        // again, and the removal first keeps it to one subscription.
        if (Story_GamePlay.Instance)
        {
            Story_GamePlay.Instance.OnChangeRain -= Instance_OnChangeRain;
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
