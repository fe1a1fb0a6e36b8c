/*
 * A confirmation dialog for returning to the park, with localized texts. The OK button only closes
 * the dialog, and the cancel button gets no listener in this code. It also implements the
 * duplication and event-dialog interfaces, which expose its buttons and a visual copy.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class EventLeaveDialog : DialogBase, IDuplicatable, IEventDialog
{
    [SerializeField]
    private TextMeshProUGUI _titleText;

    [SerializeField]
    private TextMeshProUGUI _contentText;

    [SerializeField]
    private TextMeshProUGUI _cancelButtonText;

    [SerializeField]
    private TextMeshProUGUI _okButtonText;

    [SerializeField]
    private GameObject _okButton;

    [SerializeField]
    private GameObject _cancelButton;

    public void Initialize()
    {
        EventLocalizationSettings localizationSettings = DataManager.instance.eventData.localizationSettings;

        _titleText.text = localizationSettings.returnToParkTitle;
        _contentText.text = localizationSettings.returnToParkContent;
        _cancelButtonText.text = localizationSettings.stayButton;
        _okButtonText.text = localizationSettings.leaveButton;
        _okButton.GetComponent<Button>().onClick.AddListener(OnOkButtonPressed);
    }

    void OnOkButtonPressed()
    {
        Close();
    }

    public GameObject GetConfirmButton()
    {
        return _okButton;
    }

    public GameObject GetCancelButton()
    {
        return _cancelButton;
    }

    public GameObject GetCloseButton()
    {
        // The close button and the cancel button are the same object.
        return _cancelButton;
    }

    public bool IsReadyToDuplicate()
    {
        if (this.GetComponent<Animator>() != null)
        {
            // The dialog is ready once the current state on animator layer 0 has played through at
            // least once (normalizedTime of 1 or more); a dialog without an Animator is ready at
            // once.
            return this.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;
        }
        return true;
    }

    public GameObject CreateVisualDuplicate()
    {
        // The copy is a new unparented instance of the cancel button.
        GameObject go = Instantiate(_cancelButton.gameObject);
        return go;
    }
}
