namespace Common.Easing
{
    /// <summary>
    /// Easing that overshoots: EaseIn first pulls back below the start, EaseOut goes past the end
    /// and settles back. Arguments: t time, b start value, c change, d duration.
    /// </summary>
    public static class Back
    {
        private const float Overshoot = 1.70158f;

        public static float EaseIn(float t, float b, float c, float d)
        {
            t /= d;
            return c * t * t * ((Overshoot + 1) * t - Overshoot) + b;
        }

        public static float EaseOut(float t, float b, float c, float d)
        {
            t = t / d - 1;
            return c * (t * t * ((Overshoot + 1) * t + Overshoot) + 1) + b;
        }
    }
}
