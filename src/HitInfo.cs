/*
 * An immutable hit result, with shared presets for success, parried success and failure (the
 * default, with both flags false).
 */
namespace Melretec.EKP
{
    public struct HitInfo
    {
        public static readonly HitInfo SUCCESS = new(success: true);
        public static readonly HitInfo WAS_PARRY = new(success: true, wasParry: true);
        public static readonly HitInfo FAILURE = new();
        public bool Success { get; }
        public bool WasParry { get; }

        public HitInfo(bool success = false, bool wasParry = false)
        {
            this.Success = success;
            this.WasParry = wasParry;
        }
    }
}
