/*
 * Shows an info dialog for shards: Setup keeps the given shard data, then fills the icon, title
 * and description from shared art configuration and localization settings, so every shard shows
 * the same content.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class ShardInfoDialog : DialogBase
{
    [SerializeField] private Image _shardIcon;
    [SerializeField] private TextMeshProUGUI _titleField;
    [SerializeField] private TextMeshProUGUI _descriptionField;

    [NonSerialized] private ShardData _shardData;
    
    public void Setup(ShardData shardData)
    {
        _shardData = shardData;

        _shardIcon.sprite = DataManager.instance.coreConfigurationData.artConfigurationData.shardsIcon;
        _titleField.text = UILocalizationSettings.main.currencyShards;
        _descriptionField.text = UILocalizationSettings.main.shardInfoDialogDescription;
    }
}
