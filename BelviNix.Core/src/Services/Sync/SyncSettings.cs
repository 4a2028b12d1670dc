/*
 * Implements ISyncSettings without declaring any members of its own.
 */
namespace BelviNix.Core.Services.Sync {
    public class SyncSettings : ISyncSettings {
    }
}
