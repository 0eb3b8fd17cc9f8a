/*
 * Builds request URLs for a server API from a root, a game name and an endpoint, then adds query
 * parameters one at a time. The root comes from an environment variable or a built-in default.
 * Each AddParam overload turns its value into a string and returns the same object, so calls can
 * be chained before ToString reads the result.
 */
using UnityEngine;

public class ApiUrl
{
    /// <summary>
    /// The root is joined to the game name as it is, so it must end with a slash.
    /// </summary>
    public static string API_ROOT_URL = System.Environment.GetEnvironmentVariable("PBEM_API_ROOT") ?? "https://www.torletro.com/PBEM2/";

    string url;
    bool hasParams;

    public ApiUrl(string endpoint)
    {
        // This form always uses one fixed game name.
        url = API_ROOT_URL + "battle_of_the_bulge_ios/" + endpoint;
        hasParams = false;
    }

    public ApiUrl(string gameName, string endpoint)
    {
        url = API_ROOT_URL + gameName + "/" + endpoint;
        hasParams = false;
    }

    public ApiUrl AddParam(string key, string value)
    {
        // The first parameter starts with "?" and later ones with "&", so AddParam("a",
        // 1).AddParam("b", 2) appends "?a=1&b=2".
        if (!hasParams)
        {
            hasParams = true;
            url += "?";
        }
        else
        {
            url += "&";
        }
        // Keys and values are URL-escaped; the root, game name and endpoint are not.
        url += WWW.EscapeURL(key) + "=" + WWW.EscapeURL(value);
        return this;
    }

    public ApiUrl AddParam(string key, int value)
    {
        return AddParam(key, value.ToString());
    }

    public ApiUrl AddParam(string key, uint value)
    {
        return AddParam(key, value.ToString());
    }

    public ApiUrl AddParam(string key, bool value)
    {
        // Booleans are sent as 1 or 0.
        return AddParam(key, value ? 1 : 0);
    }

    public ApiUrl AddParam(string key, float value)
    {
        // A decimal point whatever the device's locale.
        return AddParam(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    public override string ToString()
    {
        return url;
    }
}
