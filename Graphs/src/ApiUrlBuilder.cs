/*
 * Creates ApiUrl objects that all share the game name given at construction.
 */
using UnityEngine;

public class ApiUrlBuilder
{
    string gameName;

    public ApiUrlBuilder(string gameName)
    {
        this.gameName = gameName;
    }

    public ApiUrl NewApiUrl(string endpoint)
    {
        return new ApiUrl(gameName, endpoint);
    }
}
