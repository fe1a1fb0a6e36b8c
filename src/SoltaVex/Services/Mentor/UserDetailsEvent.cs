/*
 * Event sending user and device details inside the user table that the base event fills in. The
 * two ids come from the constructor, while player id, device model, OS and IP address are read
 * from the device each time AddEventData runs, and every value passes through FormatString with
 * its size constant.
 */
using System.Collections;
using PlayerIDClassic = SoltaVex.Services.PlayerID;
using UnityEngine;

namespace SoltaVex.Services.Mentor
{
    public class UserDetailsEvent : MentorEvent
    {
        public const int ADVERTISING_ID_SIZE = 80;
        public const int FACEBOOK_ID_SIZE = 40;
        public const int APPLE_ID_SIZE = 40;
        public const int ANDROID_ID_SIZE = 80;
        public const int DEVICE_MODEL_SIZE = 64;
        public const int DEVICE_OS_SIZE = 64;
        public const int IP_ADDRESS_SIZE = 15;

        protected string _facebookId;

        protected string _advertisingId;
        

        public UserDetailsEvent(string facebookId = "", string advertisingId = "")
            : base("userUpdate")
        {
            _facebookId = FormatString(facebookId, FACEBOOK_ID_SIZE);

            _advertisingId = FormatString(advertisingId, ADVERTISING_ID_SIZE);
        }

        public override void AddEventData(Hashtable data)
        {
            base.AddEventData(data);
            // From here on, data is the nested user Hashtable, so the fields below go inside it
            // rather than at the top level; the base call must already have put a Hashtable there.
            data = data["user"] as Hashtable;

            data["facebookId"] = _facebookId;

            data["advertisingID"] = _advertisingId;

            data["android_id"] = FormatString(PlayerIDClassic.PlayerID.GetPlayerID(), ANDROID_ID_SIZE);

            data["deviceModel"] = FormatString(SystemInfo.deviceModel, DEVICE_MODEL_SIZE);

            data["deviceOs"] = FormatString(SystemInfo.operatingSystem, DEVICE_OS_SIZE);

            data["ip"] = FormatString(Network.player.ipAddress, IP_ADDRESS_SIZE);
        }
    }
}
