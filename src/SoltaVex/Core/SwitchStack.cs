using System;
using System.Collections.Generic;

namespace SoltaVex.Core {

	/// <summary>
	/// A switch held on by any number of requesters: it is On while at least one requester has
	/// switched it on and not yet off again, and Off when none has. onSwitch reports each change
	/// between the two with the new On value. A requester switching on twice holds it once, unless
	/// the stack counts repeated requests, in which case it must switch off as often.
	/// </summary>
	public class SwitchStack {

		private readonly Dictionary<object, int> _holds = new Dictionary<object, int>();
		private readonly bool _countRepeatedRequests;

		public event Action<SwitchStack, bool> onSwitch;

		public SwitchStack(bool countRepeatedRequests = false) {
			_countRepeatedRequests = countRepeatedRequests;
		}

		public bool On {
			get { return _holds.Count > 0; }
		}

		public bool Off {
			get { return _holds.Count == 0; }
		}

		public void SwitchOn(object requester) {
			bool wasOn = On;
			int count;
			_holds.TryGetValue(requester, out count);
			_holds[requester] = _countRepeatedRequests ? count + 1 : 1;
			NotifyIfSwitched(wasOn);
		}

		public void SwitchOff(object requester) {
			bool wasOn = On;
			int count;
			if (_holds.TryGetValue(requester, out count)) {
				if (count > 1) {
					_holds[requester] = count - 1;
				} else {
					_holds.Remove(requester);
				}
			}
			NotifyIfSwitched(wasOn);
		}

		private void NotifyIfSwitched(bool wasOn) {
			if (wasOn != On && onSwitch != null) {
				onSwitch(this, On);
			}
		}
	}
}
