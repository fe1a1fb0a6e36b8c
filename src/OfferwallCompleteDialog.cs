/*
 * Fills the offerwall completion message from incoming credits; only valid hashcoin credits whose
 * source is "trialPay" change the title and content.
 */
using SoltaVex;
using TMPro;
using UnityEngine;

public class OfferwallCompleteDialog : BaseCreditDialog
{
    [SerializeField]
    TextMeshProUGUI _titleText;

    [SerializeField]
    TextMeshProUGUI _contentText;

    public override void Show(System.Collections.Generic.IEnumerable<Credit> credits, string message)
    {
        // When several credits match, each one overwrites the text, so the last one is shown.
        foreach (var c in credits)
        {
            if (c.isValid && c.source == "trialPay")
            {
                HashCoinsCredit hashcoin = c as HashCoinsCredit;
                if (hashcoin != null)
                {
                    _titleText.text = (string)((UILocalizationSettings)DataManager.instance.uiLocalizationSettings).offerwallCompleteDialogTitle;
                    string format = (string)((UILocalizationSettings)DataManager.instance.uiLocalizationSettings).offerwallCompleteDialogContentFormat;
                    string hashcoinName = string.Empty;
                    // Amounts above 1 use the plural name and anything else uses the singular; for
                    // example, 5 gives the plural and 1 the singular. The format receives the
                    // amount, then the name.
                    if (hashcoin.amount > 1)
                    {
                        hashcoinName = (string)((UILocalizationSettings)DataManager.instance.uiLocalizationSettings).hashcoinsName;
                    }
                    else
                    {
                        hashcoinName = (string)((UILocalizationSettings)DataManager.instance.uiLocalizationSettings).hashcoinsNameSingular;
                    }
                    _contentText.text = string.Format(format, hashcoin.amount, hashcoinName);
                }
            }
        }
    }
}
