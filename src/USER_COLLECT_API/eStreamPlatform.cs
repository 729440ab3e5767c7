/*
 * Numbers the streaming platforms, using -1 for none, and numbers the upload targets.
 */
namespace Controllayer.USER_COLLECT_API
{
    public enum eStreamPlatform
    {
        /// <summary>
        /// The default value of this enum is 0, which is FACEBOOK rather than NULL.
        /// </summary>
        NULL = -1,
        FACEBOOK = 0,
        TWITCH = 1,
        YOUTUBE = 2,
        SMASHCAST = 3,
        NICONICO = 4,
        USTREAM = 5,
        RTMP = 6,
        UNKNOW = 7,
        LIVEHOUSEIN = 8,
        MIXER = 9,
        DOUYU = 10,
        SOOP = 11,
        KUAI_SHOU = 12,
    };

    internal enum eUploadPlatform
    {
        UPLOAD_FACEBOOK = 0,
        UPLOAD_YOUTUBE = 1,
        UPLOAD_TWITTER = 1,
    };
}
