/*
 * Event recording a social share. At construction, the share type is mapped to a fixed wire name
 * and, together with the source and subsource, passed through FormatString with a size of 64.
 * AddEventData then writes the three stored strings under type, source and subsource.
 */
using System.Collections;

namespace SoltaVex.Services.Mentor
{
    public class SocialPushEvent : MentorEvent
    {
        public enum SocialPushType
        {
            FacebookFeed,
            FacebookOpenGraph,
            FaceBookViral,
            Twitter,
            Email
        }

        public const int TYPE_SIZE = 64;
        public const int SOURCE_SIZE = 64;
        public const int SUBSOURCE_SIZE = 64;

        protected string _type;
        protected string _source;
        protected string _subSource;

        public SocialPushEvent(SocialPushType type, string source, string subSource)
            : base("socialPush")
        {
            _type = FormatString(GetSocialPushTypeAsString(type), TYPE_SIZE);
            // A null source or subsource becomes an empty string before formatting.
            _source = FormatString(source == null ? string.Empty : source, SOURCE_SIZE);
            _subSource = FormatString(subSource == null ? string.Empty : subSource, SUBSOURCE_SIZE);
        }

        public override void AddEventData(Hashtable data)
        {
            base.AddEventData(data);

            data["type"] = _type;
            data["source"] = _source;
            data["subsource"] = _subSource;
        }

        protected string GetSocialPushTypeAsString(SocialPushType type)
        {
            switch (type)
            {
                case SocialPushType.FacebookFeed:
                    return "feed";

                case SocialPushType.FacebookOpenGraph:
                    return "opengraph";

                case SocialPushType.FaceBookViral:
                    return "fb-viral";

                case SocialPushType.Twitter:
                    return "twitter";

                case SocialPushType.Email:
                    return "email";
            }
            // A value outside the five listed members maps to an empty string.
            return string.Empty;
        }
    }
}
