/*
 * Lists the content kinds: image, GIF, video and Unknown.
 */
namespace obvenor.Config
{
    public enum ContentType
    {
        Image,
        Gif,
        Video,
        Unknown
    }
}
