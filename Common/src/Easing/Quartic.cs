namespace Common.Easing
{
    /// <summary>
    /// Easing along t^4. Arguments: t time, b start value, c change, d duration.
    /// </summary>
    public static class Quartic
    {
        public static float EaseIn(float t, float b, float c, float d)
        {
            t /= d;
            return c * t * t * t * t + b;
        }

        public static float EaseOut(float t, float b, float c, float d)
        {
            t = t / d - 1;
            return -c * (t * t * t * t - 1) + b;
        }
    }
}
