/*
 * Forwards runtime errors to Mentor as ErrorEvent. It sends Unity log messages of type Error or
 * Exception, caught through Application.logMessageReceived from Initialize until OnDestroy, and
 * crash reports polled every frame in Update. Events go out only while a Mentor session is
 * started; otherwise they are dropped.
 */
using UnityEngine;
using SoltaVex.Services.Mentor;

public class ErrorReportingService : ServiceBase, IResettable {

	#region consts and static vars

	private static ErrorReportingService _instance;

	#endregion

	#region private variables

	private CrashReport[] _availableReports;

	#endregion

	#region setup

	public static ErrorReportingService instance {
		get {
			if (ErrorReportingService._instance == null) {
				ErrorReportingService._instance = GameObject.FindObjectOfType<ErrorReportingService>();
				ErrorReportingService._instance.RegisterForReset();
			}
			return ErrorReportingService._instance;
		}
	}

	void IResettable.Reset() {
		ErrorReportingService._instance = null;
	}

	public override void Initialize() {
		Application.logMessageReceived += this.HandleLogMessageReceived;
	}

	private void Update() {
		this._availableReports = CrashReport.reports;
		if (this._availableReports == null) {
			return;
		}
		// Each report is removed after forwarding so it is not sent again, even when no session
		// was started and nothing was sent.
		foreach (CrashReport report in this._availableReports) {
			this.ReportErrorEvent(report.text, "Exception", string.Empty, "CrashReport");
			report.Remove();
		}
	}

	protected override void OnDestroy() {
		Application.logMessageReceived -= this.HandleLogMessageReceived;
	}

	#endregion

	#region private methods

	private void HandleLogMessageReceived(string condition, string stackTrace, LogType type) {
		// Warnings, asserts and plain logs are ignored.
		if (type == LogType.Exception || type == LogType.Error) {
			this.ReportErrorEvent(stackTrace, type.ToString(), condition, "UnityLog");
		}
	}

	private void ReportErrorEvent(string stackTrace, string type, string reason, string source) {
		if (Mentor.Instance.isSessionStarted) {
			Mentor.Instance.SendEvent(new ErrorEvent(stackTrace, type, reason, string.Empty, source, string.Empty));
		}
	}

	#endregion
}
