using System;
using SoltaVex.Services;


public class EventState
{
    private EventGameState _gameState;
    private EventStateInput _eventStateInput;
    public EventState(EventStateInput input)
    {
      _eventStateInput = input;
      // Null ids become empty strings so the Equals call below can't run on null.
      input.currentEventId = (input.currentEventId==null) ? string.Empty : input.currentEventId;
      input.cachedEventId = (input.cachedEventId==null) ? string.Empty : input.cachedEventId;
      // Both time bounds are strict, so the exact start and end moments fall outside.
      bool isTeaserRange = 
           (input.playerMainGameSeasonIndex >= input.teaserMinSeasonIndex)
        && (input.teaserStartDate < input.utcNow)
        && (input.teaserEndDate > input.utcNow);

      // Leaderboard rewards are owed only once the player is bucketed and until they are
      // collected.
      bool shouldCollectLeaderboardRewards = !input.hasCollectedLeaderboardRewards && input.hasBeenBucketed;
      bool seasonReached = input.playerMainGameSeasonIndex >= input.currentEventMinSeasonRequirement;
      bool isCachedMatchingCurrentEventId = input.currentEventId.Equals(input.cachedEventId);

      // Strict bounds, so a player is not active at the exact start or end time.
      bool isActiveRange = (input.utcNow > input.eventStartDate) && (input.utcNow < input.eventEndDate);

      bool isPlayingCurrentEvent = isActiveRange && isCachedMatchingCurrentEventId;

      bool allRewardsCollected = input.hasCollectedRewards;
      // When they are owed they are not yet collected, so this always yields false. Pending
      // leaderboard rewards keep the cached event unfinished.
      if(shouldCollectLeaderboardRewards)
      {
        allRewardsCollected = allRewardsCollected && input.hasCollectedLeaderboardRewards;
      }

      bool cachedEventIsFinished = 
        string.IsNullOrEmpty(input.cachedEventId)
        || input.isCachedEventComplete
        || allRewardsCollected;
      
      // If we have no cached event, or the cached event has been finished
      // We determine the current event status based on the current event
      bool shouldPlayCurrentEvent = isActiveRange && seasonReached;
      // don't enter a game with content that has already been used
      shouldPlayCurrentEvent = shouldPlayCurrentEvent && !(input.cachedEventId == input.currentEventId && allRewardsCollected);

      if(cachedEventIsFinished)
      {
        // A completed current event wins over playable, and playable wins over teaser.
        if(input.isCurrentEventComplete)
        {
          // if the current event is complete, it means it's idle until something happen,
          _gameState = EventGameState.Idle;
        }
        else if (shouldPlayCurrentEvent)
        {
          //if the current event is not complete and within the season/time range. 
          // it means it's playable
          _gameState = EventGameState.Playable;
        }
        else if (isTeaserRange)
        {
          // is the event a bit upcomingy?
          _gameState = EventGameState.Upcoming;
        }
        else
        {
            _gameState = EventGameState.Idle;
        }
      }
        // Player is actively playing the cached event
        else if (isPlayingCurrentEvent)
        {
            // The cached event is unfinished and has the current event's id within its active
            // window.
            _gameState = EventGameState.Playing;
        }
        else if (input.doCachedEventRewardsExist)
        {
            // If we have collected the rewards flow to next state
            if (input.hasCollectedRewards)
            {
              // Flow to next state which is either:
              // Collect leaderboard rewards, 
              // or waiting for leaderboard rewards

              if(!shouldCollectLeaderboardRewards)
              {
                _gameState = EventGameState.Idle;
              }
              else
              if (input.hasLeaderboardResults)
              {
                _gameState = EventGameState.CollectLeaderboardRewards;
              }
              else
              {
                _gameState = EventGameState.WaitingForLeaderboardRewards;
              }
            }
            // Otherwise collect last event rewards
            else
            {
                _gameState = EventGameState.CollectRewards;
            }
        }
        else
        {
            // The cached event is unfinished and not current, and has no rewards data to collect.
            _gameState = EventGameState.RewardsUnavailable;
        }
    }

    public EventGameState gameState
    {
        get { return _gameState; }
    }

    public EventStateInput eventStateInput
    {
        get { return _eventStateInput; }
    }
}
