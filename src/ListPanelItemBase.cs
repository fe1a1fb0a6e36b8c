/*
 * Base for list panels that get their data through SetData and redraw in Refresh. While enabled,
 * each change to the user's cash triggers Refresh.
 */
using UnityEngine;

public abstract class ListPanelItemBase : MonoBehaviour
{
	public abstract void SetData<T>(T data);

	public abstract void Refresh();

	protected virtual void OnEnable()
	{
		BaseGameController.instance.user.userData.onCashChanged += OnCashChanged;
	}

	protected virtual void OnDisable()
	{
		// Unsubscribing is skipped when the controller instance is already gone.
		if (BaseGameController.instance != null)
		{
			BaseGameController.instance.user.userData.onCashChanged -= OnCashChanged;
		}
	}

	private void OnCashChanged(UserData user, double value)
	{
		Refresh();
	}
}
