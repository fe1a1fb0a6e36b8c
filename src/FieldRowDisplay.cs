/*
 * Renders one name/value row. Even indexes get the even colour and odd ones the odd colour, so
 * rows 0 and 2 match and rows 1 and 3 match.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class FieldRowDisplay : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI _fieldText;
	[SerializeField] private TextMeshProUGUI _valueText;
	[SerializeField] private Image background;

	[SerializeField] private Color _evenColor;
	[SerializeField] private Color _oddColor;

    public void Render(string input, string value, int index)
	{
		background.color = (index % 2 == 0) ? _evenColor : _oddColor;

		_fieldText.text = input;
		_valueText.text = value;
    }
}
