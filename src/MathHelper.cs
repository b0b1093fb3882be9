namespace Melretec
{
    /// <summary>
    /// Small math helpers missing from Mathf.
    /// </summary>
    public static class MathHelper
    {
        /// <summary>
        /// Maps value from the range [from1, to1] onto [from2, to2], without clamping. For example,
        /// 5 from [-10, 10] onto [-1, 1] gives 0.5.
        /// </summary>
        public static float Remap(float value, float from1, float to1, float from2, float to2) =>
            from2 + (value - from1) / (to1 - from1) * (to2 - from2);
    }
}
