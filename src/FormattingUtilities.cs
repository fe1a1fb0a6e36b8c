using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The FormattingUtilities class is a utility library that exists purely to provide helper methods for UI and display related functionality.
/// </summary>
public static class FormattingUtilities
{
    /*  https://answers.unity3d.com/questions/1068602/how-to-save-float-number-more-1e50.html
        https://en.wikipedia.org/wiki/Orders_of_magnitude_(numbers)
        https://en.wikipedia.org/wiki/Names_of_large_numbers
     */

    #region External Methods

    /// <param name="amount">The amount.</param>
    /// <param name="isUserValue">If set to <c>true</c> is user value.</param>
    /// <param name="includeSymbol">If set to <c>true</c> include symbol.</param>
    /// <param name="decimalPlaces">Decimal places.</param>
    /// <param name="useShortForm">If set to <c>true</c> use short form.</param>
    /// <param name="forceDecimals">If set to <c>true</c> force decimals.</param>
    public static string GetFormattedNumber(double amount, bool isUserValue = true, bool includeSymbol = true, int decimalPlaces = 2, bool useShortForm = true, bool forceDecimals = false)
    {
        var formattedAmount = string.Empty;
        var formattedDenomination = string.Empty;

        if(Double.IsInfinity(amount)) // If we got an infinity, then it's too big.
        {
            formattedAmount = "INF";
        }
        else //we're treating the floor/ceiling flip-flop as a flag for user values vs game values
        {
            // E.g. 12.7 becomes 12 as a user value and 13 as a game value.
            amount = isUserValue ? Math.Floor(amount) : Math.Ceiling(amount);

            // Below 100 with forceDecimals, shows fixed places and no denomination, e.g. 42 with 2
            // places gives "42.00" in en-US.
            if(forceDecimals && decimalPlaces > 0 && amount < 100)
            {
                formattedAmount = FloorToDecimalPlaces(amount, decimalPlaces);
                includeSymbol = false;
            }
            else if(amount < 10000)
            {
                // Below 10,000 the whole number is shown without a denomination or group
                // separators, e.g. 9999 gives "9999".
                formattedAmount = Math.Truncate(amount).ToString();
                includeSymbol = false;
            }
            else
            {
                // E.g. 1,234,567 gives counter 2 and display 1.234567, which is floored to "1.23"
                // before the counter-2 denomination is added.
                var counter = GetSymbolCounter(amount);
                var displayAmount = amount / Math.Pow(1000, counter);

                formattedAmount = FloorToDecimalPlaces(displayAmount, decimalPlaces);
                // Denomination text comes from DataManager.instance, which must be loaded by now.
                formattedDenomination = DataManager.instance.coreConfigurationData.GetDenomination(counter, useShortForm);
            }
        }

        var finalString = string.Empty;

        // Short form joins amount and denomination without a space, long form with one.
        if(includeSymbol && useShortForm)
        {
            finalString = string.Format("{0}{1}", formattedAmount, formattedDenomination);
        }
        else if(includeSymbol && !useShortForm)
        {
            finalString = string.Format("{0} {1}", formattedAmount, formattedDenomination);
        }
        else
        {
            finalString = formattedAmount;
        }

        return finalString;
    }

    /// <param name="amount">Amount.</param>
    private static int GetSymbolCounter(double amount)
    {
        // Counts whole thousands steps, e.g. 999 gives 0, 1000 gives 1 and 2,500,000 gives 2.
        var counter = 0;

        while(amount >= 1000)
        {
            amount = amount / 1000;
            counter++;
        }

        return counter;
    }

    /// <param name="amount">The amount.</param>
    /// <param name="hideDecimals">If set to <c>true</c> hide decimals.</param>
    public static string GetFormattedMultiplier(double amount, bool hideDecimals)
    {
        return GetFormattedMultiplier(hideDecimals ? (int)amount : amount);
    }

    /// <summary>
    /// Smartly formats a multiplier.
    /// Values greater than 100 will be truncated to an integer.
    /// Values between 10 and 100 will be displayed to the tenths place.
    /// Values below will be displayed to the hundredths place.
    /// </summary>
    /// <param name="amount">The amount.</param>
    public static string GetFormattedMultiplier(double amount)
    {
        var decimalPlaces = 0;

        // Whole numbers and negatives (whose remainder is not positive) get no decimals. Otherwise
        // below 10 gets 2 places and below 100 gets 1, e.g. 3.456 gives 3.45, 25.67 gives 25.6 and
        // 150.5 gives 150.
        var hasDecimals = amount % 1 > Double.Epsilon;
        if(hasDecimals)
        {
            if(amount < 10)
            {
                decimalPlaces = 2;
            }
            else if(amount < 100)
            {
                decimalPlaces = 1;
            }
        }

        var formattedMultiplier = string.Empty;

        // From 10,000 up, formats like GetFormattedNumber, with 2 places and the short-form
        // denomination always.
        var hasComplexFormatting = amount >= 10000;
        if(hasComplexFormatting)
        {
            var counter = GetSymbolCounter(amount);
            var displayAmount = amount / Math.Pow(1000, counter);

            var amountString = FloorToDecimalPlaces(displayAmount, 2);
            var denominationString = DataManager.instance.coreConfigurationData.GetDenomination(counter, true);

            formattedMultiplier = string.Format("{0}{1}", amountString, denominationString);
        }
        else
        {
            var truncatedAmount = amount;

            var exponent = decimalPlaces;
            var baseValue = exponent == 0 ? 1 : Math.Pow(10, exponent);

            truncatedAmount = truncatedAmount * baseValue;
            // The int cast truncates toward zero, e.g. 345.6 becomes 345, then 3.45.
            truncatedAmount = (int)truncatedAmount / baseValue;

            // Convert.ToString uses the current culture's decimal separator.
            formattedMultiplier = System.Convert.ToString(truncatedAmount);
        }

        return formattedMultiplier;
    }

    public static string GetFormattedPercentage(double percentage, int decimalPlaces, int hideDecimalsOver)
    {
        var formattedPercentage = string.Empty;

        // E.g. 2 places gives precision 100 and a smallest step of 0.01. Anything below one step,
        // including 0 and negatives, is raised to it, so 0 shows as "0.01".
        var precision = (int)Math.Pow(10, decimalPlaces);
        var smallestIncrement = 1d / precision;
        if(percentage < smallestIncrement)
        {
            percentage = smallestIncrement;
        }

        var shouldExcludeDecimals = decimalPlaces <= 0;
        // At or above hideDecimalsOver the value is rounded up, e.g. limit 10 turns 12.3 into
        // "13". Below it, it is truncated, e.g. 4.567 with 2 places gives "4.56".
        var exceedsDecimalLimit = percentage >= hideDecimalsOver - Double.Epsilon;
        var removeDecimalPlaces = shouldExcludeDecimals || exceedsDecimalLimit;

        if(removeDecimalPlaces)
        {
            formattedPercentage = Math.Ceiling(percentage).ToString();
        }
        else
        {
            var truncatedPercentage = percentage * precision;
            truncatedPercentage = Math.Truncate(truncatedPercentage);
            truncatedPercentage /= precision;
            formattedPercentage = truncatedPercentage.ToString();
        }

        return formattedPercentage;
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="FormattingUtilities"/> string based on the provided <see cref="TimeSpan"/>
    /// E.g. 01.21:12:13.521.
    /// </summary>
    /// <returns>The formatted digital time.</returns>
    /// <param name="timeSpan">Time span.</param>
    public static string GetFormattedDigitalTime(TimeSpan timeSpan)
    {
        var useDays = (int)timeSpan.TotalDays != 0;

        useDays = true;

        // Days are always shown, e.g. 1 day 2:03:04.5 gives "01.02:03:04.500".
        var returnString = useDays
            ? string.Format("{0:00}.{1:00}:{2:00}:{3:00}.{4:000}", (int)timeSpan.TotalDays, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds)
            : string.Format("{0:00}:{1:00}:{2:00}.{3:000}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);

        return returnString;
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="FormattingUtilities"/> string based on the provided <see cref="TimeSpan"/>
    /// E.g. 5m 3s.
    /// </summary>
    /// <returns>The formatted friendly time.</returns>
    /// <param name="timeSpan">Time span.</param>
    public static string GetFormattedFriendlyTimeWithSpaces(TimeSpan timeSpan)
    {
        return InternalGetFormattedFriendlyTime(timeSpan, true);
    }

    public static string GetFormattedFriendlyTimeWithSpacesAndLeadingZeros(TimeSpan timeSpan)
    {
        return InternalGetFormattedFriendlyTime(timeSpan, true, true);
    }

    public static string GetFormattedFriendlyTime(TimeSpan timeSpan)
    {
        return InternalGetFormattedFriendlyTime(timeSpan);
    }

    private static string InternalGetFormattedFriendlyTime(TimeSpan timeSpan, bool spaceBetweenUnits = false, bool useLeadingZeros = false)
    {
        // Hours come from TotalHours, so days roll into hours, e.g. 1 day 2 hours gives "26h0m0s".
        var useHours = (int)timeSpan.TotalHours != 0;
        var useMinutes = timeSpan.Minutes != 0;
        // Seconds round up with their milliseconds, e.g. 4.2 s shows as 5s and 59.5 s as 60s.
        var seconds = Mathf.CeilToInt(timeSpan.Seconds + (timeSpan.Milliseconds * 0.001f));

        // "00" pads to two digits. "#0" shows at least one digit.
        var formatOption = useLeadingZeros ? "00" : "#0";

        if(useHours)
        {
            var formatString = spaceBetweenUnits ? "{0:" + formatOption + "}h {1:" + formatOption + "}m {2:" + formatOption + "}s" : "{0:" + formatOption + "}h{1:" + formatOption + "}m{2:" + formatOption + "}s";

            return string.Format(formatString, (int)timeSpan.TotalHours, timeSpan.Minutes, seconds);
        }
        else if(useMinutes)
        {
            var formatString = spaceBetweenUnits ? "{0:" + formatOption + "}m {1:" + formatOption + "}s" : "{0:" + formatOption + "}m{1:" + formatOption + "}s";

            return string.Format(formatString, timeSpan.Minutes, seconds);
        }

        // The seconds-only form is never padded or spaced.
        return string.Format("{0:#0}s", seconds);
    }

    /// <summary>
    /// Shows only the largest nonzero unit, truncated, e.g. 2h 45m gives "2h" and 3m 59s gives
    /// "3m". Under one second gives "0s".
    /// </summary>
    public static string GetShortFormattedFriendlyTime(TimeSpan timeSpan)
    {
        var value = 0;
        var unitOfTime = "s";

        // Days fold into hours, e.g. 1 day 3 hours gives 27.
        var numberOfHours = timeSpan.Hours + (timeSpan.Days * 24);
        if(numberOfHours > 0)
        {
            value = numberOfHours;
            unitOfTime = "h";
        }

        var numberOfMinutes = timeSpan.Minutes;
        if(numberOfMinutes > 0 && value == 0)
        {
            value = numberOfMinutes;
            unitOfTime = "m";
        }

        var numberOfSeconds = timeSpan.Seconds;
        if(numberOfSeconds > 0 && value == 0)
        {
            value = numberOfSeconds;
            unitOfTime = "s";
        }

        return string.Format("{0:#0}{1}", value, unitOfTime);
    }

    /// <summary>
    /// Shows days, hours and minutes down to the largest nonzero unit. Seconds appear only when
    /// under a minute, rounded up.
    /// </summary>
    public static string GetFormattedAwayTime(TimeSpan timeSpan)
    {
        var useDays = (int)timeSpan.TotalDays != 0;
        var useHours = (int)timeSpan.TotalHours != 0;
        var useMinutes = timeSpan.Minutes != 0;
        var seconds = Mathf.CeilToInt(timeSpan.Seconds + (timeSpan.Milliseconds * 0.001f));

        if(useDays)
        {
            // E.g. 1 day 3 hours 5 minutes gives "1D : 3H : 5M".
            return string.Format("{0:#0}D : {1:#0}H : {2:#0}M", (int)timeSpan.TotalDays, timeSpan.Hours, timeSpan.Minutes);
        }
        else if(useHours)
        {
            return string.Format("{0:#0}H : {1:#0}M", (int)timeSpan.TotalHours, timeSpan.Minutes);
        }
        else if(useMinutes)
        {
            return string.Format("{0:#0}M", timeSpan.Minutes);
        }

        return string.Format("{0:#0}S", seconds);
    }

    /// <summary>
    /// Retrieves the symbol based on the given amount.
    /// </summary>
    /// <returns>The symbol.</returns>
    /// <param name="amount">Amount.</param>
    public static string GetSymbol(double amount, bool shortForm)
    {
        // Don't return any symbol.
        if(amount < 10000) // (1 symbol, 10 symbols, 100 symbols, 1000 symbols);
        {
            return string.Empty;
        }

        // E.g. 25,000 gives counter 1.
        var counter = 0;

        while(amount > 999) // (1,000 symbols, 10,000 symbols, 100,000 symbols, 1,000,000 symbols, 10,000,000 and so on)
        {
            amount = amount / 1000;
            counter++;
        }

        return DataManager.instance.coreConfigurationData.GetDenomination(counter, shortForm);
    }

    /// <param name="d">D.</param>
    /// <param name="decimalPlaces">Decimal places.</param>
    public static string FloorToDecimalPlaces(double d, int decimalPlaces)
    {
        // Truncates toward zero, so negatives move up, e.g. -1.239 with 2 places gives -1.23.
        d *= Math.Pow(10, decimalPlaces);
        d = Math.Truncate(d);
        d /= Math.Pow(10, decimalPlaces);

        // "N" adds group separators from the current culture, e.g. 1234.567 with 2 places gives
        // "1,234.56" in en-US.
        return string.Format("{0:N" + decimalPlaces + "}", d);
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="FormattingUtilities"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="FormattingUtilities"/> string based on the device locale.</returns>
    /// <param name="currencyAmount">Currency amount.</param>
    /// <param name="isoCurrencyCode">Iso currency code.</param>
    public static string GetFormattedCurrencyString(decimal currencyAmount, string isoCurrencyCode)
    {
        // Separators follow the device culture, with the code in front, e.g. "USD 1,234.50" in
        // en-US.
        CultureInfo cultureInfo = CultureInfo.CurrentCulture;
        string formattedCurrencyAmount = currencyAmount.ToString("N2", cultureInfo);

        return String.Format("{0} {1}", isoCurrencyCode, formattedCurrencyAmount);
    }



    public static string BytesToMegabytes(long bytes)
    {
        // Decimal megabytes (1,000,000 bytes) with two places, e.g. 2,500,000 gives "2.50". The
        // float conversion loses precision on very large counts.
        return (System.Convert.ToSingle(bytes) / 1000000.0f).ToString("N");
    }

    #endregion
}
