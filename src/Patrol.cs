/*
 * Keeps an Actor roaming endlessly. Each state either waits, or walks the actor to a location's x
 * and then waits. Every wait ends by picking another random state, which may be the same one.
 */
using UnityEngine;

public class Patrol : MonoBehaviour
{
    [SerializeField]
    private Actor _actor;

    [SerializeField]
    private State[] States;
    void Start()
    {
        // Integer Random.Range excludes the maximum, so every index is reachable. States must not
        // be empty.
        SetState(States[Random.Range(0, States.Length)]);
    }


    public void SetState(State s)
    {
        switch (s.CurrentType)
        {
            case State.Type.Wait:
                waitForState(s.WaitTime);
                break;
            case State.Type.Loc:
                _actor.MoveTo(s.Loc.position.x, () =>
                {
                    Invoke("endWait", s.WaitTime);
                }
                );
                break;
        }
    }

    private void waitForState(float time)
    {
        Invoke("endWait", time);
    }

    private void endWait()
    {
        SetState(States[Random.Range(0, States.Length)]);
    }

    [System.Serializable]
    public class State
    {
        public string Name;
        public Type CurrentType;
        public Transform Loc;
        public float WaitTime;
        public enum Type { Wait, Loc }
    }
}
