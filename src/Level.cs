/*
 * Drives a single rescue level: Awake registers the level in G, creates holder objects and the
 * stretcher, and attaches the goal, star, nav, paint, rehearsal and team modules, so those exist
 * before any other script reads them. A round runs through LevelState rescue, then pick when the
 * sufferer is reached, back after the pick-up delay, and leave when the helicopter is reached,
 * ending in GameWin. GameLose instead restarts the level after a fade. Restart and Start both
 * funnel into GameStart, which resets the round flags. It also holds Update off for a short delay
 * through delayStart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using DG.Tweening;
using UnityEngine;

public class Level : MonoBehaviour,IRestart
{
    public Helicopter helicopter;
    public Rescuer rescuer0;
    public Rescuer rescuer1;
    public Sufferer sufferer;
    public FarmGroup farmGroup;
    public CameraFollower camFollower;

    public OceanGroup oceanGroup;
    public OceanParam oceanParam;

    public Color bgColor0, bgColor1;

    internal Stretcher stretcher;

    internal Transform stoneParent;
    internal Transform trapParent;

    internal List<Component> traps = new List<Component>();
    internal int theme;

    public LocalNavMeshBuilder lnmb;
    internal int tutorID;
    public bool isScreenCaptureAll;

    void Awake()
    {
        // Set first, because the module components added below and other scripts read G.level.
        G.level = this;

        if (!stoneParent)
        {
            var go = new GameObject("Stones");
            stoneParent = go.transform;
        }
        if (!trapParent)
        {
            var go = new GameObject("Traps");
            trapParent = go.transform;
        }
        if (!stretcher)
        {
            stretcher = Instantiate(G.prefab.stretcher);
        }

        G.goals = gameObject.AddComponent<GoalModule>();
        G.stars = gameObject.AddComponent<StarModule>();
        G.nav = gameObject.AddComponent<NavModule>();
        G.paint = gameObject.AddComponent<PaintModule>();
        G.rehearsal = gameObject.AddComponent<RehearsalModule>();
        G.team = gameObject.AddComponent<RescuerTeam>();
    }

    #region SetLevel
    public void SetThemeData(LevelFileData data)
    {
        // Theme values other than 0 or 1 leave the camera background unchanged in SetData.
        theme = data.theme;

        oceanParam = new OceanParam();
        oceanParam.type = data.ocean;
    }

    // Data ==> Level
    public void SetData(LevelFileData data)
    {
        SetThemeData(data);
        tutorID = data.tutorID;

        // Passes the same file data on to the rehearsal module, so it must already be attached,
        // which Awake guarantees.
        G.rehearsal.SetData(data);
        if (theme == 0)
        {
            camFollower.camera.backgroundColor = bgColor0;
        }
        else if (theme == 1)
        {
            camFollower.camera.backgroundColor = bgColor1;
        }
    }
    #endregion

    private void Start()
    {
        G.ui.Restart();

        camFollower.targetObj0 = rescuer0.gameObject;
        camFollower.targetObj1 = rescuer1.gameObject;
        rescuer0.isLeader = true;
        GameStart();
    }

    public void OnLevelLoadDone()
    {
        RestartManager.Restart();

        G.ui.levelSelectUI.gameObject.SetActive(false);
        G.ui.topBar.SetLevelIdx(G.levelManager.GetCurrentLevelIdx());

        // Hides the black screen one frame later, after the restart work in this frame has run.
        StartCoroutine(_DelayHideBlackScreen());
    }
    IEnumerator _DelayHideBlackScreen()
    {
        yield return null;
        G.ui.HideBlackScreen();
    }
    #region GameStart

    public void Restart()
    {
        // Pauses Update until GameStart's delayed call clears the flag again.
        delayStart = true;

        rescuer0.gameObject.SetActive(true);
        rescuer1.gameObject.SetActive(true);
        sufferer.gameObject.SetActive(true);
        stretcher.gameObject.SetActive(true);

        sufferer.Restart();
        G.team.Restart();
        stretcher.Restart();

        // Cancels pending win, lose, pick-up and helicopter coroutines from the previous round so
        // they cannot fire into the new one; the Invoke scheduled by GameStart is not a coroutine
        // and is unaffected.
        StopAllCoroutines();

        G.ui.tutorUI.Stop();

        GameStart();
    }

    public void StartAsNew()
    {
        // Only a fresh start or NextLevel resets the retry count; Restart after a loss keeps it.
        retryCount = 0;
        G.ui.tutorUI.isOpen = false;
        G.ui.tutorUI.Restart();
        G.ui.skipBtn.Refresh();
    }

    void GameStart()
    {
        // Clearing both flags re-arms GameWin and GameLose, which each run only once per round.
        isGameWin = false;
        isGameLose = false;
        state = LevelState.rescue;

        stretcher.isCarrySufferer = false;

        G.nav.GameStart();
        G.paint.GameStart();
        G.rehearsal.GameStart();

        G.ui.GameStart();

        G.record.ClearLevelDC();
        G.ui.RefreshDiamondsAndCoins();

        camFollower.shiftValue = 0;
        camFollower.pattern = CameraFollower.Pattern.target_rescuer;

        G.rehearsal.PlayOpeningCam();

        // Ocean size follows the farm grid in world units, e.g. 20 quads of scale 2 gives 40.
        oceanGroup.SetSize(oceanParam, farmGroup.quadNumX * farmGroup.quadScale, farmGroup.quadNumY * farmGroup.quadScale);

        // Update stays idle for 0.04 seconds after each start.
        Invoke(nameof(_DelayRestart), 0.04f);
    }
    void _DelayRestart()
    {
        delayStart = false;
    }
    #endregion

    public bool delayStart = true;

    void Update()
    {
        if (delayStart)
        {
            return;
        }

        RefreshCamShiftValue();

        G.nav.RefreshMoveDis();
    }

    void RefreshCamShiftValue()
    {
        if (state == LevelState.back || state == LevelState.leave)
        {
            // The camera shift grows by 2 per second only while returning or leaving; GameStart
            // resets it to 0.
            camFollower.shiftValue += Time.deltaTime * 2;
        }
    }

    public void OnReachSuffer()
    {
        G.ui.ShowCompleteCracker(true);
        G.ui.ShowPickSuffererCracker(true);

        state = LevelState.pick;
    }

    public void PickUpSufferer()
    {
        sufferer.OnPick();
        stretcher.isCarrySufferer = true;

        // Swaps the two rescuers' positions and turns each by 180 degrees, so the pair heads back
        // with the stretcher.
        var tmpPos = rescuer0.transform.position;
        rescuer0.transform.position = rescuer1.transform.position;
        rescuer1.transform.position = tmpPos;
        rescuer0.transform.rotation *= Quaternion.Euler(0, 180, 0);
        rescuer1.transform.rotation *= Quaternion.Euler(0, 180, 0);

        StartCoroutine(_DelayPickUpSufferer());
    }
    IEnumerator _DelayPickUpSufferer()
    {
        // State changes to back only after this 0.06 second wait.
        yield return new WaitForSeconds(0.06f);

        G.nav.OnPickUpSufferer();
        state = LevelState.back;

        if (camFollower.pattern == CameraFollower.Pattern.finger)
        {
            // If the camera was following a finger, it is handed back to the rescuers.
            camFollower.targetPos = camFollower.fingerObj0;
            camFollower.pattern = CameraFollower.Pattern.target_rescuer;
        }
    }
    public void BackToHelicopter()
    {
        state = LevelState.leave;

        StartCoroutine(_HelicopterLeave());
    }

    IEnumerator _HelicopterLeave()
    {
        // After 0.2 seconds the team, stretcher and sufferer are hidden, the helicopter flies off
        // and the win is triggered.
        yield return new WaitForSeconds(0.2f);

        rescuer0.gameObject.SetActive(false);
        rescuer1.gameObject.SetActive(false);
        stretcher.gameObject.SetActive(false);
        sufferer.gameObject.SetActive(false);

        helicopter.Fly();
        GameWin();
    }

    public int retryCount = 0;

    bool isGameWin = false;
    bool isGameLose = false;

    internal LevelState state = LevelState.rescue;

    public void GameWin()
    {
        if (!isGameWin) {
            isGameWin = true;

             StartCoroutine(_GameWin());
        }
    }

    IEnumerator _GameWin()
    {
        // The complete page appears 1.2 seconds after the win: 1.0 before the unlock check and 0.2
        // after.
        yield return new WaitForSeconds(1.0f);

      int currentLevel = G.levelManager.GetCurrentLevelIdx();
        bool willShowUnlockPage = false;
        // index is -1 for levels not in the list; the skin type is then never used. Even positions
        // in the list offer a rescuer skin, odd ones a helicopter skin.
        int index = Array.IndexOf(UnlockPage.ShowSellLevelIdxs, currentLevel);
        bool showSell = index >= 0;
        SkinType skinType = (index % 2 == 0) ? SkinType.Rescuer : SkinType.Heli;
        if (showSell)
        {
          // The sell page is shown only when PickLockedOne finds a locked skin of that type;
          // otherwise the complete page is still shown.
          if (G.ui.unlockPage.PickLockedOne(skinType))
          {
            G.ui.unlockPage.ShowSell();
            willShowUnlockPage = true;
          }
        }
        else
        {
          Debug.Log("sssssssssssssssssssssssss2222222222222222222222222222" );
          // Levels not in the sell list set IsUnlock and open an ad under the "level_win" key
          // instead.
          IsUnlock = true;
          Obdatec.Extend.MonoSingleton<Obdatec.ADManager, Obdatec.ADBase>.Instance.OpenAd("level_win", null);
        }

        yield return new WaitForSeconds(0.2f);

        G.ui.ShowCompletePage(true);
    }

    public void NextLevel()
    {
        // Commits this level's DC into the game's DC before refreshing the display, then clears
        // retries.
        G.record.AddLevelDCToGameDC();
        G.ui.RefreshDiamondsAndCoins();
        retryCount = 0;

        // G.canShowUISelect picks between NextRealLevel and NextLevel on the level manager.
        if (G.canShowUISelect)
            G.levelManager.NextRealLevel();
        else
            G.levelManager.NextLevel();
    }

    public void GameLose(bool stretcherDead = true)
    {
        if (!isGameLose) {
            rescuer0.Dead(0.5f);
            rescuer1.Dead(0.5f);

            // Passing false leaves the stretcher untouched while both rescuers still die.
            if (stretcherDead)
                stretcher.Dead();

            isGameLose = true;

            StartCoroutine(_GameLose());
        }
    }

    IEnumerator _GameLose()
    {
        G.ui.sceneSwiftUI.FadeOutFadeIn(0.8f, 0.4f);
        // Waits the same 0.8 seconds passed as the first fade argument before restarting, so the
        // reload happens during the fade.
        yield return new WaitForSeconds(0.8f);
        retryCount++;
        G.levelManager.RestartLevel(false);
    }
    public bool IsUnlock = false;
}
