/*
 * Keeps at most one presentation on screen. AddPresentation queues the title and description and
 * starts right away if nothing is showing. When a shown presentation reports completion, it is
 * destroyed and the next one is dequeued. Example: adding A and then B shows A and queues B; A's
 * completion shows B; B's completion empties the queue and isPresenting turns false.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays item presentations one after another: each added presentation waits its turn, is shown
/// from the presentation prefab, and is removed when its animation completes.
/// </summary>
public class ItemPresentationController : MonoBehaviour
{
    private static ItemPresentationController _instance;

    public static ItemPresentationController instance
    {
        get
        {
            // When no instance has registered itself yet, for example before its Awake, the
            // controller is found by a scene search.
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<ItemPresentationController>();
            }
            return _instance;
        }
    }

    #region Inspector Data
    [SerializeField]
    private ItemPresentation _presentationPrefab;
    [SerializeField]
    private Transform _presentationContainer;
    #endregion

    private struct PendingPresentation
    {
        public string title;
        public string description;
    }

    private readonly Queue<PendingPresentation> _pending = new Queue<PendingPresentation>();
    private ItemPresentation _current;

    /// <summary>
    /// True while a presentation is showing or waiting.
    /// </summary>
    public bool isPresenting
    {
        get { return _current != null || _pending.Count > 0; }
    }

    private void Awake()
    {
        // The first instance keeps the slot; a later one does not replace it.
        if (_instance == null)
        {
            _instance = this;
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public void AddPresentation(string title, string description)
    {
        _pending.Enqueue(new PendingPresentation { title = title, description = description });

        if (_current == null)
        {
            ShowNext();
        }
    }

    private void ShowNext()
    {
        // Without a prefab nothing can be shown, so the queue is emptied to keep isPresenting from
        // staying true.
        if (_pending.Count == 0 || _presentationPrefab == null)
        {
            _pending.Clear();
            return;
        }

        PendingPresentation next = _pending.Dequeue();
        // Presentations go under this object when no container is set.
        Transform parent = _presentationContainer != null ? _presentationContainer : transform;
        _current = Instantiate(_presentationPrefab, parent, false);
        _current.Show(next.title, next.description, HandlePresentationComplete);
    }

    private void HandlePresentationComplete(ItemPresentation presentation)
    {
        if (presentation != null)
        {
            Destroy(presentation.gameObject);
        }

        _current = null;
        ShowNext();
    }
}
