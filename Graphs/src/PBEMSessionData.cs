/*
 * Keeps the login state and cookies for the play-by-email session as a singleton.
 * AuthenticatingUser records the name and makes the object survive scene loads; CurrentUser stays
 * empty until AuthenticationConfirmed is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class PBEMSessionData : SingletonComponent<PBEMSessionData> {  

    public Dictionary<string, string> cookieJar;

    public bool authenthicated;

    private string currentUser;

    public string CurrentUser
    {
        get
        {
            return authenthicated ? currentUser : string.Empty;
        }
    }
    
    public PBEMSessionData()
    {
        currentUser = string.Empty;

        cookieJar = new Dictionary<string, string>();

        authenthicated = false;
    }

    public void SetCookie(string cookieName, string cookieValue)
    {
        // Setting an existing name overwrites its value.
        cookieJar[cookieName] = cookieValue;
    }

    public void AuthenticatingUser(string username)
    {
        DontDestroyOnLoad(this.gameObject);
        currentUser = username;
        authenthicated = false;
    }

    public void AuthenticationConfirmed()
    {
        authenthicated = true;
    }
}
