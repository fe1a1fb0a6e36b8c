/*
 * Captures a snapshot of the player's account as a "seasonSummary" analytics event. The
 * constructor clamps the hash coin and liquor balances to non-negative ints. It encodes levels and
 * owned card counts as "name,value" pairs joined by "|", building one string from purchased
 * businesses and one from all characters for each measure. AddEventData later copies the six
 * stored values into the table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

public class SeasonSummaryEvent : TPBMentorEvent
{
    private int    _hashcoinsBalance;
    private int    _liquorBalance;
    private string _businessLevels;
    private string _characterLevels;
    private string _businessCards;
    private string _characterCards;

    private const int BUSINESSES_SIZE = 500;
    private const int CHARACTERS_SIZE = 2000;

    public SeasonSummaryEvent(UserData userData)
        : base("seasonSummary")
    {
        // get all purchased businesses
        var businesses = new List<Business>(userData.businesses).FindAll(business => business.purchased);

        // get all characters
        var characters = new List<Character>(userData.characters);

        // A balance of -3.7 rounds to -4 and then clamps to 0, while a balance of 5e10 becomes
        // Int32.MaxValue.
        _hashcoinsBalance = ClampToNonNegativeInt32(userData.hashCoins);
        _liquorBalance = ClampToNonNegativeInt32(userData.liquors);
        // Business strings use a limit of 500 and character strings use 2000.
        _businessLevels = FormatString(GetStringData<Business>(businesses, GetBusinessLevelData), BUSINESSES_SIZE);
        _characterLevels = FormatString(GetStringData<Character>(characters, GetCharacterLevelData), CHARACTERS_SIZE);
        _businessCards = FormatString(GetStringData<Business>(businesses, GetBusinessCardData), BUSINESSES_SIZE);
        _characterCards = FormatString(GetStringData<Character>(characters, GetCharacterCardData), CHARACTERS_SIZE);
    }

    private int ClampToNonNegativeInt32(double value)
    {
        int clampedToInt32 = ClampToInt32(value);
        return Math.Max(clampedToInt32, 0);
    }

    /// <summary>
    /// Values outside the int range are pinned to its ends. Values inside it go through
    /// Convert.ToInt32, which rounds to the nearest integer with ties to even, so 2.5 gives 2 and
    /// 3.5 gives 4.
    /// </summary>
    private int ClampToInt32(double value)
    {
        int result = 0;

        if (value < Int32.MinValue)
        {
            result = Int32.MinValue;
        }
        else if (value > Int32.MaxValue)
        {
            result = Int32.MaxValue;
        }
        else
        {
            result = Convert.ToInt32(value);
        }

        return result;
    }

    public override void AddEventData(Hashtable data)
    {
        base.AddEventData(data);

        data["hashcoinsBalance"] = _hashcoinsBalance;
        data["liquorBalance"] = _liquorBalance;
        data["businessLevels"] = _businessLevels;
        data["characterLevels"] = _characterLevels;
        data["businessCards"] = _businessCards;
        data["characterCards"] = _characterCards;
    }

    private string GetBusinessLevelData(Business business)
    {
        return business.dataName + "," + business.GetUpgradeLevel();
    }

    private string GetCharacterLevelData(Character character)
    {
        return character.characterDataName + "," + character.GetUpgradeLevel();
    }

    private string GetBusinessCardData(Business business)
    {
        return business.dataName + "," + business.GetNumberOfOwnedCards();
    }

    private string GetCharacterCardData(Character character)
    {
        return character.characterDataName + "," + character.GetNumberOfOwnedCards();
    }

    /// <summary>
    /// Appends each object's string in list order, with "|" only between entries. Two businesses
    /// give something like "a,3|b,5", and an empty list gives an empty string.
    /// </summary>
    private string GetStringData<T>(List<T> objects, Func<T, string> getObjectData)
    {
        System.Text.StringBuilder stringBuilder = new StringBuilder();

        for (int i = 0; i < objects.Count; i++)
        {
            T thisObject = objects[i];
            stringBuilder.Append(getObjectData(thisObject));

            if (i < objects.Count - 1)
            {
                stringBuilder.Append("|");
            }
        }

        return stringBuilder.ToString();
    }
}
