namespace Common.Easing
{
    /// <summary>
    /// Linear easing. Arguments: t time, b start value, c change, d duration.
    /// </summary>
    public static class Linear
    {
        public static float EaseNone(float t, float b, float c, float d)
        {
            return c * t / d + b;
        }
    }
}
