/*
 * Compiles a text formula into a tree of nodes by recursive descent, then evaluates that tree
 * against name resolvers. Compiling is lazy: reading either reference list, or calling Evaluate,
 * rebuilds the tree whenever the stored source differs from the source last compiled. While
 * parsing, the parser fills the owner's variable and object reference lists. During evaluation
 * each node calls back into the owning equation for names and functions. Names are looked up in
 * the caller's context first, then in the global contexts. A function lookup that misses registers
 * the common set before trying once more.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace SoltaVex.Frameworks.Rawhide
{
	/// <summary>
	/// A text formula: numbers, names ("level"), object variables ("business.level"), the operators
	/// + - * / % ^, comparisons (giving 1 or 0), &amp;&amp; ||, !, "c ? a : b", parentheses and function
	/// calls. Names are resolved first in the context passed to Evaluate, then in the global
	/// contexts added to the equation.
	/// </summary>
	public class RawhideEquation : ScriptableObject
	{
		[SerializeField]
		private string _equation = string.Empty;

		/// <summary>
		/// Tree built from _compiledSource; null until the first compile.
		/// </summary>
		private Node _root;
		private string _compiledSource;
		/// <summary>
		/// Names met by the parser, in first-seen order and without duplicates; each compile
		/// replaces them with fresh lists.
		/// </summary>
		private List<string> _variableReferences = new List<string>();
		private List<string> _objectReferences = new List<string>();
		/// <summary>
		/// Searched in insertion order after the per-call context; the first one that lists a name
		/// answers.
		/// </summary>
		private readonly List<IRawhideEquationContext> _globalContexts = new List<IRawhideEquationContext>();
		/// <summary>
		/// A later registration under the same name replaces the earlier one. Call nodes lower-case
		/// their names, so only lower-case keys can be reached from a formula.
		/// </summary>
		private readonly Dictionary<string, Func<double[], double>> _functions = new Dictionary<string, Func<double[], double>>();

		/// <summary>
		/// A null formula is stored as empty, which compiles to the constant 0; the object's name
		/// mirrors the formula text.
		/// </summary>
		public static RawhideEquation Create(string equation)
		{
			RawhideEquation instance = ScriptableObject.CreateInstance<RawhideEquation>();
			instance._equation = equation ?? string.Empty;
			instance.name = instance._equation;
			return instance;
		}

		public string currentEquationSource
		{
			get { return _equation; }
		}

		public IEnumerable<string> variableReferences
		{
			// Compiles first so the list matches the current source.
			get { CompileIfNeeded(); return _variableReferences; }
		}

		public IEnumerable<string> objectReferences
		{
			get { CompileIfNeeded(); return _objectReferences; }
		}

		public void Recompile()
		{
			// The reference lists are reset before parsing because the parser appends to them.
			// Blank or whitespace-only source becomes the constant 0, and a syntax error throws
			// FormatException.
			_compiledSource = _equation ?? string.Empty;
			_variableReferences = new List<string>();
			_objectReferences = new List<string>();
			_root = string.IsNullOrEmpty(_compiledSource.Trim()) ? new Constant(0) : new Parser(_compiledSource, this).ParseAll();
		}

		private void CompileIfNeeded()
		{
			// Compares the serialized _equation with the source last compiled, so a changed
			// formula is rebuilt on next use.
			if (_root == null || _compiledSource != _equation)
				Recompile();
		}

		public void RegisterFunction(string functionName, Func<double[], double> function)
		{
			_functions[functionName] = function;
		}

		public void RegisterCommonFunctions()
		{
			// Each function receives its already-evaluated arguments. Those that read fixed
			// indexes throw IndexOutOfRangeException when given too few, and min or max with no
			// arguments throws InvalidOperationException.
			RegisterFunction("min", a => a.Min());
			RegisterFunction("max", a => a.Max());
			RegisterFunction("abs", a => Math.Abs(a[0]));
			RegisterFunction("floor", a => Math.Floor(a[0]));
			RegisterFunction("ceil", a => Math.Ceiling(a[0]));
			// round(x) rounds to an integer, round(x, n) to n decimals, with halves going away
			// from zero: round(2.5) is 3 and round(1.25, 1) is 1.3.
			RegisterFunction("round", a => a.Length > 1 ? Math.Round(a[0], (int)a[1], MidpointRounding.AwayFromZero) : Math.Round(a[0], MidpointRounding.AwayFromZero));
			RegisterFunction("sqrt", a => Math.Sqrt(a[0]));
			RegisterFunction("pow", a => Math.Pow(a[0], a[1]));
			RegisterFunction("exp", a => Math.Exp(a[0]));
			RegisterFunction("log", a => a.Length > 1 ? Math.Log(a[0], a[1]) : Math.Log(a[0]));
			RegisterFunction("log10", a => Math.Log10(a[0]));
			// clamp(value, low, high): clamp(5, 0, 3) is max(0, min(3, 5)) = 3.
			RegisterFunction("clamp", a => Math.Max(a[1], Math.Min(a[2], a[0])));
			RegisterFunction("sign", a => Math.Sign(a[0]));
			// Unlike the ?: operator, if() evaluates both branches before choosing, because Call
			// evaluates every argument first.
			RegisterFunction("if", a => a[0] != 0 ? a[1] : a[2]);
		}

		public void AddGlobalVariableContext(IRawhideEquationContext context)
		{
			// Null and duplicate contexts are ignored, so each context is searched only once.
			if (context != null && !_globalContexts.Contains(context))
				_globalContexts.Add(context);
		}

		public void RemoveGlobalVariableContext(IRawhideEquationContext context)
		{
			_globalContexts.Remove(context);
		}

		public double Evaluate(IRawhideEquationContext context = null)
		{
			// A null context means names resolve only in the global contexts.
			CompileIfNeeded();
			return _root.Evaluate(this, context);
		}

		private double ResolveVariable(IRawhideEquationContext context, string identifier)
		{
			// The per-call context shadows the globals: if both list 'level', the caller's value
			// is used. When no context lists the name, KeyNotFoundException is thrown.
			if (context != null && context.variableIdentifiers.Contains(identifier))
				return context.Resolve(identifier);
			foreach (IRawhideEquationContext global in _globalContexts)
			{
				if (global.variableIdentifiers.Contains(identifier))
					return global.Resolve(identifier);
			}
			throw new KeyNotFoundException("Unknown variable '" + identifier + "' in equation '" + _equation + "'");
		}

		private double ResolveObjectVariable(IRawhideEquationContext context, string objectIdentifier, string variableIdentifier)
		{
			// Only the object name decides which context answers; the variable name is passed to
			// that context's Resolve without being checked.
			if (context != null && context.objectIdentifiers.Contains(objectIdentifier))
				return context.Resolve(objectIdentifier, variableIdentifier);
			foreach (IRawhideEquationContext global in _globalContexts)
			{
				if (global.objectIdentifiers.Contains(objectIdentifier))
					return global.Resolve(objectIdentifier, variableIdentifier);
			}
			throw new KeyNotFoundException("Unknown object '" + objectIdentifier + "' in equation '" + _equation + "'");
		}

		private double CallFunction(string functionName, double[] arguments)
		{
			Func<double[], double> function;
			// On a miss the common set is registered and the name is looked up once more, so
			// common functions work without an explicit registration. That registration replaces
			// any function registered earlier under one of the common names.
			if (!_functions.TryGetValue(functionName, out function))
			{
				RegisterCommonFunctions();
				if (!_functions.TryGetValue(functionName, out function))
					throw new KeyNotFoundException("Unknown function '" + functionName + "' in equation '" + _equation + "'");
			}
			return function(arguments);
		}

		public override string ToString()
		{
			return _equation;
		}

		#region Syntax tree

		/// <summary>
		/// Nodes evaluate recursively and pass the equation down, so leaves can reach its resolvers
		/// and function table.
		/// </summary>
		private abstract class Node
		{
			public abstract double Evaluate(RawhideEquation equation, IRawhideEquationContext context);
		}

		private class Constant : Node
		{
			private readonly double _value;
			public Constant(double value) { _value = value; }
			public override double Evaluate(RawhideEquation equation, IRawhideEquationContext context) { return _value; }
		}

		private class Variable : Node
		{
			private readonly string _name;
			public Variable(string name) { _name = name; }
			public override double Evaluate(RawhideEquation equation, IRawhideEquationContext context) { return equation.ResolveVariable(context, _name); }
		}

		private class ObjectVariable : Node
		{
			private readonly string _objectName;
			private readonly string _variableName;
			public ObjectVariable(string objectName, string variableName) { _objectName = objectName; _variableName = variableName; }
			public override double Evaluate(RawhideEquation equation, IRawhideEquationContext context) { return equation.ResolveObjectVariable(context, _objectName, _variableName); }
		}

		private class Call : Node
		{
			private readonly string _name;
			private readonly List<Node> _arguments;
			public Call(string name, List<Node> arguments) { _name = name; _arguments = arguments; }
			public override double Evaluate(RawhideEquation equation, IRawhideEquationContext context)
			{
				// All arguments are evaluated, left to right, before the function is called.
				return equation.CallFunction(_name, _arguments.Select(argument => argument.Evaluate(equation, context)).ToArray());
			}
		}

		private class Unary : Node
		{
			private readonly char _op;
			private readonly Node _operand;
			public Unary(char op, Node operand) { _op = op; _operand = operand; }
			public override double Evaluate(RawhideEquation equation, IRawhideEquationContext context)
			{
				double value = _operand.Evaluate(equation, context);
				// '-' negates the value and '!' maps 0 to 1 and any non-zero value to 0; any other
				// operator passes the value through unchanged.
				return _op == '-' ? -value : (_op == '!' ? (value == 0 ? 1 : 0) : value);
			}
		}

		private class Conditional : Node
		{
			private readonly Node _condition, _whenTrue, _whenFalse;
			public Conditional(Node condition, Node whenTrue, Node whenFalse) { _condition = condition; _whenTrue = whenTrue; _whenFalse = whenFalse; }
			public override double Evaluate(RawhideEquation equation, IRawhideEquationContext context)
			{
				// Only the chosen branch is evaluated, so a branch that would throw, such as one
				// naming an unknown variable, is harmless when it isn't chosen.
				return _condition.Evaluate(equation, context) != 0 ? _whenTrue.Evaluate(equation, context) : _whenFalse.Evaluate(equation, context);
			}
		}

		private class Binary : Node
		{
			private readonly string _op;
			private readonly Node _left, _right;
			public Binary(string op, Node left, Node right) { _op = op; _left = left; _right = right; }
			public override double Evaluate(RawhideEquation equation, IRawhideEquationContext context)
			{
				double left = _left.Evaluate(equation, context);
				// && and || short-circuit: the right side is evaluated only when it can change the
				// result, and the outcome is always 1 or 0, never an operand.
				if (_op == "&&") return left != 0 && _right.Evaluate(equation, context) != 0 ? 1 : 0;
				if (_op == "||") return left != 0 || _right.Evaluate(equation, context) != 0 ? 1 : 0;
				double right = _right.Evaluate(equation, context);
				switch (_op)
				{
					case "+": return left + right;
					case "-": return left - right;
					case "*": return left * right;
					// This is double arithmetic, so dividing by zero gives infinity or NaN rather
					// than throwing.
					case "/": return left / right;
					// The result takes the sign of the left operand: -7 % 3 is -1.
					case "%": return left % right;
					case "^": return Math.Pow(left, right);
					case "<": return left < right ? 1 : 0;
					case ">": return left > right ? 1 : 0;
					case "<=": return left <= right ? 1 : 0;
					case ">=": return left >= right ? 1 : 0;
					case "==": return left == right ? 1 : 0;
					case "!=": return left != right ? 1 : 0;
				}
				throw new InvalidOperationException("Unknown operator " + _op);
			}
		}

		#endregion

		#region Parser

		/// <summary>
		/// One method per precedence level, from loosest (?:) to tightest (primary). Each level
		/// calls the next tighter level for its operands while _position walks the text.
		/// </summary>
		private class Parser
		{
			private readonly string _text;
			private readonly RawhideEquation _owner;
			private int _position;

			public Parser(string text, RawhideEquation owner)
			{
				_text = text;
				_owner = owner;
			}

			public Node ParseAll()
			{
				Node node = ParseConditional();
				SkipSpaces();
				// Rejects trailing text: '1 2' stops after 1 and fails here on '2'.
				if (_position < _text.Length)
					throw Error("Unexpected '" + _text[_position] + "'");
				return node;
			}

			private Exception Error(string message)
			{
				return new FormatException(message + " at " + _position + " in equation '" + _text + "'");
			}

			private void SkipSpaces()
			{
				while (_position < _text.Length && char.IsWhiteSpace(_text[_position]))
					_position++;
			}

			private bool Accept(string token)
			{
				SkipSpaces();
				// Ordinal match of the token at the current position. Because it matches prefixes,
				// a longer operator must be tried before any operator that begins it.
				if (string.CompareOrdinal(_text, _position, token, 0, token.Length) == 0)
				{
					_position += token.Length;
					return true;
				}
				return false;
			}

			private void Expect(string token)
			{
				if (!Accept(token))
					throw Error("Expected '" + token + "'");
			}

			private Node ParseConditional()
			{
				Node condition = ParseOr();
				// Right-associative: 'a ? b : c ? d : e' parses as a ? b : (c ? d : e), and either
				// branch may itself be a full conditional.
				if (Accept("?"))
				{
					Node whenTrue = ParseConditional();
					Expect(":");
					Node whenFalse = ParseConditional();
					return new Conditional(condition, whenTrue, whenFalse);
				}
				return condition;
			}

			private Node ParseOr()
			{
				Node node = ParseAnd();
				// Left-associative chain; || binds looser than &&, so 'a || b && c' parses as a ||
				// (b && c).
				while (Accept("||"))
					node = new Binary("||", node, ParseAnd());
				return node;
			}

			private Node ParseAnd()
			{
				Node node = ParseComparison();
				while (Accept("&&"))
					node = new Binary("&&", node, ParseComparison());
				return node;
			}

			private Node ParseComparison()
			{
				Node node = ParseAdditive();
				while (true)
				{
					string op = null;
					// Two-character operators are tried first so '<=' isn't read as '<' followed
					// by '='. Comparisons chain left to right: '1 < 2 < 3' is (1 < 2) < 3, which
					// is 1 < 3 = 1.
					foreach (string candidate in new[] { "<=", ">=", "==", "!=", "<", ">" })
					{
						if (Accept(candidate)) { op = candidate; break; }
					}
					if (op == null)
						return node;
					node = new Binary(op, node, ParseAdditive());
				}
			}

			private Node ParseAdditive()
			{
				Node node = ParseMultiplicative();
				while (true)
				{
					// Left-associative: '8 - 3 - 2' is (8 - 3) - 2 = 3.
					if (Accept("+")) node = new Binary("+", node, ParseMultiplicative());
					else if (Accept("-")) node = new Binary("-", node, ParseMultiplicative());
					else return node;
				}
			}

			private Node ParseMultiplicative()
			{
				Node node = ParseUnary();
				while (true)
				{
					if (Accept("*")) node = new Binary("*", node, ParseUnary());
					else if (Accept("/")) node = new Binary("/", node, ParseUnary());
					else if (Accept("%")) node = new Binary("%", node, ParseUnary());
					else return node;
				}
			}

			private Node ParseUnary()
			{
				// Unary binds looser than ^, so '-2 ^ 2' is -(2 ^ 2) = -4.
				if (Accept("-")) return new Unary('-', ParseUnary());
				if (Accept("+")) return ParseUnary();
				if (Accept("!")) return new Unary('!', ParseUnary());
				return ParsePower();
			}

			private Node ParsePower()
			{
				Node node = ParsePrimary();
				// The exponent is parsed as a unary, which makes ^ right-associative and allows a
				// signed exponent: '2 ^ 3 ^ 2' is 2 ^ 9 = 512, and '2 ^ -1' is 0.5.
				if (Accept("^"))
					return new Binary("^", node, ParseUnary());
				return node;
			}

			private Node ParsePrimary()
			{
				SkipSpaces();
				if (_position >= _text.Length)
					throw Error("Unexpected end");
				char c = _text[_position];
				if (c == '(')
				{
					_position++;
					Node inner = ParseConditional();
					Expect(")");
					return inner;
				}
				// Digits and dots are taken greedily, so a run such as '1.2.3' reaches
				// double.Parse and throws FormatException.
				if (char.IsDigit(c) || c == '.')
				{
					int start = _position;
					while (_position < _text.Length && (char.IsDigit(_text[_position]) || _text[_position] == '.'))
						_position++;
					// An exponent is taken only when digits follow the 'e' and its optional sign.
					// Otherwise the position is restored, so in '2e' the 'e' is left for the next
					// token.
					if (_position < _text.Length && (_text[_position] == 'e' || _text[_position] == 'E'))
					{
						int save = _position;
						_position++;
						if (_position < _text.Length && (_text[_position] == '+' || _text[_position] == '-'))
							_position++;
						if (_position < _text.Length && char.IsDigit(_text[_position]))
						{
							while (_position < _text.Length && char.IsDigit(_text[_position]))
								_position++;
						}
						else
						{
							_position = save;
						}
					}
					// Parsed with the invariant culture, so '1.5' means one and a half whatever
					// the device locale.
					return new Constant(double.Parse(_text.Substring(start, _position - start), NumberStyles.Float, CultureInfo.InvariantCulture));
				}
				if (char.IsLetter(c) || c == '_')
				{
					string identifier = ReadIdentifier();
					// A name followed by '(' is a call, and the name is lower-cased, so 'MAX(1,
					// 2)' calls max. Empty parentheses give an empty argument array.
					if (Accept("("))
					{
						List<Node> arguments = new List<Node>();
						if (!Accept(")"))
						{
							do { arguments.Add(ParseConditional()); } while (Accept(","));
							Expect(")");
						}
						return new Call(identifier.ToLowerInvariant(), arguments);
					}
					// A '.' followed by a letter or underscore makes an object variable such as
					// 'business.level'. Only the object name is recorded as a reference.
					if (_position < _text.Length && _text[_position] == '.' && _position + 1 < _text.Length && (char.IsLetter(_text[_position + 1]) || _text[_position + 1] == '_'))
					{
						_position++;
						string variableName = ReadIdentifier();
						if (!_owner._objectReferences.Contains(identifier))
							_owner._objectReferences.Add(identifier);
						return new ObjectVariable(identifier, variableName);
					}
					// A plain name, recorded once in the owner's variable references.
					if (!_owner._variableReferences.Contains(identifier))
						_owner._variableReferences.Add(identifier);
					return new Variable(identifier);
				}
				throw Error("Unexpected '" + c + "'");
			}

			private string ReadIdentifier()
			{
				int start = _position;
				// The caller has already checked the first character is a letter or underscore;
				// from there letters, digits and underscores are taken, stopping at '.'.
				while (_position < _text.Length && (char.IsLetterOrDigit(_text[_position]) || _text[_position] == '_'))
					_position++;
				return _text.Substring(start, _position - start);
			}
		}

		#endregion
	}
}
