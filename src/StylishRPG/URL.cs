/*
 * Fixed web addresses the game opens: official site, social page, store listings, support forms
 * and a refund page. Entries containing {0} or {1} are composite format templates and must be
 * filled with string.Format before opening.
 */
namespace StylishRPG
{
    public static class URL
    {
        public static readonly string OFFICIAL = "http://game.example/";

        public static readonly string TWITTER = "https://twitter.com/example_official";

        public static readonly string SERIAL_CODE = "http://game.example/code/?player_code={0}";

        public static readonly string MAINTENANCE = "http://game.example/";

        public static readonly string ANDROID_APPLICATION_STORE = "https://play.google.com/store/apps/details?id=com.example.game";

        public static readonly string IOS_APPLICATION_STORE = "https://itunes.apple.com/ja/app/id0000000000";

        /// <summary>
        /// {0} and {1} fill the id and version query parameters; CONTACT_FOR_REFUND takes the same
        /// two arguments in the same order.
        /// </summary>
        public static readonly string CONTACT = "https://support.example/inquiry/GAME002/1?id={0}&version={1}";

        public static readonly string CONTACT_FOR_PARENT = "https://support.example/inquiry/A00003/1";

        public static readonly string CONTACT_FOR_REFUND = "https://support.example/inquiry/GAME005/1?id={0}&version={1}";

        /// <summary>
        /// Verbatim string with one placeholder, {0}, in the uuid query parameter.
        /// </summary>
        public static readonly string REFUND = @"https://refund.support.example/?pjcode=game&uuid={0}&deviceid=android";
    }
}
