// Stand-in for TextMesh Pro (namespace TMPro): TMP_Text / TextMeshProUGUI hold their text, font, size, style and
// materials; nothing is drawn. Preferred sizes come from a plain metric (a glyph is half the font size wide, a
// line 1.2 times the font size high), since no font is rasterised.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	[Flags]
	public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }

	public abstract class TMP_Asset : ScriptableObject
	{
		public Material material;
	}

	public class TMP_FontAsset : TMP_Asset { }

	public abstract class TMP_Text : MaskableGraphic
	{
		const float GlyphWidth = 0.5f, LineHeight = 1.2f;
		static Material _defaultFontMaterial;

		[SerializeField] protected string m_text = "";
		[SerializeField] protected TMP_FontAsset m_fontAsset;
		[SerializeField] protected Material m_sharedMaterial;
		[SerializeField] protected float m_fontSize = 36f;
		[SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
		[SerializeField] protected bool m_enableWordWrapping = true;  // wrapping at the rect's width when preferred sizes are measured
		[NonSerialized] Material _fontMaterialInstance;

		public virtual string text
		{
			get => m_text;
			set => m_text = value ?? "";
		}

		public void SetText(string sourceText) => text = sourceText;

		public TMP_FontAsset font
		{
			get => m_fontAsset;
			set
			{
				m_fontAsset = value;
				if (value != null && value.material != null) { m_sharedMaterial = value.material; _fontMaterialInstance = null; }
			}
		}

		public float fontSize { get => m_fontSize; set => m_fontSize = value; }
		public FontStyles fontStyle { get => m_fontStyle; set => m_fontStyle = value; }
		public bool autoSizeTextContainer { get; set; }

		static Material defaultFontMaterial =>
			_defaultFontMaterial != null ? _defaultFontMaterial : (_defaultFontMaterial = new Material(Shader.Find("TextMeshPro/Mobile/Distance Field")) { name = "Default Font Material" });

		// the material shared by every text of the font
		public Material fontSharedMaterial
		{
			get => m_sharedMaterial != null ? m_sharedMaterial : (m_fontAsset != null && m_fontAsset.material != null ? m_fontAsset.material : defaultFontMaterial);
			set { m_sharedMaterial = value; _fontMaterialInstance = null; }
		}

		// this text's own copy of the font material, made on first read
		public Material fontMaterial
		{
			get => _fontMaterialInstance != null ? _fontMaterialInstance : (_fontMaterialInstance = new Material(fontSharedMaterial));
			set => _fontMaterialInstance = value;
		}

		public override Material material { get => fontMaterial; set => fontMaterial = value; }

		// nothing is meshed; the text's state is already current
		public void ForceMeshUpdate() { }

		public Vector2 GetPreferredValues() => GetPreferredValues(m_text);

		public Vector2 GetPreferredValues(string text)
		{
			RectTransform rt = rectTransform;
			float width = rt != null && m_enableWordWrapping ? rt.rect.width : 0f;
			float glyph = m_fontSize * GlyphWidth, widest = 0f;
			int lines = 0;
			foreach (string line in (text ?? "").Replace("\r", "").Split('\n'))
			{
				float w = line.Length * glyph;
				widest = Mathf.Max(widest, w);
				lines += width > 0f && w > width ? Mathf.CeilToInt(w / width) : 1;
			}
			return new Vector2(widest, lines * m_fontSize * LineHeight);
		}
	}

	public class TextMeshProUGUI : TMP_Text { }
}
