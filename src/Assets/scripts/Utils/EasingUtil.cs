/// <summary>
/// Maps progress t from 0 to 1 along a quartic ease-in-out curve; for example, 0.5 gives 0.5.
/// </summary>
public class EasingUtil
{
    public static float EaseInOutQuart(float t)
    {
        if ((t /= 0.5f) < 1)
            return (0.5f * t * t * t * t);
        float b = -0.5f;
        float c = t - 2;
        t = c;

        return (b * ((c) * t * t * t - 2) );
    }

}
