using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.RalleTo.Features.PlotPoints.Actions;
using SoltaVex.Services.Mentor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays plot points. A plot point sequence is played on a stage laid over the screens: its
/// dialog screens run one after another, each running its actions in order (every action's
/// Perform ends before the next starts) and then, when it has text, showing the text and waiting
/// for a tap on it. A scene plot point (ShowPlotPointSequence) also shows the template its actions
/// set, with the characters in its slots; an overlay plot point (ShowOverlaySequence) plays over
/// the game itself, through the dim and the floating finger that its actions create (dimScreen
/// and floatingFinger, one of each at a time). activePlotPointCount counts the plot points being
/// played; while it is above zero the back button is held.
/// </summary>
public static class PlotPointDialog
{
    #region Shared State

    /// <summary>
    /// The dim of the running overlay actions (see DimScreen), or null.
    /// </summary>
    public static GameObject dimScreen;

    /// <summary>
    /// The floating finger of the running overlay actions (see FloatingFinger), or null.
    /// </summary>
    public static GameObject floatingFinger;

    private static int _activePlotPointCount;

    public static int activePlotPointCount
    {
        get { return _activePlotPointCount; }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Plays a scene plot point. onStart runs once it starts, onComplete once its last screen is
    /// done. hideHud hides the top and bottom HUD while it plays; allowBackButton lets the back
    /// button stand for a tap on the text; cleanupOnComplete removes a dim or floating finger its
    /// actions left behind.
    /// </summary>
    public static void ShowPlotPointSequence(PlotPointSequenceData plotPointData, Action onStart, Action onComplete, bool hideHud = false, bool allowBackButton = false, bool cleanupOnComplete = false)
    {
        Play(new Sequence(plotPointData, false, allowBackButton), onStart, onComplete, hideHud, cleanupOnComplete);
    }

    /// <summary>
    /// Plays an overlay plot point over the game. onStart runs once it starts, onComplete once its
    /// last screen is done; cleanupOnComplete removes a dim or floating finger its actions left
    /// behind.
    /// </summary>
    public static void ShowOverlaySequence(PlotPointSequenceData plotPointData, Action onStart, Action onComplete, bool cleanupOnComplete = false)
    {
        Play(new Sequence(plotPointData, true, false), onStart, onComplete, false, cleanupOnComplete);
    }

    /// <summary>
    /// Plays the plot point that introduces a newly unlocked business; onComplete runs at once
    /// when the business has none.
    /// </summary>
    public static void ShowBusinessUnlockIntroSequence(BusinessData businessData, Action onComplete)
    {
        ShowPlotPointSequence(businessData.unlockBusinessPlotPoint, null, onComplete, false, false, true);
    }

    #endregion

    #region Private Methods

    private static void Play(Sequence sequence, Action onStart, Action onComplete, bool hideHud, bool cleanupOnComplete)
    {
        TaskManager.CreateTask(PlayCoroutine(sequence, onStart, onComplete, hideHud, cleanupOnComplete)).Start();
    }

    private static IEnumerator PlayCoroutine(Sequence sequence, Action onStart, Action onComplete, bool hideHud, bool cleanupOnComplete)
    {
        _activePlotPointCount++;

        if (hideHud && HudManager.instance != null)
        {
            HudManager.instance.HideTopHud();
            HudManager.instance.HideBottomHud();
        }

        sequence.Open();

        if (onStart != null)
        {
            onStart();
        }

        IEnumerator play = sequence.Play();
        while (MoveNext(play))
        {
            yield return play.Current;
        }

        sequence.Close();

        if (cleanupOnComplete)
        {
            RemoveDimAndFinger();
        }

        if (hideHud && HudManager.instance != null)
        {
            HudManager.instance.ShowTopHud(true);
            HudManager.instance.ShowBottomHud(true);
        }

        _activePlotPointCount--;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Steps an enumerator; one that throws is logged and counts as finished, so a broken action
    /// cannot leave the plot point running for good.
    /// </summary>
    private static bool MoveNext(IEnumerator enumerator)
    {
        try
        {
            return enumerator.MoveNext();
        }
        catch (Exception e)
        {
            SoltaVex.Core.Debug.LogException(e);
            return false;
        }
    }

    private static void RemoveDimAndFinger()
    {
        if (dimScreen != null)
        {
            DimScreen dim = dimScreen.GetComponent<DimScreen>();
            if (dim != null)
            {
                dim.removeDim();
            }
            else
            {
                UnityEngine.Object.Destroy(dimScreen);
            }
            dimScreen = null;
        }

        if (floatingFinger != null)
        {
            UnityEngine.Object.Destroy(floatingFinger);
            floatingFinger = null;
        }
    }

    #endregion

    #region Sequence

    /// <summary>
    /// One plot point being played, and the delegate its actions are performed against. Its stage
    /// lies over the screens and holds the template; its text panel, shown while a screen's text
    /// is up, takes the tap that moves on.
    /// </summary>
    private class Sequence : IPlotPointDelegate
    {
        private readonly PlotPointSequenceData _data;
        private readonly bool _isOverlay;
        private readonly bool _allowBackButton;

        private readonly Dictionary<string, GameObject> _characters = new Dictionary<string, GameObject>();

        private GameObject _stage;
        private RectTransform _templateContainer;
        private GameObject _template;
        private GameObject _textPanel;
        private TextMeshProUGUI _speakerText;
        private TextMeshProUGUI _text;
        private Button _textButton;

        private bool _tapped;

        public Sequence(PlotPointSequenceData data, bool isOverlay, bool allowBackButton)
        {
            _data = data;
            _isOverlay = isOverlay;
            _allowBackButton = allowBackButton;
        }

        public bool ignoreTaps { get; set; }

        #region Stage

        /// <summary>
        /// Builds the stage in the HUD's effects container, above the screens and dialogs, and
        /// below the dim and the finger, which are its first and last children.
        /// </summary>
        public void Open()
        {
            Transform parent = null;
            if (HudManager.instance != null)
            {
                parent = HudManager.instance.effectsContainer;
            }
            else if (ScreenManager.instance != null)
            {
                parent = ScreenManager.instance.effectsContainer;
            }

            _stage = CreateRect(_data != null ? "PlotPoint " + _data.name : "PlotPoint", parent);

            _templateContainer = CreateRect("Template", _stage.transform).GetComponent<RectTransform>();
            _templateContainer.gameObject.SetActive(!_isOverlay);

            _textPanel = CreateRect("TextPanel", _stage.transform);
            Image tapArea = _textPanel.AddComponent<Image>();
            tapArea.color = new Color(0f, 0f, 0f, 0f);
            _textButton = _textPanel.AddComponent<Button>();
            _textButton.onClick.AddListener(HandleTextTapped);
            _speakerText = CreateRect("Speaker", _textPanel.transform).AddComponent<TextMeshProUGUI>();
            _text = CreateRect("Text", _textPanel.transform).AddComponent<TextMeshProUGUI>();
            _textPanel.SetActive(false);
        }

        public void Close()
        {
            if (_textButton != null)
            {
                _textButton.onClick.RemoveListener(HandleTextTapped);
            }

            if (_stage != null)
            {
                UnityEngine.Object.Destroy(_stage);
            }

            _stage = null;
            _template = null;
            _characters.Clear();
        }

        private static GameObject CreateRect(string name, Transform parent)
        {
            GameObject gameObject = new GameObject(name, typeof(RectTransform));
            RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
            if (parent != null)
            {
                rectTransform.SetParent(parent, false);
            }
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
            return gameObject;
        }

        #endregion

        #region Playing

        public IEnumerator Play()
        {
            if (_data == null)
            {
                yield break;
            }

            int textScreenNumber = 0;
            int textScreenCount = _data.textScreenCount;

            foreach (PlotPointSequenceData.DialogScreen screen in _data.dialogScreens)
            {
                foreach (PlotPointAction action in screen.actions)
                {
                    if (action == null)
                    {
                        continue;
                    }

                    IEnumerator perform = action.Perform(this);
                    while (MoveNext(perform))
                    {
                        yield return perform.Current;
                    }
                }

                if (screen.hasText)
                {
                    textScreenNumber++;
                    float shownAt = Time.realtimeSinceStartup;

                    yield return ShowTextAndWaitForTap(screen.speakerName, screen.text);

                    Mentor.Instance.SendEvent(new PlotPointDialogViewedEvent(_data.name, _data.plotPointNumber, textScreenNumber, textScreenCount, Time.realtimeSinceStartup - shownAt));
                }
            }
        }

        private IEnumerator ShowTextAndWaitForTap(string speakerName, string text)
        {
            _speakerText.text = speakerName;
            _text.text = text;
            _tapped = false;
            _textPanel.SetActive(true);

            while (!_tapped)
            {
                if (_allowBackButton && !ignoreTaps && Input.GetKeyDown(KeyCode.Escape))
                {
                    _tapped = true;
                    break;
                }
                yield return null;
            }

            _textPanel.SetActive(false);
        }

        private void HandleTextTapped()
        {
            if (!ignoreTaps)
            {
                _tapped = true;
            }
        }

        #endregion

        #region IPlotPointDelegate

        public GameObject LookupTemplateRoot()
        {
            return _template;
        }

        public GameObject LookupCharacterRoot(string character)
        {
            GameObject characterRoot;
            if (character != null && _characters.TryGetValue(character, out characterRoot))
            {
                return characterRoot;
            }
            return null;
        }

        public void SetTemplate(GameObject template)
        {
            if (_template != null)
            {
                UnityEngine.Object.Destroy(_template);
                _template = null;
            }
            _characters.Clear();

            if (template != null)
            {
                _template = UnityEngine.Object.Instantiate(template, _templateContainer, false);
                _template.SetActive(true);
            }
        }

        public void SetUpSlot(string slotName, string characterName, GameObject characterPrefab, bool flip)
        {
            Transform slot = FindInTemplate(slotName);
            if (slot == null || characterPrefab == null)
            {
                UnityEngine.Debug.LogWarning("[PlotPointDialog] Slot '" + slotName + "' or the character for it is missing.");
                return;
            }

            // A slot holds one character; setting it up again replaces the one before.
            for (int i = slot.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(slot.GetChild(i).gameObject);
            }

            GameObject character = UnityEngine.Object.Instantiate(characterPrefab, slot, false);
            character.SetActive(true);
            if (flip)
            {
                Vector3 scale = character.transform.localScale;
                scale.x *= -1f;
                character.transform.localScale = scale;
            }

            if (!string.IsNullOrEmpty(characterName))
            {
                _characters[characterName] = character;
            }
        }

        /// <summary>
        /// Moves the template so the shot's centre comes to the stage's centre. Cut jumps in one
        /// frame, Pan eases in and out, Custom follows the given curve (linear when none is set).
        /// </summary>
        public IEnumerator TransitionShot(string shot, ShotTransition transition, float transitionTime, AnimationCurve customCurve)
        {
            Transform shotTransform = FindInTemplate(shot);
            if (shotTransform == null || _template == null)
            {
                UnityEngine.Debug.LogWarning("[PlotPointDialog] Shot '" + shot + "' is not in the template.");
                yield break;
            }

            AnimationCurve curve;
            switch (transition)
            {
                case ShotTransition.Pan:
                    curve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
                    break;
                case ShotTransition.Custom:
                    curve = customCurve ?? AnimationCurve.Linear(0f, 0f, 1f, 1f);
                    break;
                default:
                    curve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
                    break;
            }

            Transform templateTransform = _template.transform;
            Vector3 start = templateTransform.position;
            Vector3 target = start + (_stage.transform.position - shotTransform.position);

            float t = (transition == ShotTransition.Cut || transitionTime <= 0f) ? 1f : 0f;
            do
            {
                if (transitionTime > 0f)
                {
                    t = Mathf.Min(1f, t + Time.deltaTime / transitionTime);
                }
                templateTransform.position = Vector3.LerpUnclamped(start, target, curve.Evaluate(t));
                yield return null;
            }
            while (t < 1f);

            templateTransform.position = Vector3.LerpUnclamped(start, target, curve.Evaluate(1f));
        }

        private Transform FindInTemplate(string childName)
        {
            if (_template == null || string.IsNullOrEmpty(childName))
            {
                return null;
            }
            return FindDeep(_template.transform, childName);
        }

        private static Transform FindDeep(Transform parent, string childName)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == childName)
                {
                    return child;
                }

                Transform found = FindDeep(child, childName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        #endregion
    }

    #endregion
}
