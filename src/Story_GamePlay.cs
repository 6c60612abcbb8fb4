/*
 * Coordinates the story scene: it holds references to the character, camera, input, pause, loading
 * and shop parts, and exposes itself through a static Instance. Start places the character, points
 * the camera at it and loads the environment of the current checkpoint. Interaction with
 * InteractivePoint zones goes through SetCurrentZone, which may walk the character closer first
 * and freezes movement until ActiveZoneJobIsDone. Freezes are stacked in lastCharacterState, so
 * nested pairs restore the earlier state, and input returns only when the stack is empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
public class Story_GamePlay : SceneController
{

    static Story_GamePlay _refrence;


    public static Story_GamePlay Instance { get { return _refrence; } }
    public Story_CharacterMove MyCharacter;
    public Story_Camera MyCamera;
    public Story_Input _input;
    public Story_Pause _pause;
    public Story_BlackLoading BlackLoading;
    public Story_Sky _sky;
    public Story_ShopPage ShopPage;
    public List<CharacterState> lastCharacterState;
    public CharacterState CurrentChracterState;
    public Vector3 DefaultSpawnPos;
    public Vector3 CarSpawnPos;


    public Story_AmbientSfx Ambient;
    public AudioMixer EnvironmentAudioMixer;
    public float EnvironmentMaxVolume = -8;


    public event System.Action<bool> OnChangeRain;
    public float RainVolume = 0;

    private void Awake()
    {
        _refrence = this;
    }

    private void OnDestroy()
    {
        _refrence = null;
    }

    public void SetRain(bool rain)
    {
        if (OnChangeRain != null)
            OnChangeRain(rain);
    }

    public void SetEnvironmentVolume(float f)
    {
        Debug.Log("SetEnvironmentVolume:" + f);
        // Maps f in 0..1 onto the mixer range from -80 to EnvironmentMaxVolume. With the default
        // of -8, f = 0.5 gives -44; Mathf.Lerp clamps f outside 0..1.
        EnvironmentAudioMixer.SetFloat("Environment", Mathf.Lerp(-80, EnvironmentMaxVolume, f));
    }
    public void ClearLog()
    {

    }

    private void OnEnable()
    {
        ClearLog();
    }

    public void RefreshEnv()
    {
        // SetEnv then moves the character and the camera to the checkpoint's environment.
        var env = StoryData.Instance.GetCurrentCheckpoint().EnvironmentIndex;

        Story_EnvManager.Instance.SetEnv(env);


    }

    public Vector3 GetDefaultPos(Vector3 defualt)
    {
        var pos = defualt;

        var check = StoryData.Instance.GetCurrentCheckpoint();
        // Only x is replaced by the checkpoint's custom value; y and z keep the environment's
        // spawn point.
        if (check.SpawnCustomPos)
        {
            pos.x = check.CustomX;
        }
        return pos;
    }
    protected override void Start()
    {

        Debug.ClearDeveloperConsole();

        base.Start();
        // Without a MainManager instance the rest of the setup is skipped.
        if (MainManager.Instance == null) return;
        var gpos = DefaultSpawnPos;

        var check = StoryData.Instance.GetCurrentCheckpoint();
        if (check.SpawnCustomPos)
        {
            gpos.x = check.CustomX;
        }
        CoinSystem.Instance.CurrentState = CoinSystem.VisibilityState.IsShowen;
        SetEnvironmentVolume(1);
        // Camera.Init reads the target's position, so the character is placed and assigned as the
        // target before Init runs.
        MyCharacter.Active(gpos);
        MyCamera.CharacterPos = MyCharacter.transform;
        MyCamera.SetTarget(Story_Camera.Target.Character);
        MyCamera.Init();

        CurrentChracterState = CharacterState.Free;

        _pause.Deactive();

        ShopPage.Deactive();


        BlackLoading.MyGameObject.SetActive(false);


        // SetEnv places the character at the environment's spawn point. The block below places it
        // again at gpos, which takes y and z from DefaultSpawnPos instead.
        RefreshEnv();


        if (check.SpawnCustomPos)
        {
            MyCharacter.Active(gpos);
        }

        HideBlackPage();

        Ambient.PlayOther(Story_AmbientSfx.OtherType.Street);
    }


    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.C))
        {
            GoSkyCycle();

        }

    }
    public bool CanMove { get { return CurrentChracterState == CharacterState.Free; } }
    public void FreezeCharacter()
    {
        Debug.Log("Freeze");
        _input.Hide();

        // Pushes the current state so UnFreeze can restore it; two freezes need two UnFreeze calls
        // before input shows again.
        lastCharacterState.Add(CurrentChracterState);

        CurrentChracterState = CharacterState.Freeze;
    }
    public void UnFreeze()
    {
        Debug.Log("UnFreeze");
        // Example: starting Free, two freezes push Free and then Freeze. The first UnFreeze
        // restores Freeze; the second restores Free and, with the stack now empty, shows input. An
        // UnFreeze on an empty stack leaves the state unchanged but still shows input.
        if (lastCharacterState.Count > 0)
        {
            CurrentChracterState = lastCharacterState[lastCharacterState.Count - 1];
            lastCharacterState.RemoveAt(lastCharacterState.Count - 1);


        }
        if (lastCharacterState.Count == 0)
        {
            _input.Show();
        }
    }

    public void Pause()
    {
        _input.Hide();
        _pause.Active();
    }

    public void UnPause()
    {
        _input.Show();
        _pause.Deactive();
    }
    public InteractivePoint CurrentPoint;

    private int _currentZone_Event_Index;

    public void CharacterLookAtPoint(Vector3 pos)
    {
        if (MyCharacter == null) return;
        bool forward = false;
        // Faces forward when the point has a greater x than the character's driver; equal x counts
        // as not forward.
        if (MyCharacter.MyDriver.MyTransform.position.x < pos.x)
        {
            forward = true;
        }
        MyCharacter.SetForward(forward);
    }

    public void PlayConversation(Conversation.ConversationData data)
    {
        Conversation.ConversationSystem.Instance.PlayConversation(data);
    }

    bool inSelectCurrentZoneFreezed;
    public void SetCurrentZone(InteractivePoint zone, bool auto)
    {
        // An inactive zone is not selected, and it is cleared if it was the current zone.
        if (!zone.gameObject.activeInHierarchy)
        {
            SetNullCurrentZone(zone);
            return;
        }


        CurrentPoint = zone;
        CharacterLookAtPoint(zone.MyTransform.position);
      
       


        // With auto, the zone's first job runs at once without a freeze. Otherwise selection may
        // walk the character to the zone and then freezes it.
        if (auto)
        {
            DoCurrentZoneJob();
        }
        else
        {
            SelectCurrentZone();
        }
    }   

    public void DoCurrentZoneJob(int index = -1)
    {
        _doZoneJob(index);
    }

    public bool PlayerGoingToPos;
    private void _doZoneJob(int index)
    {
        if (index == -1) index = 0;

        _currentZone_Event_Index = index;


        if (MyCharacter != null)
        {
            // Unless the zone asks otherwise, any walk toward a position is stopped before the job
            // runs.
            if (!CurrentPoint.DontStopWhenEnterTrigger)
            {
                MyCharacter.StopMoveToPos();
            }
        }
        CurrentPoint.DoYourJob(index);

    }

    private void SelectCurrentZone()
    {
      
            if (CurrentPoint.ForceToWalkNear)
            {
                var pos = CurrentPoint.GetNearPos(MyCharacter.MyDriver.MyTransform.position);
                // Walks only when the character is more than 0.2 units away on x, and the
                // selection job then runs from the walk's completion callback.
                if (Mathf.Abs(pos.x - MyCharacter.MyDriver.MyTransform.position.x) > 0.2f)
                {
                    PlayerGoToPos(pos, () =>
                    {
                        _SelectCurrentZone_Job();
                       
                    });
                    return;
                }
            }

        _SelectCurrentZone_Job();

    }

    private void _SelectCurrentZone_Job()
    {
        if (CurrentPoint != null)
        {
            if (CurrentPoint.MyTransform != null)
            {
                CharacterLookAtPoint(CurrentPoint.MyTransform.position);
            }
        }
        // Selection ends here, before any freeze, if the zone was cleared during the walk; this
        // freeze is released later by ActiveZoneJobIsDone.
        if (CurrentPoint == null) return;

        inSelectCurrentZoneFreezed = true;
        FreezeCharacter();

        CurrentPoint.IsSelected = true;

        if (CurrentPoint.Visual != null)
        {
            CurrentPoint.Visual.SetOpen(true);
        }

        CurrentPoint.DoYourJob(0);
    }

    public void SetNullCurrentZone(InteractivePoint zone)
    {
        if (CurrentPoint == zone)
        {

            if (CurrentPoint.Visual != null)
            {
                CurrentPoint.Visual.SetOpen(false);
            }
            CurrentPoint = null;
        }
    }

    public void ActiveZoneJobIsDone(InteractivePoint zone, int indexOfJob)
    {

        Debug.Log("IO Done " + name, gameObject);

        zone.IsSelected = false;


        // Clears CurrentPoint only if it is still this zone, then pops one freeze.
        SetNullCurrentZone(zone);


        UnFreeze();

    }



    public void PlayerGoToPos(Vector3 pos, System.Action end)
    {
        PlayerGoingToPos = true;
        // PlayerGoingToPos is cleared either in the move's completion callback, which also calls
        // end, or by EndPlayerGoToPos.
        MyCharacter.MoveToPos(pos.x, () =>
        {
            Debug.Log("end pos");
            PlayerGoingToPos = false;
            if (end != null)
                end();
        });
    }

    public void EndPlayerGoToPos()
    {
        if (PlayerGoingToPos)
        {
            MyCharacter.StopMoveToPos();
            PlayerGoingToPos = false;
        }
    }


    public void GoSkyCycle()
    {
        _input.Hide();
        // The camera target switches for the cycle and switches back in the callback, with input
        // hidden in between.
        MyCamera.Switch();
        _sky.StartCycle(() =>
        {
            _input.Show();

            MyCamera.Switch();

        });
    }

    public void ShowShop(InteractivePoint.BuyItem item, System.Action<bool> end = null)
    {
        ShopPage.Ask(item.Icon, item.FarsiName, item.CoinPrice, end);
    }

    public void PlayAdditive(string name, string customStartTextLoading, string customEndTextLoading, System.Action end)
    {
        Debug.Log("PlayAdditive: " + name);

        // Nested steps: fade in the black loading screen, show the additive content, then fade
        // out. Only after the fade-out are the character, arrows, ambient sound and environment
        // volume restored.
        SetEnvironmentVolume(0);
        FreezeCharacter();

        Story_ItemArrows.Instance.SetVisibily(false);
        BlackLoading.Show(customStartTextLoading, () =>
       {

           StoryAdditive.AdditiveSystem.Instance.Show(name, customEndTextLoading, (e) =>
           {
               Debug.Log("Hide");
               BlackLoading.Hide(() =>
              {
                  Debug.Log("Hide2");
                  UnFreeze();
                  if (end != null)
                      end();

                 
                  Story_ItemArrows.Instance.SetVisibily(true);
                  Ambient.PlayOther(Story_AmbientSfx.OtherType.Street);
                 
                  SetEnvironmentVolume(1);
              });
           });

       });

    }

    public void OnUiClickMarket()
    {
       
       
        
        // Starts the market game only on a positive answer to the message box.
        MessageBox.Instance.AskMeessage("؟ﺭﺎﮐ ﺮﺳ ﯼﺮﺑ ﯼﺍﻮﺧ ﯽﻣ", "", (r) =>
        {
            if (r)
            {

                MainManager.Instance.PlayMarketGame();
            }

        });
    }

    public enum CharacterState
    {
        Freeze,
        Free
    }

    public enum WindType
    {
        None = 0,
        Right = 1,
        Left = 2
    }
}
