/*
 * Base for dialogs. Close plays a close sound once data is initialized and then calls the
 * overridable OnClosed, which raises onClosed so the owner can react. Update maps the Escape key
 * to HandleBackButtonPressed, but while any plot point dialog is active only after a subclass has
 * called AllowBackButtonDuringPlotPoints and its delay has passed.
 */
using System;
using System.Collections;
using SoltaVex;
using UnityEngine;

public class DialogBase : MonoBehaviour, IDialog
{
	public const int UNDEFINED_DIALOG_LAYER = -1;
	public const int ROOT_DIALOG_LAYER = 0;
	private const float DEFAULT_BACKBUTTON_DELAY = 0.25f;
	public event Action<DialogBase> onClosed;

	/// <summary>
	/// Layer for a dialog opened from this one, one above its own.
	/// </summary>
	protected int _newDialogLayer { get { return dialogLayer + 1; } }

	[HideInInspector]
	public bool unloadAssetAfterClose = true;

	[HideInInspector]
	public int dialogLayer = UNDEFINED_DIALOG_LAYER;

	public RectTransform rectTransform { get { return transform as RectTransform; } }

	private bool _allowBackButtonDuringPlotPoints;

	protected void AllowBackButtonDuringPlotPoints(float delay = DEFAULT_BACKBUTTON_DELAY)
	{
		// Reset first so Escape stays blocked during plot points until the delay ends.
		_allowBackButtonDuringPlotPoints = false;
		StartCoroutine(AllowAfterDelay(delay));
	}

	private IEnumerator AllowAfterDelay(float delay)
	{
		// With a zero or negative delay the coroutine sets the flag at once, inside
		// StartCoroutine.
		if (delay > 0)
		{
			yield return new WaitForSeconds(delay);
		}

		_allowBackButtonDuringPlotPoints = true;
	}

	public virtual void HandleCloseButtonPress()
	{
		Close();
	}

	public void Close()
	{
		// The sound is skipped before data is ready, but OnClosed still runs.
		if (DataManager.instance.isInitialized)
		{
			Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.closeMenu.asset);
		}

		OnClosed(this);
	}

	protected virtual void OnClosed (DialogBase dialog)
	{
		if (onClosed != null) 
		{
			onClosed(dialog);
		}
	}

	protected virtual void HandleBackButtonPressed ()
	{
        HandleCloseButtonPress();
	}

	protected virtual void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (_allowBackButtonDuringPlotPoints || PlotPointDialog.activePlotPointCount == 0)
			{
				HandleBackButtonPressed();
			}
		}
	}
}
