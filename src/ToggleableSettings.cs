/*
 * Serializable settings that hold a value and a behaviour for combining it with an input. Override
 * returns the stored value, Additive adds it and Multiplicative multiplies it, and an optional
 * flip negates the stored value first. The float, Vector2, Vector3 and Quaternion variants each
 * implement Evaluate: vectors multiply per component, and quaternions work on Euler angles. The
 * enabled flag is only stored, and ToggleableSettingAttribute has no members.
 */
using System;

using UnityEngine;

public class ToggleableSettingAttribute : PropertyAttribute
{
}

[Serializable]
public abstract class ToggleableSetting<T>
{
	/// <summary>
	/// Evaluate never reads this flag, so callers decide whether to apply the setting.
	/// </summary>
	[SerializeField] protected bool _enabled;
	[SerializeField] protected ToggleableSettingBehaviour _behaviour;
	[SerializeField] protected T _value;

	public abstract T Evaluate(T inputValue, bool flip = false);

	/// <summary>
	/// Leaves _behaviour at the enum's default value and _value at default(T).
	/// </summary>
	public ToggleableSetting()
	{
	}

	public ToggleableSetting(ToggleableSettingBehaviour initialBehaviour)
	{
		_behaviour = initialBehaviour;
	}

	public bool enabled
	{
		get { return _enabled; }
		set { _enabled = value; }
	}

	public ToggleableSettingBehaviour behaviour
	{
		get { return _behaviour; }
	}

	public T value
	{
		get { return _value; }
		set { _value = value; }
	}
}

[Serializable]
public class ToggleableFloat : ToggleableSetting<float>
{
	public ToggleableFloat()
		:base()
	{
	}

	public ToggleableFloat(ToggleableSettingBehaviour initialBehaviour)
		:base(initialBehaviour)
	{
	}

	/// <summary>
	/// This constructor leaves the behaviour at the enum's default value.
	/// </summary>
	public ToggleableFloat(float initialValue)
	{
		_value = initialValue;
	}

	public ToggleableFloat(ToggleableSettingBehaviour initialBehaviour, float initialValue)
		:base(initialBehaviour)
	{
		_value = initialValue;
	}

	public override float Evaluate(float inputValue, bool flip = false)
	{
		// For example, with a value of 2 and an input of 5, Override gives 2, Additive 7 and
		// Multiplicative 10. With flip the results are -2, 3 and -10.
		float effectiveValue = flip ? -_value : _value;

		switch(behaviour)
		{
			case ToggleableSettingBehaviour.Override:
				return effectiveValue;
			case ToggleableSettingBehaviour.Additive:
				return inputValue + effectiveValue;
			case ToggleableSettingBehaviour.Multiplicative:
				return inputValue * effectiveValue;
			default:
				// Any behaviour outside the three handled cases throws.
				throw new NotImplementedException(GetType() + " does not know how to handle behaviour: " + behaviour);
		}
	}
}

[Serializable]
public class ToggleableVector2 : ToggleableSetting<Vector2>
{
	public ToggleableVector2()
		:base()
	{
	}

	public ToggleableVector2(ToggleableSettingBehaviour initialBehaviour)
		:base(initialBehaviour)
	{
	}

	public ToggleableVector2(Vector2 initialValue)
	{
		_value = initialValue;
	}

	public ToggleableVector2(ToggleableSettingBehaviour initialBehaviour, Vector2 initialValue)
		:base(initialBehaviour)
	{
		_value = initialValue;
	}

	public override Vector2 Evaluate(Vector2 inputValue, bool flip = false)
	{
		Vector2 effectiveValue = flip ? -_value : _value;

		switch(behaviour)
		{
			case ToggleableSettingBehaviour.Override:
				return effectiveValue;
			case ToggleableSettingBehaviour.Additive:
				return inputValue + effectiveValue;
			case ToggleableSettingBehaviour.Multiplicative:
				// Scale multiplies per component, and inputValue is a copy of the struct, so the
				// caller's vector is not changed.
				inputValue.Scale(effectiveValue);
				return inputValue;
			default:
				throw new NotImplementedException(GetType() + " does not know how to handle behaviour: " + behaviour);
		}
	}
}

[Serializable]
public class ToggleableVector3 : ToggleableSetting<Vector3>
{
	public ToggleableVector3()
	:base()
	{
	}

	public ToggleableVector3(ToggleableSettingBehaviour initialBehaviour)
		:base(initialBehaviour)
	{
	}

	public ToggleableVector3(Vector3 initialValue)
	{
		_value = initialValue;
	}

	public ToggleableVector3(ToggleableSettingBehaviour initialBehaviour, Vector3 initialValue)
		:base(initialBehaviour)
	{
		_value = initialValue;
	}

	public override Vector3 Evaluate(Vector3 inputValue, bool flip = false)
	{
		Vector3 effectiveValue = flip ? -_value : _value;

		switch(behaviour)
		{
			case ToggleableSettingBehaviour.Override:
				return effectiveValue;
			case ToggleableSettingBehaviour.Additive:
				return inputValue + effectiveValue;
			case ToggleableSettingBehaviour.Multiplicative:
				// Per-component product: for example, (1,2,3) scaled by (2,0,-1) gives (2,0,-3).
				inputValue.Scale(effectiveValue);
				return inputValue;
			default:
				throw new NotImplementedException(GetType() + " does not know how to handle behaviour: " + behaviour);
		}
	}
}

[Serializable]
public class ToggleableQuaternion : ToggleableSetting<Quaternion>
{
	public ToggleableQuaternion()
		:base()
	{
	}

	public ToggleableQuaternion(ToggleableSettingBehaviour initialBehaviour)
		:base(initialBehaviour)
	{
	}

	public ToggleableQuaternion(Quaternion initialValue)
	{
		_value = initialValue;
	}

	public ToggleableQuaternion(ToggleableSettingBehaviour initialBehaviour, Quaternion initialValue)
		:base(initialBehaviour)
	{
		_value = initialValue;
	}

	public override Quaternion Evaluate(Quaternion inputValue, bool flip = false)
	{
		// flip negates the stored angles for every behaviour.
		Vector3 effectiveValue = flip ? -_value.eulerAngles : _value.eulerAngles;

		// Every result is built from identity by setting Euler angles, so only the rotation
		// described by the combined angles is returned.
		Quaternion resultValue = Quaternion.identity;

		switch(behaviour)
		{
			case ToggleableSettingBehaviour.Override:
				resultValue.eulerAngles = effectiveValue;
				return resultValue;
			case ToggleableSettingBehaviour.Additive:
				// Euler angles are summed, so a yaw of 30 plus 45 gives a 75-degree rotation about
				// Y.
				resultValue.eulerAngles = inputValue.eulerAngles + effectiveValue;
				return resultValue;
			case ToggleableSettingBehaviour.Multiplicative:
				Vector3 scaledAngles = inputValue.eulerAngles;
				// Each Euler angle is scaled separately. eulerAngles reports degrees from 0 to
				// 360, so an input of -10 degrees is read as 350 before scaling.
				scaledAngles.Scale(effectiveValue);
				resultValue.eulerAngles = scaledAngles;
				return resultValue;
			default:
				throw new NotImplementedException(GetType() + " does not know how to handle behaviour: " + behaviour);
		}
	}
}
