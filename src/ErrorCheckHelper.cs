/*
 * Checks whether positions or distances fall within a tolerance. A static default distance
 * tolerance and an angle tolerance are shared through getters. SetErrorDistance changes the
 * distance default for every later call of the two-float overload.
 */
using UnityEngine;
using Unity.Mathematics;

public static class ErrorCheckHelper
{
    /// <summary>
    /// Only the two-float overload reads this default. The Vector3 overloads take their own
    /// errorDistance parameter, which hides it.
    /// </summary>
    private static float errorDistance = 10;
    private static float errorAngle = 2;

    /// <summary>
    /// Check distance
    /// </summary>
    public static bool CheckErrorDistance(Vector3 actualPos, Vector3 targetPos, float errorDistance, bool lessThan = true)
    {
        float distance = Vector3.Distance(actualPos, targetPos);
        if(lessThan)
        {
            if(distance < errorDistance)
            {
                return true;
            }
        }
        else 
        {
            if(distance > errorDistance)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Measures how far the actual distance strays from desiredDistance. With lessThan false it
    /// reports being outside the tolerance instead.
    /// </summary>
    public static bool CheckErrorDistance(Vector3 actualPos, Vector3 targetPos, float desiredDistance, float errorDistance, bool lessThan = true)
    {
        float distance = Vector3.Distance(actualPos, targetPos);
        if(lessThan)
        {
            if(Mathf.Abs(distance - desiredDistance) < errorDistance)
            {
                return true;
            }
        }
        else 
        {
            if(Mathf.Abs(distance - desiredDistance) > errorDistance)
            {
                return true;
            }
        }
        return false;
    }

    public static bool CheckErrorDistance(float distance, float desiredDistance)
    {
        // Both values are cut to whole units, and the window is one-sided, from desired minus the
        // tolerance up to desired. With the default 10 and a desired 100, a distance of 100.9
        // becomes 100 and passes through the 0.1 margin, while 89.5 becomes 89 and fails.
        distance = (int)distance;
        desiredDistance = (int)desiredDistance;

        return (distance > desiredDistance - errorDistance || IsEqualTo (distance, desiredDistance - errorDistance)) && (distance < desiredDistance || IsEqualTo (distance, desiredDistance));
    }

    public static bool CheckErrorDistance(float value, float desiredValue, float errorValue)
    {
        // Same truncation, but this window spans both sides of desiredValue.
        value = (int)value;
        desiredValue = (int)desiredValue;

        return (value > desiredValue - errorValue || IsEqualTo (value, desiredValue - errorValue)) && (value < desiredValue + errorValue || IsEqualTo (value, desiredValue + errorValue));
    }

    // Return true if both floats are the same while considering inaccuracies
    static bool IsEqualTo(float a, float b, float margin = 0.1f)
    {
        return Mathf.Abs(a - b) < margin;
    }
    public static float GetErrorDistance()
    {
        return errorDistance;
    }

    public static void SetErrorDistance(float distance)
    {
        errorDistance = distance;
    }

    public static float GetErrorAngle()
    {
        return errorAngle;
    }
}
