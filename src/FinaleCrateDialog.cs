/*
 * Runs a season finale on top of the base crate dialog, driven by the _finaleSequence state
 * machine in AdvanceSequence. With crate data, it cuts from the trunk panel to a busted frame,
 * then pans back to the trunk so the base crate reveal runs under Reward. After that it plays any
 * queued character and costume reveals and fades in a season-complete panel. Without crate data it
 * goes straight to season complete. The TransitionFrame and TransitionAlpha coroutines animate
 * over a given time and then invoke a callback, which is how each step chains to the next.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SoltaVex.Core;
using SoltaVex.Services.Mentor;

public class FinaleCrateDialog : CrateDialog 
{
	public enum FinaleSequence {None, Busted, Reward, SeasonComplete, Finished};
	public enum FinaleTransition {Cut, Pan, Custom}
	public enum FinalePanel {None, Root, Busted, Trunk, Complete}
	[Header("Busted Frame")]
	[SerializeField]
	private GameObject _bubbles;
	[SerializeField]
	private GameObject _bustedText;
	[Header("Panels")]
	[SerializeField]
	private GameObject _bustedPanel;
	[SerializeField]
	private GameObject _trunkPanel;
	[SerializeField]
	private GameObject _seasonComplete;
	[SerializeField]
	private GameObject _seasonCompleteText;
	[Header("")]
	[SerializeField]
	private GameObject _rootContainer;
	[SerializeField]
	private Image _rootBackground;
	[SerializeField]
	private Button _continueButton;
	/// <summary>
	/// Set only once the season-complete continue button is shown, so the next tap starts the
	/// fade-out instead of stepping through reward items.
	/// </summary>
	private bool _completeSeasonButtonActive;
	private FinaleSequence _finaleSequence;

	protected override void OnShow()
	{	
		_continueButton.GetComponent<Button>().interactable = false;
		_continueButton.GetComponent<CanvasGroup>().alpha = 0.0f;
		_bustedText.GetComponent<CanvasGroup>().alpha = 0.0f;
	}

	protected override void SetupInitialState()
	{
		// A finale with no crate hides the root container and skips base setup, since there are no
		// rewards to lay out.
		if (null == _crateData)
		{
			_rootContainer.GetComponent<CanvasGroup>().alpha = 0.0f;
			return;
		}

		base.SetupInitialState();
	}

	public void StartBustedFrame()
	{
		_finaleSequence = FinaleSequence.Busted;
		// The 0.5 s delay here plus the 2.5 s hold in ShowBustedFrame give about 3 s before
		// EndBustedFrame calls AdvanceSequence to pan back to the trunk.
		StartCoroutine(ShowBustedFrame(0.5f));
	}

	public IEnumerator ShowBustedFrame(float time)
	{
		yield return new WaitForSeconds(time);
		AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.bustedScreen.asset, 1f);
		_bustedText.GetComponent<Animator>().SetTrigger("Enter");
		_bustedText.GetComponent<CanvasGroup>().alpha = 1.0f;
		StartCoroutine(EndBustedFrame(2.5f));
	}

	public IEnumerator EndBustedFrame(float time)
	{
		yield return new WaitForSeconds(time);
		AdvanceSequence();
	}

	public void SetFinaleSequenceStatusToReward()
	{
		_finaleSequence = FinaleSequence.Reward;
	}

	public void StartSeasonCompleteFadeIn()
	{
		_crateContinueButton.SetActive(false);
		// Only the panel fade carries the callback; the text fade runs alongside it with the same
		// 0.75 s, so both finish together.
		StartCoroutine(TransitionAlpha(_seasonComplete, 0.0d, 1.0d, 0.75f, DoneSeasonCompleteFadeIn));
		StartCoroutine(TransitionAlpha(_seasonCompleteText, 0.0d, 1.0d, 0.75f));
	}

	public void DoneSeasonCompleteFadeIn()
	{
		StartCoroutine(ShowSeasonCompleteContinue());
	}

	public IEnumerator ShowSeasonCompleteContinue()
	{
		AudioController.instance.PlayStinger(DataManager.instance.audioConfigurationData.seasonCompleteStinger.asset, 1.0f, 0.0f, 0.0f, 0.25f);
		yield return new WaitForSeconds(2f);
		// Turning the tap area back on lets HandleButtonTapped receive the tap that starts the
		// fade-out.
		_tapArea.gameObject.SetActive(true);
		_tapArea.interactable = true;
		_completeSeasonButtonActive = true;
		_continueButton.GetComponent<Button>().interactable = true;
		_continueButton.GetComponent<CanvasGroup>().alpha = 1.0f;
	}

	public void StartSeasonCompleteFadeOut()
	{
		// Hiding the root container makes the crate view vanish at once while the season-complete
		// panel fades out over 0.5 s.
		_rootContainer.SetActive(false);
		StartCoroutine(TransitionAlpha(_seasonComplete, 1.0d, 0.0d, 0.5f, DoneSeasonCompleteFadeOut));
		StartCoroutine(TransitionAlpha(_seasonCompleteText, 1.0d, 0.0d, 0.5f));
	}

	public void DoneSeasonCompleteFadeOut()
	{
		AdvanceSequence();
	}

	public void AdvanceSequence()
	{
		// Each case either starts a transition whose callback re-enters this method or sets the
		// next state directly; in Finished, further calls do nothing.
		switch (_finaleSequence)
		{
			case FinaleSequence.None:
				if (null != _crateData)
				{
					// The busted frame starts only after the cut completes, through the
					// StartBustedFrame callback.
					StartCoroutine(TransitionFrame(FinalePanel.Trunk, FinalePanel.Busted, FinaleTransition.Cut, 1.0f, StartBustedFrame));
				}
				else
				{
					_finaleSequence = FinaleSequence.SeasonComplete;
					StartCoroutine(TransitionAlpha(_seasonComplete, 0.0d, 1.0d, 0.1f, DoneSeasonCompleteFadeIn));
				}
				break;
			case FinaleSequence.Busted:
				// The state becomes Reward only when the pan finishes, so Update does not run base
				// crate logic during the pan.
				StartCoroutine(TransitionFrame(FinalePanel.Busted, FinalePanel.Trunk, FinaleTransition.Pan, 1.0f, SetFinaleSequenceStatusToReward));
				break;
			case FinaleSequence.Reward:
				// Characters are revealed before costumes, one per call. The dialog is hidden
				// during each reveal, and OnRevealDone re-enters this method for the next queued
				// item.
				if (_newlyAddedCharacters.Count > 0)
				{
					CharacterData characterData = _newlyAddedCharacters.Dequeue(); 
					ScreenManager.instance.StartCharacterRevealSequence(characterData, OnRevealDone, true);
					gameObject.SetActive(false);
				}
				else if (_newlyAddedCostumes.Count > 0)
				{
					CostumeData costumeData = _newlyAddedCostumes.Dequeue();
					TaskManager.CreateTask(ScreenManager.instance.PlayCostumeRevealSequence(costumeData, OnRevealDone)).Start();
					gameObject.SetActive(false);
				}
				else 	
				{
					_finaleSequence = FinaleSequence.SeasonComplete;
					StartSeasonCompleteFadeIn();
				}
				break;
			case FinaleSequence.SeasonComplete:
				_finaleSequence = FinaleSequence.Finished;
				CloseSequence();
				ScreenManager.instance.ShowOverlay(Color.black, 1.0f);
				break;
			case FinaleSequence.Finished:
				break;
		}

	}

	private void OnRevealDone()
	{
		gameObject.SetActive(true);
		// The root container stays hidden after a reveal so the crate view does not reappear
		// before the next reveal or the season-complete fade.
		_rootContainer.SetActive(false);
		AdvanceSequence();
	}

	public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData data)
	{
		// Once the crate is open, presses are ignored; the crowbar pull sound plays only during
		// Reward.
		if (_isCrateOpen)
		{
			return;
		}

		_crowbar.localScale = Vector3.one;
		_isCrateOpening = true;
		
		if (_finaleSequence == FinaleSequence.Reward)
		{
			AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.crowBarPull.asset, 1.0f);
		}
	}

  protected override void Update()
  {
    // Base crate updates run only in Reward, where the tap area is also forced interactable every
    // frame; every other state pauses the base logic.
    switch (_finaleSequence)
    {
    	case FinaleSequence.Busted:
			break;

		case FinaleSequence.Reward:
			base.Update();
            _tapArea.interactable = true;
			break;
		
		case FinaleSequence.SeasonComplete:
			break;
		
		default:
			break;
    }
  }

    public override void HandleButtonTapped()
    {
        // Taps are ignored while a crate is still unopened, and in any state other than Reward and
        // SeasonComplete.
        if ((_crateData != null && !_isCrateOpen) || (_finaleSequence != FinaleSequence.Reward && _finaleSequence != FinaleSequence.SeasonComplete))
        {
            return;
        }

		if (_completeSeasonButtonActive)
		{
			_completeSeasonButtonActive = false;
			_continueButton.GetComponent<Button>().interactable = false;
			_continueButton.GetComponent<CanvasGroup>().alpha = 0.0f;
			ScreenManager.instance.ShowOverlay(Color.black, 1.0f);
			ScreenManager.instance.keepOverlayActive = true;
			StartSeasonCompleteFadeOut();
		}
		else if (_isAnimationPlaying)
		{
			SkipToEndOfAnimation();
		}
		else
		{
			// Example: with 3 reward items, taps on indexes 0 and 1 move to the next item, and the
			// tap on index 2 calls AdvanceSequence instead.
			_itemsRemaining--;

			if (_index < _rewardItems.Count - 1)
			{
				_index++;
				SetupInitialState();
				StartCoroutine(ShowItem());
			}
			else
			{
				AdvanceSequence();
			}
		}
    }

    protected override void CloseSequence()
    {
        // Leftover reveals take over the screen; otherwise the black overlay is shown and flagged
        // to stay active.
        if (_newlyAddedCharacters.Count > 0 || _newlyAddedCostumes.Count > 0)
        {
            HandleRemainingRewardReveal();
		}
        else
        {
			ScreenManager.instance.ShowOverlay(Color.black, 1.0f);
			ScreenManager.instance.keepOverlayActive = true;
        }

        // Only a real crate is closed in user data and reported with its crate type, name and
        // reward details.
        if (null != _crateData)
        {
			UserData.current.CloseCrate(_crateData.crateType);

			Mentor.Instance.SendEvent(new TrunkOpenedEvent(_sourceForMentor, _subSourceForMentor, _crateData.crateType.ToString(), _crateData.name, _cashRewardForMentor, _rewardListForMentor));
        }

        Close();
    }

    protected override void HandleRemainingRewardReveal()
    {
        if (_newlyAddedCharacters.Count > 0)
        {
			CharacterData characterData = _newlyAddedCharacters.Dequeue(); 
			// Passing itself as the completion callback drains both queues one reveal at a time;
			// once both are empty it does nothing.
			ScreenManager.instance.StartCharacterRevealSequence(characterData, HandleRemainingRewardReveal, true);
			ScreenManager.instance.ShowOverlay(Color.black, 1.0f);
		}
		else if (_newlyAddedCostumes.Count > 0)
		{
			CostumeData costumeData = _newlyAddedCostumes.Dequeue();
			ScreenManager.instance.StartCostumeReveal(costumeData, HandleRemainingRewardReveal);
			ScreenManager.instance.ShowOverlay(Color.black, 1.0f);
		} 
    }

    public IEnumerator TransitionFrame(FinalePanel sourcePanel, FinalePanel targetPanel, FinaleTransition transition, float time, System.Action onTransitionComplete = null)
    {
    	AnimationCurve customCurve = null;
    	GameObject targetPanelObject = null;
    	GameObject sourcePanelObject = null;

    	switch (transition)
    	{
    		case FinaleTransition.Cut:
				// Cut uses a flat curve at 1 and starts t at 1, so the container jumps to the
				// target on the first frame and the callback runs after one yield.
				customCurve = AnimationCurve.Linear(0.0f, 1.0f, 1.0f, 1.0f);
    			break;
    		
    		case FinaleTransition.Pan:
				customCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
    			break;
    	}

		switch (sourcePanel)
		{
			case FinalePanel.None:
				sourcePanelObject = _rootContainer;
				break;
			case FinalePanel.Busted:
				sourcePanelObject = _bustedPanel;
				break;
			case FinalePanel.Trunk:
				sourcePanelObject = _trunkPanel;
				break;
			case FinalePanel.Complete:
				sourcePanelObject = _seasonComplete;
				break;
		}

		switch (targetPanel)
		{
			case FinalePanel.None:
				targetPanelObject = _rootContainer;
				break;
			case FinalePanel.Busted:
				targetPanelObject = _bustedPanel;
				break;
			case FinalePanel.Trunk:
				targetPanelObject = _trunkPanel;
				break;
			case FinalePanel.Complete:
				targetPanelObject = _seasonComplete;
				break;
		}

		// The whole root container is moved rather than the panels: the translation of the fit
		// matrix between the two panels is added to its current position.
		Vector3 startTranslation = _rootContainer.transform.localPosition;

		var mtx = targetPanelObject.GetComponent<RectTransform>().GetRectTransformFitMatrix(sourcePanelObject.GetComponent<RectTransform>());
		Vector3 translation = mtx.GetTranslation() + startTranslation;
		float t = transition == FinaleTransition.Cut ? 1.0f : 0.0f;

		do
		{
			// Example: with a time of 1 s and frames of 0.02 s, t reaches 1 after 50 frames; the
			// clamp makes the last frame land exactly on the end value before the callback runs.
			t += Time.deltaTime / time;
			t = Mathf.Min(1.0f, t);

			float adjustedT = customCurve.Evaluate(t);

			_rootContainer.transform.localPosition = Vector3.LerpUnclamped(startTranslation, translation, adjustedT);

			yield return new WaitForEndOfFrame();
		}
		while (t < 1.0f);

		if (null != onTransitionComplete)
		{
			onTransitionComplete();
		}

        yield break;
    }

    public IEnumerator TransitionAlpha(GameObject targetObject, double startAlpha, double endAlpha, float time, System.Action onTransitionComplete = null)
    {
    	float t = 0.0f;
    	CanvasGroup targetCanvasGroup = targetObject.GetComponent<CanvasGroup>();

		do
		{
			t += Time.deltaTime / time;
			t = Mathf.Min(1.0f, t);

			// Alphas arrive as doubles and are narrowed to float for the lerp.
			targetCanvasGroup.alpha = Mathf.Lerp((float)startAlpha, (float)endAlpha, t);

			yield return new WaitForEndOfFrame();
		}
		while (t < 1.0f);

		if (null != onTransitionComplete)
		{
			onTransitionComplete();
		}
    }

    public IEnumerator TransitionScale(GameObject targetObject, double startScale, double endScale, float time, System.Action onTransitionComplete = null)
    {
    	float t = 0.0f;

		do
		{
			t += Time.deltaTime / time;
			t = Mathf.Min(1.0f, t);

			float newScale = Mathf.Lerp((float)startScale, (float)endScale, t);
			// The two-argument Vector3 constructor scales x and y and sets z to 0.
			targetObject.transform.localScale = new Vector3(newScale, newScale);

			yield return new WaitForEndOfFrame();
		}
		while (t < 1.0f);

		if (null != onTransitionComplete)
		{
			onTransitionComplete();
		}
    }
}
