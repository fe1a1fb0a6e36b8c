/*
 * Simulates opening a crate: it logs the reason to the report, grants any generated cash, then
 * generates and grants a reward for each weighted content entry, and finally counts the crate as
 * opened. Each reward is handled by its content type, and a reward whose type matches no branch is
 * generated but never granted.
 */
using UnityEngine;
using System.Collections.Generic;
using SoltaVex.Simulator;

public class SimulatedCrate
{

    public static void SimulateCrateOpened(CrateData data, string reasonForCrateReward)
    {
        SoltaVex.Simulator.ReportBuilder.instance.AddEntry("CRATE opened from: " + reasonForCrateReward);

        double cash = data.GenerateCashReward();
        // Cash at or below zero is skipped, so a zero cash roll adds nothing.
        if (cash > 0.0)
        {
            UserData.current.AddCurrency(UserData.Currency.Cash, cash, false);
        }
        List<CrateItemDataBase> crateContents = data.GetCrateWeightedContents();
        for (int i = 0; i < crateContents.Count; ++i)
        {
            CrateItemDataBase itemData = crateContents[i];
            // The type and quantity come from the generated reward, not from the weighted entry.
            CrateItemDataBase rewardItem = itemData.GenerateReward();
            CrateContentType contentType = rewardItem.GetCrateContentType();
            double quantity = rewardItem.GetRewardItemQuantity();
            if (contentType == CrateContentType.Character)
            {
                rewardItem.RewardPlayer(quantity, reasonForCrateReward, data.name);
                Character character = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, (rewardItem as CharacterCrateItemData).characterData);
                
            }
            else if (contentType == CrateContentType.Card)
            {
                // A card's asset is looked up as both a character and a business, and the player
                // is rewarded only if one of them gives a non-empty display name.
                Character character = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, (rewardItem as CardCrateItemData).asset);
                Business business    = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, (rewardItem as CardCrateItemData).asset);

                string name = string.Empty;
                if (character != null)
                {
                    name = character.GetDisplayName();
                }
                else if (business != null)
                {
                    name = business.GetDisplayName();
                }
                if (!string.IsNullOrEmpty(name))
                {
                    rewardItem.RewardPlayer(quantity, reasonForCrateReward, data.name);
                }
                else
                {
                    //Legacy crates that reward "CurrentlyEquipped" cards (used to exist, no longer)
                }
            }
            else if (contentType == CrateContentType.Cash && quantity > 0)
            {
                double startingQuantity = UserData.current.cash;
                rewardItem.RewardPlayer(quantity, reasonForCrateReward, data.name);
            }
            else if(contentType == CrateContentType.Liquors)
            {
                double startingQuantity = UserData.current.liquors;
                rewardItem.RewardPlayer(quantity, reasonForCrateReward, data.name);               
            }
            else if(contentType == CrateContentType.HashCoins)
            {
                double startingQuantity = UserData.current.hashCoins;
                rewardItem.RewardPlayer(quantity, reasonForCrateReward, data.name);               
            }
        }

        //Add to total number of crates opened
        UserData.current.AddCrate(data.crateType);
    }

}
