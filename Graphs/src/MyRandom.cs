using System;


/// <summary>
/// Same class as Random but also has seed to replay replays
/// </summary>
public class MyRandom
{
    /// <summary>
    /// Null until NewSeed is called; Range and Next throw before then.
    /// </summary>
    private static System.Random _instance;


    //Used to setup the seed in Random class
    private static int _seed = Environment.TickCount;

    /// <summary>
    /// Seed last used, kept so a replay can reseed with it and get the same sequence.
    /// </summary>
    public static int Seed
    {
        get{return _seed;}
    }

    public static void NewSeed()
    {
        _seed = Environment.TickCount;
        _instance = new System.Random(_seed);
    }
    public static void NewSeed(int value)
    {
        _seed = value;
        _instance = new System.Random(_seed);
    }

    /// <summary>
    /// Returns a random value in a range, 
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    public static int Range(int left, int right)
    {
        return _instance.Next(left, right);
    }
    /// <summary>
    /// Returns a random float value in a range,  
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    public static float Range(float left, float right)
    {
        return left + (float)_instance.NextDouble() * (right - left);

    }

    /// <summary>
    /// Returns 0 to x-1.
    /// </summary>
    public static int Next(int x)
    {
        return MyRandom.Range(0,x);
    }
}
