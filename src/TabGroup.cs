/*
 * Runs mutually exclusive tabs found among its children, starting with the inspector-assigned tab.
 * Setup runs from Start or earlier if called directly: it deselects every other tab, hooks each
 * Button click to SelectTab, then selects the initial tab. A switch blurs and hides the old tab
 * before showing and focusing the new one, through two handlers subclasses can replace.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabGroup : MonoBehaviour
{
    public SingleTab selected => _selected;

    [SerializeField]
    SingleTab _selected = null;

    [System.NonSerialized]
    SingleTab[] _tabs = null;

    bool _isSetup;

    void Awake()
    {
        _isSetup = false;
    }
    
    void Start() 
    {
        Setup();
    }

    public virtual void Setup()
    {
        // Guards against repeat calls, which would add a second click listener to each button.
        if (!_isSetup)
        {
            _tabs = GetComponentsInChildren<SingleTab>();

            foreach (var tab in _tabs)
            {
                if (tab != _selected)
                {
                    HandleTabDeselected(tab);
                }

                var button = tab.GetComponent<Button>();
                // The click resolves the tab through SelectTab(GameObject), which searches the
                // button's object and its children for a SingleTab.
                button.onClick.AddListener(() => { HandleTabButtonPress(button.gameObject); });
            }

            if (_selected != null)
            {
                HandleTabSelected(_selected);
            }
        }

        _isSetup = true;
    }

    void HandleTabButtonPress(GameObject buttonGameObject)
    {
        SelectTab(buttonGameObject);
    }

    public void SelectTab(GameObject tab)
    {
        SelectTab(tab.GetComponentInChildren<SingleTab>());
    }

    public void SelectTab(SingleTab tab)
    {
        // Disabled tabs and the tab already selected are ignored.
        if (tab.isEnabled && _selected != tab)
        {
            Transition(_selected, tab);
            _selected = tab;
        }
    }

    void Transition(SingleTab from, SingleTab to)
    {
        if (from != null)
        {
            HandleTabDeselected(from);
        }

        if (to != null)
        {
            HandleTabSelected(to);
        }
    }

    protected virtual void HandleTabDeselected(SingleTab tab)
    {
        tab.Blur();
        tab.tabDisplay.gameObject.SetActive(false);
    }

    protected virtual void HandleTabSelected(SingleTab tab)
    {
        tab.tabDisplay.gameObject.SetActive(true);
        tab.Focus();
    }
}
