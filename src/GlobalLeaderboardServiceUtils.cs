/*
 * Converts backend JSON (LitJson JsonData) into leaderboard models. GetBucketData reads the event
 * id and the event start and end dates. When a bucketData array is present, it also builds one
 * BucketPlayerData per entry that parses. GetGlobalUser reads the username when it is present.
 * Dates arrive as objects holding a tick count under the ~dateTicks key.
 */
using System;
using System.Collections.Generic;
using SoltaVex.ThirdParty.LitJson;
using UnityEngine;

public class GlobalLeaderboardServiceUtils
{
    private const string BUCKET_DATA_KEY = "bucketData";
    private const string LEADERBOARD_ENABLED_KEY = "leaderboardEnabled";
    
    private const string NAME_KEY = "name";
    private const string LIFETIME_CASH_KEY = "lifeTimeCashEarned";
    private const string CASH_PER_SECOND_KEY = "cashPerSecond"; 
    private const string AD_BONUS_TIME_KEY = "adBonusEndTime";
    private const string AD_BONUS_VALUE_KEY = "adBonusValue";
    private const string UPDATED_KEY = "updatedAt";

    private const string USERNAME_KEY = "username";
    private const string DATETICKS_KEY = "~dateTicks";
    private const string EVENT_ID_KEY = "eventId";
    private const string EVENT_STARTDATE_KEY = "eventStartDate";
    private const string EVENT_ENDDATE_KEY = "eventEndDate";

    public static BucketData GetBucketData(JsonData data)
    {
        BucketData bucketData = new BucketData();
        // The event fields below are read whether or not the key exists. Without bucket data they
        // are discarded and a default BucketData is returned.
        bool containsBucketData = data.Keys.Contains(BUCKET_DATA_KEY);

        string eventId = data[EVENT_ID_KEY].GetString();
        // new DateTime(long) reads the value as ticks and leaves DateTimeKind unspecified.
        DateTime eventStartDate = new DateTime((long)data[EVENT_STARTDATE_KEY][DATETICKS_KEY]);
        DateTime eventEndDate  = new DateTime((long)data[EVENT_ENDDATE_KEY][DATETICKS_KEY]);

        if (containsBucketData)
        {
            List<BucketPlayerData> playerDataList = new List<BucketPlayerData>();
            var jsonDatas = data[BUCKET_DATA_KEY].ToArray();
            foreach (JsonData player in jsonDatas) 
            {
                // Each entry is parsed in its own try block, so a bad entry is logged and skipped;
                // for example, 10 entries with one missing its name yields 9 players.
                try
                {
                    JsonData adBonusValueJson = player[AD_BONUS_VALUE_KEY];
                    // The ad bonus value is optional: a null JSON value becomes 0.
                    int adBonusValue = adBonusValueJson == null ? 0 : (int)adBonusValueJson;
                    BucketPlayerData playerData = new BucketPlayerData
                    (
                        player[NAME_KEY].GetString(),
                        (double)player[CASH_PER_SECOND_KEY],
                        (double)player[LIFETIME_CASH_KEY],
                        new DateTime((long)player[UPDATED_KEY][DATETICKS_KEY]),
                        new DateTime((long)player[AD_BONUS_TIME_KEY][DATETICKS_KEY]),
                        adBonusValue
                    );
                    playerDataList.Add(playerData);
                }
                catch (Exception e)
                {
                    Debug.LogWarningFormat("Error parsing leaderboardResults player. Continue parsing. {0}", e);
                    continue;
                }
            }
            // The bucket holds only the entries that parsed, in their array order, together with
            // the event id and dates read above.
            bucketData = new BucketData(playerDataList, eventId, eventStartDate, eventEndDate);
        }
        return bucketData;
    }
    
    public static GlobalUserData GetGlobalUser(JsonData data)
    {
        GlobalUserData globalUser = new GlobalUserData();
        // Without a username key, a default GlobalUserData is returned.
        bool containsGlobalUserData = data.Keys.Contains(USERNAME_KEY);

        if (containsGlobalUserData)
        {
            string userName = data[USERNAME_KEY].GetString();
            globalUser = new GlobalUserData(userName);
        }
        return globalUser;
    }
}
