/*
 * Terms-of-service dialog that fills its texts from localized settings, places the two characters'
 * default head prefabs, and stays hidden until a caller-supplied condition holds. Setup must run
 * first, because it caches the Canvas that ShowRoutine later enables. Accepting records the viewed
 * terms version, sets consent to true on the ad agent and invokes onAccept.
 */
using System;
using System.Collections;
using SoltaVex;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class TOSDialog : DialogBase
{
    public Action onAccept;

    [SerializeField] private RectTransform _headContainerL;
    [SerializeField] private RectTransform _headContainerR;
    [SerializeField] private TextMeshProUGUI _titleText;
    [SerializeField] private TextMeshProUGUI _descriptionText;
    [SerializeField] private TextMeshProUGUI _termsButtonText;
    [SerializeField] private TextMeshProUGUI _privacyButtonText;
    [SerializeField] private TextMeshProUGUI _acceptButtonText;

    private Canvas _canvas;

    public void Setup(CharacterData charDataLeft, CharacterData charDataRight, Func<bool> waitUntil)
    {
        _canvas = GetComponent<Canvas>();
        // The canvas stays hidden until ShowRoutine's condition passes; the preloader is then
        // hidden and the canvas shown in the same step.
        _canvas.enabled = false;
        
        _titleText.text = UILocalizationSettings.main.tosTitle.GetLocalized();
        _descriptionText.text = UILocalizationSettings.main.tosDescription.GetLocalized();
        _termsButtonText.text = UILocalizationSettings.main.tosTermsButton.GetLocalized();
        _privacyButtonText.text = UILocalizationSettings.main.tosPrivacyButton.GetLocalized();
        _acceptButtonText.text = UILocalizationSettings.main.tosAcceptButton.GetLocalized();

        CostumeDisplay.AddAndScalePrefabToTransform(charDataLeft.defaultHeadPrefab, _headContainerL, true);
        CostumeDisplay.AddAndScalePrefabToTransform(charDataRight.defaultHeadPrefab, _headContainerR, true);

        StartCoroutine(ShowRoutine(waitUntil));
    }

    public IEnumerator ShowRoutine(Func<bool> waitUntil)
    {
        // WaitUntil polls the delegate once per frame and resumes only when it returns true.
        yield return new WaitUntil(waitUntil);
        Preloader.instance.Hide();
        _canvas.enabled = true;
    }

    public void HandleAcceptPressed()
    {
        UserData.current.UpdateTosVersionViewed(DataManager.instance.coreConfigurationData.tosVersion);

        IronSource.Agent.setConsent(true);

        // onAccept is called without a null check, so it must be assigned before the accept button
        // can be pressed.
        onAccept();
    }

    public void HandlePPLinkPressed()
    {
        Application.OpenURL("http://www.studio.example/privacy-policy/");
    }

    public void HandleTOSLinkPressed()
    {
        Application.OpenURL("http://www.studio.example/terms-of-service/");
    }

    /// <summary>
    /// The empty override replaces DialogBase.Update, so no base per-frame logic runs for this
    /// dialog.
    /// </summary>
    protected override void Update()
    {

    }
}
