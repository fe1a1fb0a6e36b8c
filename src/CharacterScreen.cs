/*
 * Runs the character collection screen. It fills a CharacterScreenList with one card per
 * character, shows how many characters are owned, and can scroll the list to a given card. The
 * list is rebuilt whenever the user's content changes. On screen entry it is rebuilt only when the
 * counts of owned characters, costumes or collected shard types differ from those cached at the
 * last rebuild; otherwise the existing cards are just refreshed. Pressing a card either unlocks a
 * locked character the player has enough shards for, or opens the upgrade card dialog. Scrolls run
 * as coroutines that ease the ScrollRect's normalized position along an animation curve.
 */
#region Using Directives

using SoltaVex;
using SoltaVex.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = SoltaVex.Core.Debug;



#endregion



public class CharacterScreen : ScreenBase {
    public Button closeButton { get { return _closeButton; } }

    [SerializeField]
    private CharacterScreenList _list;
    [SerializeField]
    private ScrollRect _screenScroller;
    [SerializeField]
    private AnimationCurve _scrollCurve;
    [SerializeField]
    private TextMeshProUGUI _characterCount;
    [SerializeField] 
    private GameObject _barLeft;
    [SerializeField] 
    private GameObject _barCenter;
    [SerializeField] 
    private GameObject _barRight;
    [SerializeField]
    private Button _closeButton;
    [Header("Reveal Sequence")]
    [SerializeField]
    private Animator _characterSparkles;

    private Coroutine _revealCharacterCoroutine;
    private CharacterData _characterToReveal;
    private bool _characterSparkleActive;

    /// <summary>
    /// Holds the callback of the scroll in progress. ScrollToFrame runs it if it interrupts that
    /// scroll, and it is cleared once invoked.
    /// </summary>
    private Action _scrollCompleteCallback;
    /// <summary>
    /// The last vertical position seen by Update, so bar visibility is only touched when the scroll
    /// position changes.
    /// </summary>
    private float _lastNormalizedY = 0.0f;
    private Coroutine _scrollingCoroutine;

    /// <summary>
    /// -1 can never equal a real count, so the first UpdateHud always rebuilds the list.
    /// </summary>
    private int _cachedUnlockedCharacterCount = -1;
    private int _cachedUnlockedCostumeCount = -1;
    private int _cachedCollectedShardCount = -1;

    public override void Initialize() {
        // Subscribed here and removed only in OnDestroy, so content changes rebuild the list even
        // while the screen is not shown.
        UserData.current.onContentChanged += OnContentChangedHandler;
    }

    public override void OnScreenEnter() {
        base.OnScreenEnter();

        if (ScreenManager.instance.hideHudOnMap == true) {
			HudManager.instance.ShowTopHud(false);
            HudManager.instance.ShowBottomHud(false);
		} else {
			HudManager.instance.ShowTopHud(true);
            HudManager.instance.ShowBottomHud(true);
        }

        // Paired with the removal in OnScreenExit, so each visit adds one handler and takes it off
        // again.
        BadgeNotificationService.instance.OnAffordableItemChanged += RefreshNotifications;
		UpdateHud();

        if (_screenScroller != null) {
            // It ends at 1, which for a ScrollRect is the top of the list.
            _screenScroller.verticalNormalizedPosition = 0;
            _screenScroller.verticalNormalizedPosition = 1;
        }

	}

    void Update() {
        if (_barCenter != null && _barLeft != null && _barRight != null) {
            if (_screenScroller.verticalNormalizedPosition != _lastNormalizedY) {
                _lastNormalizedY = _screenScroller.verticalNormalizedPosition;
                // Above 1.001 the content is pulled past its top edge. The three bars are hidden
                // then and shown otherwise, with SetActive called only when a bar's state actually
                // changes.
                if (_lastNormalizedY > 1.001f) {
                    if (_barLeft.activeSelf == true) {
                        _barLeft.SetActive(false);
                    }
                    if (_barCenter.activeSelf == true) {
                        _barCenter.SetActive(false);
                    }
                    if (_barRight.activeSelf == true) {
                        _barRight.SetActive(false);
                    }
                } else {
                    if (_barLeft.activeSelf != true) {
                        _barLeft.SetActive(true);
                    }
                    if (_barCenter.activeSelf != true) {
                        _barCenter.SetActive(true);
                    }
                    if (_barRight.activeSelf != true) {
                        _barRight.SetActive(true);
                    }
                }
            }
        }

        base.Update();
    }

    public override void OnScreenExit() {
		base.OnScreenExit();

		BadgeNotificationService.instance.OnAffordableItemChanged -= RefreshNotifications;
	}

	private void OnContentChangedHandler(UserData.Content newContent, UserData.Content oldContent) {
		// Rebuild errors are logged here instead of being thrown back into the code that raised
		// onContentChanged.
		try {
			RefreshContent();
		} catch (Exception e) {
			Debug.LogError("CharacterScreen.OnContentChangedHandler:\n" + e);
		}
	}

    private void RefreshNotifications() {
        _list.UpdateNotifications();
    }

	private void RefreshContent() {
		_characterCount.text = string.Format("{0}/{1}", 
            UserData.current.characterCount, 
            DataManager.instance.allCharacterDatas.Count());
		
		// Clear must come before Setup, because Setup adds to the list's cards without clearing
		// them.
		_list.Clear();
        
        IEnumerable<CharacterData> characterDataList = DataManager.instance.allCharacterDatas;
 
        _list.Setup(HandleCharacterCardPressed, characterDataList);
		_list.UpdateNotifications();

        // Cached after the rebuild so that UpdateHud can tell whether anything affecting the card
        // set has changed since.
        _cachedUnlockedCharacterCount = UserData.current.characters.Count();
        _cachedUnlockedCostumeCount = UserData.current.costumes.Count();
        _cachedCollectedShardCount = ShardUtilities.NonZeroDistinctCount();
	}

    public void UpdateHud() {
        int unlockedCharacterCount = UserData.current.characters.Count();
        int unlockedCostumeCount = UserData.current.costumes.Count();
        int collectedShardCount = ShardUtilities.NonZeroDistinctCount();

        // If any count differs, every card is rebuilt. Otherwise the existing cards only get their
        // screen-enter refresh and a notification update.
        if (unlockedCharacterCount != _cachedUnlockedCharacterCount || 
            unlockedCostumeCount != _cachedUnlockedCostumeCount ||
            collectedShardCount != _cachedCollectedShardCount) {
            RefreshContent();
        } else {
            _list.OnScreenEnter();
            RefreshNotifications();
        }
    }
    
    public void HandleCloseButtonPressed() {
		ScreenManager.instance.ShowScreen(ScreenID.Map);
		AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.closeMenu.asset, 1.0f);
	}

	public void HandleGalleryPressed() {
		ScreenManager.instance.ShowScreen(ScreenID.Swag);
	}

    private void HandleCharacterCardPressed(Character character) {
        // Don't allow opening of popup or selection while character reveal sequence is happening
        if (ScreenManager.instance.inCharacterRevealSequence == true) 
            return;

        CharacterData characterData = character.characterData;
        bool characterIsLocked = !characterData.IsUnlocked();
        ShardData shardData = characterData.shardData;
        bool canAffordShards = ShardUtilities.CanAfford(shardData);
        // Only a locked character with enough shards is unlocked here. An owned character, or a
        // locked one short of shards, opens the upgrade dialog instead.
        bool shouldUnlockCharacter = characterIsLocked && canAffordShards;

        if (shouldUnlockCharacter) {
            // The character is added before its required shards are removed, and then the reveal
            // sequence starts.
            UserData.current.currentUserDataProgress.AddCharacter(character, false, "Collect Shards", shardData.GetShardType());
            UserData.current.shards.RemoveShards(shardData, shardData.characterUnlockData.requiredShards, true, "Unlock", shardData.GetShardType(), character.characterDataName, 1);
            ScreenManager.instance.StartCharacterRevealSequence(characterData, null, false);

            // Clear new character notification
            Shard newShard = ShardUtilities.GetShard(shardData.GetShardType());
            if (newShard != null) {
                BadgeNotificationService.instance.ResetNewShardFlag(newShard);
            }
        } else {
            ScreenManager.instance.ShowDialogAsync<UpgradeCharacterCardDialog>("UpgradeCharacterCardDialog", false, false, dialog => {
                dialog.Show(character);

                // Add callback for clearing new character flag
                dialog.onClosed += (DialogBase closedDialog) => {
                    RefreshNotifications();
                };
            }, 0);
        }
    }

	public ICardDisplay GetCardDisplayFromCharacter(CharacterData characterData) {
		return _list.GetCardDisplayFromCharacter(characterData);
	}

    /// <summary>
    /// Does nothing for a null character, or for one that has no matching card display in the list.
    /// </summary>
    public void ScrollToCharacter(CharacterData characterData, float delay) {
        if (characterData == null)
            return;

        ICardDisplay display = GetCardDisplayFromCharacter(characterData);

        if (display != null) {
            StartCoroutine(ScrollToCharacterCoroutine(display.gameObject, delay));
        }
    }

    private IEnumerator ScrollToCharacterCoroutine(GameObject go, float delay) {
        // Waits until the Character screen is current, so a scroll requested before the screen is
        // shown runs once it is.
        yield return new WaitWhile(() => ScreenManager.instance.currentScreenID != ScreenID.Character);
        
        if (delay > 0) {
            yield return new WaitForSeconds(delay);
        }

        // Transform the target's position into the scrollrect's content frame
        Vector3 contentPosition = _screenScroller.content.InverseTransformPoint((go.transform as RectTransform).GetWorldRect().center);

        // Passes no callback and is not kept in _scrollingCoroutine, so ScrollToFrame cannot stop
        // this scroll.
        yield return StartCoroutine(ScrollToCenter(contentPosition, null));
    }

    public Coroutine ScrollToFrame(GameObject gameObject, Action onScrollComplete = null) {
		// Only DoneScrolling, the default callback below, sets this back to false; a caller
		// passing its own callback leaves the flag set.
		SequenceService.instance.delaySequence = true;

        // A scroll already running is stopped here and its pending callback invoked, so that
        // callback is not lost.
        if (_scrollingCoroutine != null) {
            StopCoroutine(_scrollingCoroutine);
            _scrollingCoroutine = null;

            if (_scrollCompleteCallback != null) {
                _scrollCompleteCallback.Invoke();
                _scrollCompleteCallback = null;
            }
        }
		
		// Transform the target's position into the scrollrect's content frame
		Vector3 contentPosition = _screenScroller.content.InverseTransformPoint(gameObject.transform.position);
		
		if (onScrollComplete == null) {
			onScrollComplete = DoneScrolling;
		}

        // Stored so that a later call can stop this scroll, and returned so that callers can yield
        // on it.
        _scrollingCoroutine = StartCoroutine(ScrollToCenter(contentPosition, onScrollComplete));
		
		return _scrollingCoroutine;
	}

    private IEnumerator ScrollToCenter(Vector2 target, Action onScrollComplete = null) {
        // very important that content's anchors and pivot be .5,.5
        // and also important that the content be resizing to fit the items
        var distanceFromViewCenterYToMinY = Mathf.Abs(_screenScroller.viewport.rect.center.y - _screenScroller.content.rect.min.y);
        var distanceFromViewCenterYToMaxY = Mathf.Abs(_screenScroller.viewport.rect.center.y - _screenScroller.content.rect.max.y);
        // Each half extent is the smaller distance from the viewport's center to the content's two
        // opposite edges. The scrollable range is the content rect shrunk by that extent on every
        // side.
        var halfViewHeight = Mathf.Min(distanceFromViewCenterYToMinY, distanceFromViewCenterYToMaxY);
        var distanceFromViewCenterXToMinX = Mathf.Abs(_screenScroller.viewport.rect.center.x - _screenScroller.content.rect.min.x);
        var distanceFromViewCenterXToMaxX = Mathf.Abs(_screenScroller.viewport.rect.center.x - _screenScroller.content.rect.max.x);
        var halfViewWidth = Mathf.Min(distanceFromViewCenterXToMinX, distanceFromViewCenterXToMaxX);
        var viewCenterOffset = new Vector2(halfViewWidth, halfViewHeight);
        Vector2 minScrollablePosition = _screenScroller.content.rect.min + viewCenterOffset;
        Vector2 maxScrollablePosition = _screenScroller.content.rect.max - viewCenterOffset;
        Vector2 scrollableSize = maxScrollablePosition - minScrollablePosition;
        var contentRect = _screenScroller.content.rect;
        var scrollRangeRect = new Rect(minScrollablePosition, scrollableSize);
        Vector2 currentNormalized = _screenScroller.normalizedPosition;
        // The target is mapped into that range and clamped to 0..1. For example, a range from -300
        // to 300 puts a target at y 0 at 0.5 and one at y 400 at 1.
        float clampedX = Mathf.Clamp01((target.x - scrollRangeRect.min.x) / scrollRangeRect.width);
        float clampedY = Mathf.Clamp01((target.y - scrollRangeRect.min.y) / scrollRangeRect.height);
        Vector2 targetNormalized = new Vector2(clampedX, clampedY);

        // The closer we are, the wider the t step needs to be for the lerp.
        Vector2 dV = targetNormalized - currentNormalized;
        // The speed in normalized units per second is fixed. Because t grows by deltaTime divided
        // by the distance, a move of 0.5 takes 0.5 seconds and a move of 0.1 takes 0.1 seconds.
        var distanceModifier = dV.magnitude;
        _scrollCompleteCallback = onScrollComplete;

        var t = 0.0f;

        while (t < 1.0f) {
            t += Time.deltaTime / distanceModifier;
            t = Mathf.Clamp01(t);

            float scrollT = _scrollCurve.Evaluate(t);

            // LerpUnclamped lets a curve that goes above 1 or below 0 carry the position past the
            // target or behind the start.
            _screenScroller.normalizedPosition = Vector2.LerpUnclamped(currentNormalized, targetNormalized, scrollT);

            yield return new WaitForEndOfFrame();
        }

        // Reached only when the loop finishes; a stopped coroutine never gets here, which is why
        // ScrollToFrame invokes the callback itself.
        if (_scrollCompleteCallback != null) {
            _scrollCompleteCallback.Invoke();
            _scrollCompleteCallback = null;
        }

        yield break;
    }

    private void DoneScrolling() {
        // Releases the hold that ScrollToFrame placed on SequenceService.
        SequenceService.instance.delaySequence = false;
    }

	private void SparkleDone() {
		_characterSparkleActive = false;
	}

	void OnDestroy() {
		// Undoes the subscription made in Initialize.
		if (UserData.current != null) {
			UserData.current.onContentChanged -= OnContentChangedHandler;
        }

        _scrollCompleteCallback = null;
	}
}
