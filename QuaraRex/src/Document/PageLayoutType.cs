/*
 * Page orientation choices for documents, with None as zero.
 */
namespace QuaraRex.Document
{
    public enum PageLayoutType
    {
        None = 0,
        Portrait = 1,
        Landscape = 2
    }
}
