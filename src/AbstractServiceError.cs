/*
 * Base class for service errors: it carries a message plus an optional backend error or exception,
 * and ToString shows the message on one line and the most specific detail below it.
 */
using System;

public abstract class AbstractServiceError
{
    private string _message;

    private BackendError _backendError;
    private Exception _exception;

    public string message { get { return _message; } }
    public BackendError backendError { get { return _backendError; } }
    public Exception exception { get { return _exception; } }

    public AbstractServiceError(BackendError backendError, string message)
    {
        _message = message;
        _backendError = backendError;
    }

    public AbstractServiceError(Exception exception, string message)
    {
        _message = message;
        _exception = exception;
    }
    /// <summary>
    /// Used when a subclass supplies its own detail through GetErrorString.
    /// </summary>
    protected AbstractServiceError(string message)
    {
        _message = message;
    }

    public bool HasBackendError()
    {
        return _backendError != null;
    }

    public bool HasExceptionError()
    {
        return _exception != null;
    }

    protected abstract string GetErrorString();

    /// <summary>
    /// Uses the subclass string first, then the backend error, then the exception. For example,
    /// message "Load failed" with only a backend error gives "Load failed", a newline, then the
    /// backend error's text.
    /// </summary>
    public override string ToString()
    {
        string serviceString = GetErrorString();
        if (string.IsNullOrEmpty(serviceString))
        {
            if (HasBackendError()) serviceString = _backendError.ToString();
            else if (HasExceptionError()) serviceString = _exception.ToString();
        }

        return string.Format("{0}\n{1}", _message, serviceString);
    }
}
