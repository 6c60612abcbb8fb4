/*
 * Each frame, shows NoMatchObj only when none of Childs is active, hiding it as soon as one active
 * child is found; an empty Childs array shows it.
 */
using UnityEngine;

public class StreetMatches : MonoBehaviour
{
    public GameObject NoMatchObj;
    public Transform ParentOFTitles;
    public GameObject[] Childs;

    private void Update()
    {
        for (int i = 0; i < Childs.Length; i++)
        {
            if (Childs[i].activeSelf)
            {
                NoMatchObj.SetActive(false);
                return;
            }
        }
        NoMatchObj.SetActive(true);
        return;
    }
}
