// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: the scene's input hub. Holds the selected object and
// the drag threshold; input reaches the UI through the components' own calls (Button.onClick.Invoke, handlers).
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		static EventSystem _current;

		public static EventSystem current
		{
			get => _current != null ? _current : (_current = FindObjectOfType<EventSystem>());
			set => _current = value;
		}

		public int pixelDragThreshold { get; set; } = 10;

		public GameObject currentSelectedGameObject { get; private set; }


		protected override void OnEnable()
		{
			if (_current == null) _current = this;
		}

		protected override void OnDisable()
		{
			if (_current == this) _current = null;
		}
	}
}
