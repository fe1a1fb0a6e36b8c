/*
 * Declares a field attribute that names a method, and the type that holds it, for an editor button
 * to call. The constructor builds a default label from the type and the method name. The optional
 * method names for disabling or hiding the button count as set only when they are non-empty.
 */
using System;
using UnityEngine;

/// <summary>
/// AllowMultiple lets one field carry several buttons, each attribute naming its own method.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class ButtonAttribute : PropertyAttribute
{
	private Type _classType;
	private string _buttonName = string.Empty;
	private string _functionName = string.Empty;
	private string _buttonDisabledFunctionName = string.Empty;
	private string _buttonHiddenFunctionName = string.Empty;

	public ButtonAttribute(string functionToCall, Type type)
    {
        // For example, functionToCall "Spawn" with a type Enemy in no namespace gives the label
        // "Method: Enemy.Spawn()", which the setter can later replace.
        buttonName = "Method: " + type.ToString() + "." + functionToCall + "()";
		this.functionName = functionToCall;
		this.classType = type;
	}

	public Type classType
	{
		get { return _classType; }
        set { _classType = value; }
	}

	public string buttonName
	{
		get { return _buttonName; }
		set { _buttonName = value; }
	}
	
	public string functionName
	{
		get { return _functionName; }
		set { _functionName = value; }
	}

	public string buttonDisabledFunctionName
	{
		get { return _buttonDisabledFunctionName; }
		set { _buttonDisabledFunctionName = value; }
	}

	public bool buttonDisabledFunctionIsSet
	{
		get { return !string.IsNullOrEmpty(buttonDisabledFunctionName); }
	}

	public string buttonHiddenFunctionName
	{
		get { return _buttonHiddenFunctionName; }
		set { _buttonHiddenFunctionName = value; }
	}

	public bool buttonHiddenFunctionIsSet
	{
		get { return !string.IsNullOrEmpty(buttonHiddenFunctionName); }
	}
}
