namespace Common.Animation
{
    /// <summary>
    /// Enum for animation loop options
    /// </summary>
    public enum LoopOptions
    {
        LoopOnce,
        LoopInfinite,
        LoopFixedAmount,
        NoPlayBack,
        ForwardAndBackward
    }
}
