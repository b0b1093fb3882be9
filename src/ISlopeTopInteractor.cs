namespace Melretec.EKP
{
    /// <summary>
    /// A mover whose ground check can leave out a platform's layer, so it can pass a slope top,
    /// and take its whole ground mask back.
    /// </summary>
    public interface ISlopeTopInteractor
    {
        void RemoveLayerFromGroundMask(int layer);
        void ResetGroundMask();
    }
}
