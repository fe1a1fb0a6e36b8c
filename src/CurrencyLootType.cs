/*
 * Currency loot pays an amount into the currency chosen by the serialized _currency and uses the
 * ranked sprites of SpriteRankLootType for display.
 */
using UnityEngine;

public class CurrencyLootType : SpriteRankLootType {

    [SerializeField]
    private UserData.Currency _currency;

    public override void Give(object amountOrData) {

        // The value must be a boxed double; unboxing any other type throws.
        double amount = (double)amountOrData;

        // Only Cash, Liquor and HashCoins are handled; any other currency value gives nothing.
        switch (_currency) {
            case UserData.Currency.Cash:
                UserData.current.AddCurrency(UserData.Currency.Cash, amount);
                break;
            case UserData.Currency.Liquor:
                UserData.current.AddCurrency(UserData.Currency.Liquor, amount);
                break;
            case UserData.Currency.HashCoins:
                UserData.current.AddCurrency(UserData.Currency.HashCoins, amount);
                break;
        }
    }

    public override void RemoveOffset(object amountOrData, int groupId) {

        double amount = (double)amountOrData;

        // Unlike Give, this passes _currency straight through together with the caller's groupId.
        UserData.current.AddCurrencyOffset(_currency, amount, groupId);
    }
    public override AudioClip GetCollectedSound() {
        // Any currency other than the three listed gets no sound.
        switch (_currency) {

            case UserData.Currency.Cash:
                return DataManager.instance.audioConfigurationData.cashHittingWallet.asset;

            case UserData.Currency.Liquor:
                return DataManager.instance.audioConfigurationData.liquorHittingWallet.asset;

            case UserData.Currency.HashCoins:
                return DataManager.instance.audioConfigurationData.hashCoinsHittingWallet.asset;

            default:
                return null;
        }
    }

    public override double lootFactor {
        get {

            // Both branches return 1, so every currency uses a factor of 1.
            switch (_currency) {

                case UserData.Currency.Cash:
                    return 1f;

                default:
                    return 1f;
            }
        }
    }
}
