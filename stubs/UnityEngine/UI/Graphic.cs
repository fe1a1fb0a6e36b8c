// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: a UI element's color and material (the
// default UI material when none is set). Nothing is drawn; the state is held for the code to read back.
using System;
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		static Material _defaultGraphicMaterial;

		[SerializeField] protected Color m_Color = Color.white;
		[SerializeField] protected Material m_Material;
		[NonSerialized] bool _materialDirty = true;
		[NonSerialized] Material _materialForRendering;
		[NonSerialized] Coroutine _crossFade;

		public static Material defaultGraphicMaterial =>
			_defaultGraphicMaterial != null ? _defaultGraphicMaterial : (_defaultGraphicMaterial = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" });

		public virtual Material defaultMaterial => defaultGraphicMaterial;

		public virtual Color color
		{
			get => m_Color;
			set => m_Color = value;
		}

		public virtual Material material
		{
			get => m_Material != null ? m_Material : defaultMaterial;
			set
			{
				if (m_Material == value) return;
				m_Material = value;
				SetMaterialDirty();
			}
		}

		// the material after the modifiers (GetModifiedMaterial), rebuilt when marked dirty
		public virtual Material materialForRendering
		{
			get
			{
				if (_materialDirty || _materialForRendering == null)
				{
					_materialForRendering = GetModifiedMaterial(material);
					_materialDirty = false;
				}
				return _materialForRendering;
			}
		}

		public RectTransform rectTransform => transform as RectTransform;

		// the alpha a CrossFadeAlpha leaves on the element's renderer
		public float canvasRendererAlpha { get; private set; } = 1f;

		public virtual void SetMaterialDirty() => _materialDirty = true;

		public virtual Material GetModifiedMaterial(Material baseMaterial) => baseMaterial;

		public virtual void SetNativeSize() { }

		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			if (_crossFade != null) StopCoroutine(_crossFade);
			_crossFade = null;
			if (duration <= 0f || !isActiveAndEnabled) canvasRendererAlpha = alpha;
			else _crossFade = StartCoroutine(Fade(alpha, duration, ignoreTimeScale));
		}

		IEnumerator Fade(float alpha, float duration, bool ignoreTimeScale)
		{
			float from = canvasRendererAlpha, t = 0f;
			while (t < duration)
			{
				t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
				canvasRendererAlpha = Mathf.Lerp(from, alpha, Mathf.Clamp01(t / duration));
				yield return null;
			}
			_crossFade = null;
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}
