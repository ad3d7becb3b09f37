/*
 * Outcomes of loading saved history, from success to failed deserialization.
 */
namespace FourteenOneEngine.Serialization
{
    public enum LoadingResult
    {
        OK,
        NoHistory,
        DirectoryNotFound,
        NoPermission,
        ErrorDeserializing
    }
}
