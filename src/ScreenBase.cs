/*
 * Base class for UI screens: it tracks whether the screen accepts input through its enter, exit,
 * obscure and unobscure hooks, and handles the Escape key for subclasses that keep this Update.
 * Escape is ignored while a blocking dialog, the intro, a pending boss fight or a plot point is
 * active. Otherwise it opens the exit confirmation on the map, or sends any screen other than the
 * main menu back to the map.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaVex;
using System.Collections;

public abstract class ScreenBase : MonoBehaviour
{
    /// <summary>
    /// Set true on enter and unobscure and false on exit and obscure; Update does not read it.
    /// </summary>
    protected bool _canInteract;

    public bool canInteract
    {
        get
        {
            return _canInteract;
        }
    }
    public abstract void Initialize();

    public virtual void OnScreenEnter()
    {
        _canInteract = true;
        Singleton<AudioController>.instance.PlayBackgroundMusic(DataManager.instance.audioConfigurationData.gameMusicLoop.asset);
    }

    public virtual void OnScreenExit()
    {
        _canInteract = false;
    }

    public virtual void OnObscured()
    {
        this._canInteract = false;
    }

    public virtual void OnUnobscured()
    {
        this._canInteract = true;
    }

    public virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)){
            // The exit dialog is searched for in the effects container because the map branch
            // below moves it there, so pressing Escape again while it is open does nothing.
            var quitDial = ScreenManager.instance.effectsContainer.GetComponentInChildren<ExitConfirmDialog>();
            var crateDial = ScreenManager.instance.dialogContainer.GetComponentInChildren<CrateDialog>();

            if (quitDial != null || crateDial != null || (BaseGameController.instance as GameController).introSequenceActive || SeasonService.instance.bossFightPending)
            {
                return;
            }

            if (ScreenManager.instance.isLoadingAsyncDialog || ScreenManager.instance.dialogContainer.childCount > 0)
            {
                return;
            }

            if(PlotPointDialog.activePlotPointCount > 0)
            {
                return;
            }

            if (ScreenManager.instance.currentScreenID == ScreenID.Map)
            {
                ScreenManager.instance.ShowDialogAsync<ExitConfirmDialog>("ExitConfirmDialog", true, false, (dialog) =>
                {
                    dialog.Initialize();
                    ScreenManager.instance.SetParentEffectsContainer(dialog.gameObject);
                });
            }
            else if(ScreenManager.instance.currentScreenID != ScreenID.MainMenu)
            {
                ScreenManager.instance.ShowScreen(ScreenID.Map);
            }
        }
    }

    protected IEnumerator FixScrollViewOnUnity5_6(ScrollRect scrollRect)
    {
        // Setting the movement type waits until the end of the frame in which the coroutine
        // starts.
        yield return new WaitForEndOfFrame();
        scrollRect.movementType = ScrollRect.MovementType.Clamped;
    }
}
