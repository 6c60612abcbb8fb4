/*
 * Holds the match tuning values in a Unity asset loaded lazily from Resources. It covers match
 * time and win reward, followed by distance thresholds and a tackle wait time, grouped by header
 * for attack, defence and goalkeeper behaviour.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "DataBase/Info")]
public class Info : ScriptableObject
{
    static Info _refrence;
    public static Info Instance
    {
        get
        {
            if (_refrence == null)
                _refrence = Resources.Load<Info>("DataBases/Info");
            return _refrence;
        }
    }

    [Header("Match Settings")]
    public float GameTime;
    public int WinCoin;

    [Header("GamePlay")]
    public float DistanceToInitialPosition = 0.5f;

    [Header("Attack")]
    public float PenaltyAreaRadiusRatioForShoot = 1.1f;
    public float DistanceToWingmanPosForWander = 5f;
    public float DistanceToCheckOpponentTackling = 5f;

    [Header("Deffence")]
    public float DistanceToBallForPursueBall= 50f;
    public float DistanceToBallForStealBall = 20f;
    public float DistanceToBallForStealBallWithPlayer = 2.5f;
    public float DistanceToInitPosForPatroling = 5f;
    public float DistanceToCharacterForTackle_Player = 5f;
    public float DistanceToCharacterForTackle_PlayerTeam = 5f;
    public float DistanceToCharacterForTackle_Opponent = 5f;
    public float WaitTimeToTackle = 1f;

    [Header("GoalKeeper")]
    public float DistanceGoalkeeprToCharacterForTackle = 3f;
}
