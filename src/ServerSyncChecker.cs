/*
 * Asks the backend for its time and runs a callback only if the device's UTC clock is within the
 * configured maximum difference of it. Both the success and the error responses carry a server
 * time. A MinValue time, or any exception while reading it, counts as a connection error. Failures
 * can show a localized dialog and then report a ServerSyncResult through onError.
 */
using System;

using UnityEngine;

using SoltaVex.Core;
using SoltaVex.Services.PlayerID;
using SoltaVex.ThirdParty.LitJson;

public static class ServerSyncChecker
{
	public static double GetMaxServerTimeDifferenceSeconds()
	{
		return DataManager.instance.coreConfigurationData.maxServerTimeDifferenceSeconds;
	}

	public static void DoCallbackIfSynced(Action callback, Action<ServerSyncResult> onError, bool showErrorDialogs)
	{
		BackendServiceCallManager.instance.GetServerTime(PlayerID.GetPlayerID(),
			(JsonData data) => {
				try
				{
					// try to parse the expected server time out of the response
					DateTime serverTime = BackendServiceCallManager.ParseServerDateLocal(data["serverTime"].ToString());
					// MinValue stands for no parsed time, so it becomes a connection error rather
					// than a huge clock offset.
					if(serverTime != DateTime.MinValue)
					{
						CalculateServerSyncStatus(serverTime, callback, onError, showErrorDialogs);
					}
					else
					{
						InvokeConnectionError(onError, showErrorDialogs);
					}
				}
				catch(Exception e)
				{
					InvokeConnectionError(onError, showErrorDialogs);
				}
			},
			(BackendError error) => {
				try
				{
					// in the event of a backend error, the serverTime should still be available from the error
					DateTime serverTime = error.serverTime;
					// Same MinValue rule as the success path, applied to the time carried by the
					// error.
					if(serverTime != DateTime.MinValue)
					{
						CalculateServerSyncStatus(serverTime, callback, onError, showErrorDialogs);
					}
					else
					{
						InvokeConnectionError(onError, showErrorDialogs);
					}
				}
				catch(Exception e)
				{
					InvokeConnectionError(onError, showErrorDialogs);
				}
			});
	}

	private static void CalculateServerSyncStatus(DateTime serverTime, Action callback, Action<ServerSyncResult> onError, bool showErrorDialogs)
	{
		// if not in sync, trigger secondary callback
		// this is a positive case, but the backend could return a time up to maxServerTimeDifferenceSeconds
		// older than the device's current time without issue.
		TimeSpan timeOffset = DateTime.UtcNow - serverTime;
		// The absolute value treats a device clock ahead of the server and one behind it alike.
		// With a 300-second limit, 301 seconds behind fails and exactly 300 seconds ahead passes,
		// because the test is strictly greater.
		double realTimeDifference = Math.Abs(timeOffset.TotalSeconds);
		double maxDifference = GetMaxServerTimeDifferenceSeconds();
		if(realTimeDifference > maxDifference)
		{
			InvokeClockError(onError, showErrorDialogs);
		}
		else
		{
			// A null callback is allowed, and an in-sync result then does nothing.
			if(callback != null)
			{
				callback();
			}
		}
	}

	private static void InvokeConnectionError(Action<ServerSyncResult> onError, bool showErrorDialogs)
	{
		if(showErrorDialogs)
		{
			// onError is invoked right after the dialog is requested, without waiting for the
			// dialog to be dismissed.
			ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (BasicDialog dialog) => {
			string title = DataManager.instance.uiLocalizationSettings.error.GetLocalized();
			string acceptText = DataManager.instance.uiLocalizationSettings.okButton.GetLocalized();
			string description = DataManager.instance.uiLocalizationSettings.cannotContactServer.GetLocalized();
			dialog.Initialize(title, description, acceptText, null, null, false, false);
			}, -1);
		}

		if(onError != null)
		{
			onError(ServerSyncResult.ConnectionError);
		}
	}

	private static void InvokeClockError(Action<ServerSyncResult> onError, bool showErrorDialogs)
	{
		if(showErrorDialogs)
		{
			// Same flow as the connection error, but with the clock-out-of-sync text and
			// ClockError.
			ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (BasicDialog dialog) => {
			string title = DataManager.instance.uiLocalizationSettings.error.GetLocalized();
			string acceptText = DataManager.instance.uiLocalizationSettings.okButton.GetLocalized();
			string description = DataManager.instance.uiLocalizationSettings.clockOutOfSync.GetLocalized();
			dialog.Initialize(title, description, acceptText, null, null, false, false);
			}, -1);
		}

		if(onError != null)
		{
			onError(ServerSyncResult.ClockError);
		}
	}
}
