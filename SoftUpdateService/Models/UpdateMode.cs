/*
 * Lists five update modes; Self is zero, so default(UpdateMode) is Self.
 */
namespace SoftUpdateService.Models
{
    public enum UpdateMode
    {
        Self,
        Normal,
        Background,
        DownloadFull,
        Repair
    }
}
