/*
 * Declares two image kinds, doubt and warn, as enum values.
 */
namespace RALTEVEX.ChatUI.Views
{
    public enum ImageType
    {
        doubt, //审方疑问
        warn //配药警告
    }
}
