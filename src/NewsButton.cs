/*
 * Shows a localized news button that opens the news dialog on click, plus a badge while unseen
 * news exists. Start requests news, and both the success and error callbacks refresh the badge.
 * Update also refreshes it every frame, so later changes such as news being marked seen show up
 * too.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using SoltaVex.Services.Mentor;

public class NewsButton : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _buttonText;
	[SerializeField]
	private Button _button;
	[SerializeField]
	private GameObject _notification;

	private void Start()
	{
		_buttonText.text = UILocalizationSettings.main.newsButtonText;
		_button.onClick.AddListener(HandleButtonClicked);

		NewsService.instance.GetNews(HandleGetNewsComplete, HandleGetNewsError);
	}

	private void HandleButtonClicked()
	{
		NewsService.instance.ShowNewsDialog(NewsService.OpenNewsSource.manual);
	}
	private void HandleGetNewsComplete()
	{
		UpdateNotification();
	}
	private void HandleGetNewsError()
	{
		UpdateNotification();
	}
	private void Update()
	{
		UpdateNotification();
	}
	private void UpdateNotification()
	{
		_notification.SetActive(NewsService.instance.hasUnseenNews);
	}
}
