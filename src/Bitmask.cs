namespace Melretec
{
    public static class Bitmask
    {
        /// <summary>
        /// True when exactly one bit is set.
        /// </summary>
        public static bool HasOneFlag(int mask) => mask != 0 && (mask & (mask - 1)) == 0;
    }
}
