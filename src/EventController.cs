/*
 * Routes the map screen's event button and reward-info button, plus the event service's state
 * changes, into dialogs for entering, leaving and finishing a time-limited event. Entering and
 * leaving both end in a loading dialog that flips the player's content mode. Update also forces a
 * return to the main park whenever the service says the player should no longer be inside the
 * event. Reward collection runs through completion, leaderboard and tier dialogs. Their callbacks
 * credit the player, set the summary state's collected flags and ask the service to re-evaluate
 * its state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Core;
using SoltaVex.GenericStore;
using SoltaVex.Services.Mentor;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = SoltaVex.Core.Debug;

public class EventController : MonoBehaviour
{
	/// <summary>
	/// Set while a return-to-park loading dialog is running and cleared by its completion callback,
	/// so Update and the leave button cannot start a second one.
	/// </summary>
	private bool _isUnloadingEvent;

	#region Unity Lifecycle

	/// <summary>
	/// Yields one frame at a time until the screen manager reports it is initialized, because
	/// subscribing reaches into its map screen.
	/// </summary>
	private IEnumerator Start()
	{
		while (ScreenManager.instance.isInitialized == false)
		{
			yield return 0;
		}

		ScreenManager.instance.mapScreen.eventButtonContainer.onEventButtonPressed += OnEventButtonPressed;
		ScreenManager.instance.mapScreen.rewardTrackerDisplay.OnInfoButtonPressed += OnInfoButtonPressed;
		EventService.main.OnChangeState += OnChangeState;
	}

	private void OnChangeState(EventGameState from, EventGameState to)
	{
		// Leaderboard results appear only on a move out of a reward-collection or waiting state
		// into leaderboard collection or idle, and only when results exist.
		var isTransitioning = from == EventGameState.CollectRewards || from == EventGameState.WaitingForLeaderboardRewards ||
		                      from == EventGameState.RewardsUnavailable;
		isTransitioning &= to == EventGameState.CollectLeaderboardRewards || to == EventGameState.Idle;
		isTransitioning &= EventService.main.GetLeaderboardResults().HasResults();
		if (isTransitioning)
		{
			DisplayLeaderboardResults((worldPoints) => { ShowRewardTierAndCollect(worldPoints); });
		}
	}

	private void OnDestroy()
	{
		// Any exception during unsubscription is swallowed, so teardown does not fail whatever
		// order these objects are destroyed in.
		try
		{
			ScreenManager.instance.mapScreen.eventButtonContainer.onEventButtonPressed -= OnEventButtonPressed;
			ScreenManager.instance.mapScreen.rewardTrackerDisplay.OnInfoButtonPressed -= OnInfoButtonPressed;
			EventService.main.OnChangeState -= OnChangeState;
		}
		catch (Exception)
		{
		}
	}

	private void Update()
	{
		var hasService = EventService.main != null;
		var hasUserData = UserData.current != null;
		if (!_isUnloadingEvent && hasService && hasUserData)
		{
			// True when the player is in event content but the service is no longer Playing,
			// meaning the event content should be left. A pending evaluation or a blocked
			// transition defers this to a later frame.
			var isInEvent = EventService.main.currentState != EventGameState.Playing &&
			                UserData.current.contentMode == UserData.Content.TimeLimitedEvent;
			isInEvent &= EventService.main.WaitingForEvaluation() == false;
			isInEvent &= ScreenManager.instance.CanTransitionToMainGamePark();
			if (isInEvent)
			{
				ScreenManager.instance.ShowScreen(ScreenID.Map);
				UnloadEvent();
			}
		}
	}

	#endregion Unity Lifecycle

	#region Delegates

	private void OnInfoButtonPressed()
	{
		ShowEventInfoDialog();
	}

	/// <summary>
	/// Any state not listed, such as Idle, leaves the button inert.
	/// </summary>
	private void OnEventButtonPressed()
	{
		switch (EventService.main.currentState)
		{
			case EventGameState.Playable:
				OnEnterEventButtonClicked();
				break;
			case EventGameState.Playing:
				// Playing with permanent content means the event is running while the player is in
				// the main park, so the button offers to enter. Otherwise the player is inside the
				// event and the button offers to leave.
				if (UserData.current.contentMode == UserData.Content.Permanent)
				{
					OnEnterEventButtonClicked();
				}
				else
				{
					OnLeaveEventButtonClicked();
				}

				break;
			case EventGameState.CollectRewards:
				CreateEventCompleteDialog();
				break;
			case EventGameState.RewardsUnavailable:
				OnCollectPreviousRewardsErrorButtonClicked();
				break;
			case EventGameState.CollectLeaderboardRewards:
				// Skipped while a sequence is active, since the results dialog queues itself as a
				// sequence.
				if (SequenceService.instance.isSequenceActive == false)
					DisplayLeaderboardResults((worldPoints) => { ShowRewardTierAndCollect(worldPoints); });
				break;
			case EventGameState.WaitingForLeaderboardRewards:
				OnWaitingForLeaderboardButtonsClicked();
				break;
			case EventGameState.Upcoming:
				OnComingSoonButtonClicked();
				break;
		}
	}

	private void OnCollectPreviousRewardsErrorButtonClicked()
	{
		ScreenManager.instance.ShowDialogAsync("HelpDialog", true, false, (HelpDialog helpDialog) => { helpDialog.goBackToSettings=false; });
	}

	#endregion Delegates

	#region Show Dialogs

	private void ShowEventInfoDialog()
	{
		var dialog = DataManager.instance.eventData.uiSettings.eventInfoDialog;
		ScreenManager.instance.ShowDialogSync(dialog, true, false, (EventInfoDialog eventDialog) =>
			eventDialog.Initialize());
	}

	private void OnLeaveEventButtonClicked()
	{
		var dialog = DataManager.instance.eventData.uiSettings.eventLeaveDialog;
		ScreenManager.instance.ShowDialogSync(dialog, true, false, (EventLeaveDialog eventDialog) =>
		{
			eventDialog.Initialize();
			// The confirm button leads to AttemptUnloadEvent, which checks the screen and dialog
			// conditions again before unloading.
			eventDialog.GetConfirmButton().GetComponent<Button>().onClick.AddListener(AttemptUnloadEvent);
		});
	}

	private void OnEnterEventButtonClicked()
	{
		ScreenManager.instance.ShowDialogSync("EventStartDialog", true, false, (EventStartDialog eventDialog) =>
			eventDialog.Initialize(() => { AttemptLoadEvent(); }));
	}

	/// <summary>
	/// Loads only from the map screen with no non-event dialog open. Otherwise the request is
	/// dropped silently.
	/// </summary>
	private void AttemptLoadEvent()
	{
		if (ScreenManager.instance.IsNonEventDialogOpen())
		{
			return;
		}

		if (ScreenManager.instance.currentScreenID != ScreenID.Map)
		{
			return;
		}

		LoadEvent();
	}

	private void LoadEvent()
	{
		var eventData = DataManager.instance.eventData;
		var loadText = eventData.localizationSettings.loadingEventPark;
		// No completion callback is passed, because only unloading keeps a flag that needs
		// clearing.
		CreateLoadingDialog(loadText, null);
	}

	private void AttemptUnloadEvent()
	{
		if (ScreenManager.instance.IsNonEventDialogOpen())
		{
			return;
		}

		if (ScreenManager.instance.currentScreenID != ScreenID.Map)
		{
			return;
		}

		UnloadEvent();
	}

	private void UnloadEvent()
	{
		if (_isUnloadingEvent == false)
		{
			_isUnloadingEvent = true;
			var loadText = DataManager.instance.eventData.localizationSettings.loadingMainPark;
			CreateLoadingDialog(loadText, () => { _isUnloadingEvent = false; });
		}
	}

	private void CreateLoadingDialog(string loadingText, Action onComplete)
	{
		var eventData = DataManager.instance.eventData;
		var dialog = eventData.uiSettings.eventLoadingDialog;
		ScreenManager.instance.ShowDialogSync(dialog, false, false, (EventLoadingDialog loadingDialog) =>
			loadingDialog.Initialize(loadingText, onComplete));
	}

	private void CreateEventCompleteDialog()
	{
		// The summary state decides which dialog prefab is used. Both variants report collection
		// through OnCollectReward.
		if (UserData.current.eventSummaryState.isForCurrentEvent)
		{
			var prefab = DataManager.instance.eventData.uiSettings.eventCompleteDialog;
			ScreenManager.instance.ShowDialogSync(prefab, true, false, (EventCompleteDialog dialog) =>
			{
				try
				{
					dialog.Initialize();
					dialog.onCollect += OnCollectReward;
				}
				catch (Exception e)
				{
					// If initialization or subscription throws, the error is logged, the help
					// dialog is offered and the broken dialog is closed.
					Debug.LogErrorFormat("There was a problem displaying EventCompleteDialog \n {0}", e);
					ScreenManager.instance.ShowDialogAsync("HelpDialog", true, false, (HelpDialog helpDialog) => { helpDialog.goBackToSettings=false; });
					dialog.Close();
				}
			});
		}
		else
		{
			var prefab = DataManager.instance.coreConfigurationData.sharedEventConfigurationData.collectPreviousRewardsDialog;
			ScreenManager.instance.ShowDialogSync(prefab, true, false, (PreviousEventCompleteDialog dialog) =>
			{
				try
				{
					dialog.Initialize();
					dialog.onCollect += OnCollectReward;
				}
				catch (Exception e)
				{
					Debug.LogErrorFormat("There was a problem displaying PreviousEventCompleteDialog \n {0}", e);
					ScreenManager.instance.ShowDialogAsync("HelpDialog", true, false, (HelpDialog helpDialog) => { helpDialog.goBackToSettings=false; });
					dialog.Close();
				}
			});
		}
	}

	private void OnCollectReward(Vector2[] rewardWorldPoints)
	{
		if (UserData.current.eventSummaryState.isForCurrentEvent)
		{
			RewardUserAndCompleteCurrentEvent(rewardWorldPoints);
		}
		else
		{
			RewardUserAndCompletePreviousEvent(rewardWorldPoints);
		}

		// Runs after either branch so the service can move on from the collection state.
		EventService.main.DelayedEvalulateState();
	}

	private void DisplayLeaderboardResults(Action<Vector2[]> onCollect)
	{
		SequenceService.instance.QueueSequence((onSequenceEnd) =>
		{
			ScreenManager.instance.ShowDialogAsync("EventResultsLeaderboardDialog", false, false, (EventResultsLeaderboardDialog dialog) =>
			{
				// The sequence ends only when the results dialog closes, which holds back later
				// queued sequences until then.
				dialog.onClosed += (closedDialog) =>
				{
					onSequenceEnd(); // onSequenceEnd needs to be called before collecting rewards.
				};

				if (onCollect != null)
				{
					// onCollect receives the points that reward effects start from.
					dialog.OnCollect += onCollect;
				}

				dialog.Setup();
			});
		});
	}

	private void ShowRewardTierAndCollect(Vector2[] worldPoints)
	{
		var rewards = UserData.current.eventSummaryState.leaderboardRewardList;
		var results = EventService.main.GetLeaderboardResults();
		// With no reward list, or a rank that earns no tier reward, the leaderboard rewards are
		// simply marked collected so the state can advance.
		if (rewards != null && rewards.HasRewards())
		{
			var tier = rewards.GetReward(results.numberOfRankedEntries, results.activeEntry.rank);
			if (tier.hasReward)
			{
				ScreenManager.instance.ShowDialogAsync("RewardTierDialog", true, false, (RewardTierDialog dialog) =>
				{
					// Rewards are credited when the tier dialog closes, using the rewards it
					// showed rather than generating new ones.
					System.Action<DialogBase> dialogClose = (dialogBase) =>
					{
						CollectLeaderboardRewards(worldPoints, results, tier, dialog.shownRewards);
					};

					dialog.onClosed += dialogClose;
					dialog.Setup(tier.rewardTier, results);
				});
			}
			else
			{
				UserData.current.eventSummaryState.hasCollectedLeaderboardRewards = true;
				EventService.main.DelayedEvalulateState();
			}
		}
		else
		{
			UserData.current.eventSummaryState.hasCollectedLeaderboardRewards = true;
			EventService.main.DelayedEvalulateState();
		}
	}

	private void CollectLeaderboardRewards(Vector2[] worldPoints, LeaderboardResults results, ActiveRewardTier tier, List<CrateItemDataBase> shownRewards)
	{
		var rewardDataList = new List<CrateItemDataBase>();
		if (tier.rewardTier.hasReward)
		{
			var particleCounter = 0;
			foreach (var shownReward in shownRewards)
			{
				// Each reward as the tier dialog showed it (the fallback applied on permanent progress),
				// credited the whole quantity its card showed (and reported).
				var quantity = shownReward.generatedQuantity = Math.Floor(shownReward.generatedQuantity);
				var rewardData = shownReward.GenerateReward();
				rewardData.RewardPlayer(quantity, "Event Reward", UserData.current.eventSummaryState.eventID);
				rewardDataList.Add(rewardData);
				// Effects play only for the first worldPoints.Length rewards. Unlike in
				// RewardUser, the counter does not wrap, so with 2 points and 3 rewards the third
				// reward gets no effect.
				if (worldPoints.Length > particleCounter)
				{
					rewardData.CreateRewardEffect(quantity, worldPoints[particleCounter]);
					++particleCounter;
				}
			}
		}

		UserData.current.eventSummaryState.hasCollectedLeaderboardRewards = true;
		// The rank is read again from the service instead of from the results argument.
		Mentor.Instance.SendEvent(new LeaderboardRewardEvent(UserData.current.eventSummaryState.eventID, tier.rewardTier.tierPlacement,
			rewardDataList, EventService.main.GetLeaderboardResults().activeEntry.rank));
		EventService.main.DelayedEvalulateState();
	}

	private void RewardUserAndCompleteCurrentEvent(Vector2[] worldPoints)
	{
		var eventSummaryState = UserData.current.eventSummaryState;
		var rewardDataList = eventSummaryState.GetCollectedRewardsAtEventEnd();
		var eventLiquor = eventSummaryState.liquor;
		var convertedLiquor = eventSummaryState.convertedLiquor;
		var eventEventID = eventSummaryState.eventID;
		RewardUser(worldPoints, eventEventID, eventLiquor, convertedLiquor, rewardDataList);
	}

	private void RewardUserAndCompletePreviousEvent(Vector2[] worldPoints)
	{
		var eventSummaryState = UserData.current.eventSummaryState;
		// Credits only when the summary belongs to an earlier event and still holds rewards, yet
		// hasCollectedRewards is set either way.
		if (!eventSummaryState.isForCurrentEvent && eventSummaryState.hasRewardsToCollect)
		{
			RewardUser(worldPoints, eventSummaryState.eventID, eventSummaryState.liquor, eventSummaryState.convertedLiquor,
				eventSummaryState.GetCollectedRewardsAtEventEnd());
			EventService.main.DelayedEvalulateState();
		}

		UserData.current.eventSummaryState.hasCollectedRewards = true;
	}

	private void OnWaitingForLeaderboardButtonsClicked()
	{
		ScreenManager.instance.ShowDialogAsync("BasicDialog", true, false, (BasicDialog dialog) => dialog.Initialize(
			DataManager.instance.leaderboardConfigurationData.waitingForLeaderboardResultsButtonTitle,
			DataManager.instance.leaderboardConfigurationData.waitingForLeaderboardResultsContent,
			DataManager.instance.uiLocalizationSettings.okButton, null, null, false, false));
	}

	private void OnComingSoonButtonClicked()
	{
		var eventComingSoonPrefab = DataManager.instance.coreConfigurationData.sharedEventConfigurationData.eventComingSoonDialog;
		ScreenManager.instance.ShowDialogSync(eventComingSoonPrefab, true, false, (EventComingSoonDialog dialog) => dialog.Initialize());
	}

	#endregion Show Dialogs

	#region User and Server Updates

	private void RewardUser(Vector2[] worldPoints, string eventID, double eventLiquor, double convertedLiquor, List<CrateItemDataBase> rewards)
	{
		// The converted liquor, not the raw event liquor, goes to the player. The raw amount is
		// only reported in the event sent to Mentor below.
		UserData.current.AddCurrency(UserData.Currency.Liquor, convertedLiquor, true,"Event Conversion", eventID);
		var particleCounter = 0;
		foreach (var reward in rewards)
		{
			var rewardData = reward.GenerateReward();
			var quantity = rewardData.GetRewardItemQuantity();
			rewardData.RewardPlayer(quantity, "Event Reward", eventID);
			// Effect positions cycle through worldPoints: with 3 points and 5 rewards, the indices
			// run 0, 1, 2, 0, 1.
			rewardData.CreateRewardEffect(quantity, worldPoints[particleCounter]);
			++particleCounter;
			if (particleCounter >= worldPoints.Length)
			{
				particleCounter = 0;
			}
		}

		UserData.current.eventSummaryState.hasCollectedRewards = true;
		// Saving comes after all crediting and the collected flag, so the saved data includes
		// them.
		GenericStore.instance.SaveAsync();
		LocalNotificationService.instance.CancelNotification("EventTimerTrunk");
		EventService.main.DelayedEvalulateState();
		
		// Both liquor amounts are cast to int for Mentor, which truncates 12.9 to 12.
		Mentor.Instance.SendEvent(new EventRewardEvent(
			eventID, 
			rewards.Count, 
			rewards, 
			(int)eventLiquor, 
			(int)convertedLiquor, 
			TimerService.instance.serverOffset, 
			ConnectionTester.isConnected));
	}

	#endregion User and Server Updates
}
