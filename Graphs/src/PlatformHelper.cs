/*
 * Identifies the device class by an exact landscape pixel size. Iphone is true when any of the
 * three size checks matches.
 */
using UnityEngine;

public class PlatformHelper
{
    public static bool Iphone
    {
        get
        {
            return Iphone4 || Iphone5 || Iphone6;
        }
    }

    public static bool Iphone4
    {
        get
        {
            // The swapped portrait size 640x960 does not match.
            return Screen.width == 960 && Screen.height == 640;
        }
    }

    public static bool Iphone5
    {
        get
        {
            return Screen.width == 1136 && Screen.height == 640;
        }
    }

    public static bool Iphone6
    {
        get
        {
            return Screen.width == 1334 && Screen.height == 750;
        }
    }
}
