/*
 * Shows a formatted amount in a dialog whose OK and close buttons both simply close it.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaVex;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class GoalDialog : DialogBase
{
    [SerializeField]
    private Button _okButton;
    [SerializeField]
    private Button _closeButton;

    [SerializeField]
    private Text _amountText;  

    public void Show(double amount)
    {        
        _amountText.text = FormattingUtilities.GetFormattedNumber(amount, true, true, 2, true, false);
        // Neither button does anything with the amount; both only call Close.
        _closeButton.onClick.AddListener(Close);
        _okButton.onClick.AddListener(Close);

    }	
	
}
