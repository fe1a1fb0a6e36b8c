/*
 * Marks a string field so the editor shows a text entry whose contents are parsed into a DateTime,
 * and carries the patterns and options that drawing code reads back through read-only properties.
 * Constructors chain from the simplest one upward. Each later constructor overrides only what it
 * adds, so defaults set earlier survive unless replaced.
 */
using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Use this on a string to create a text entry field that parses the text into a DateTime instance when validated.
/// </summary>
[AttributeUsage( AttributeTargets.Field, AllowMultiple = false )]
public class DateStringAttribute : PropertyAttribute
{
    /*******************************************************************/
    #region Constants
	/*******************************************************************/

	public const string DATE_STRING_PRETTY = "{0:MMMM dd yyyy}";
	/// <summary>
	/// Uses the same day-first layout as DATE_STRING_FORMAT, so a value written with that format
	/// reads back with this pattern.
	/// </summary>
	public const string DATE_STRING_PARSE = "dd/MM/yyyy HH:mm:ss";
	public const string DATE_STRING_FORMAT = "{0:dd/MM/yyyy HH:mm:ss}";

	#endregion Constants
    /*******************************************************************/
    #region Members
	/*******************************************************************/

	private string _parseFormat;
	private string _printFormat;
	private string _stringFormat;
	private string _tooltipText;
	private bool _enforceFutureDate;
	private DateTimeStyles _style;
	private DateTimeKind _kind;

	/// <summary>
	/// Root of the constructor chain. The parse pattern comes from the caller, the print and string
	/// formats start at the class defaults, and the style starts at None.
	/// </summary>
	public DateStringAttribute( string format )
	{
		_parseFormat = format;
		_printFormat = DATE_STRING_PRETTY;
	    _stringFormat = DATE_STRING_FORMAT;
	    _tooltipText = "Expected format is " + format;
	    _style = DateTimeStyles.None;
	}

	public DateStringAttribute( string format, bool enforceFutureDate ) : this( format )
	{
		_enforceFutureDate = enforceFutureDate;
	}

	/// <summary>
	/// Only Utc and Local change the style. Unspecified leaves it at None, so no zone is assumed
	/// when parsing.
	/// </summary>
	public DateStringAttribute( string format, bool enforceFutureDate, DateTimeKind kind ) : this( format, enforceFutureDate )
	{
		_kind = kind;
		if (_kind == DateTimeKind.Utc)
		{
			_style = DateTimeStyles.AssumeUniversal;
		}
		else if (_kind == DateTimeKind.Local)
		{
			_style = DateTimeStyles.AssumeLocal;
		}
	}

	/// <summary>
	/// The chained constructors set the pretty default first, so this assignment must come after
	/// them to replace it.
	/// </summary>
	public DateStringAttribute( string printFormat, string parseFormat, bool enforceFutureDate, DateTimeKind kind ) : this( parseFormat, enforceFutureDate, kind )
	{
		_printFormat = printFormat;
	}

	/// <summary>
	/// Uses standard formatting for Date
	/// </summary>
	public DateStringAttribute() : this( DATE_STRING_PARSE, false ) { }

	#endregion Members
    /*******************************************************************/
    #region Properties
	/*******************************************************************/

	public string parseFormat { get { return _parseFormat; } }
	public string printFormat { get { return _printFormat; } }
	public string stringFormat { get { return _stringFormat; } }
	public string tooltipText { get { return _tooltipText; } }
	public bool enforceFutureDate { get { return _enforceFutureDate; } }
	public DateTimeStyles style { get { return _style; } }

	#endregion Properties
}
