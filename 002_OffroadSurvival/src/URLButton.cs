using UnityEngine;

public class URLButton : MonoBehaviour
{    
    string bundle;
    string companyName;

    private void Awake()
    {
        bundle = Application.identifier;
    }

    void SetCompanyName()
    {
        // Takes the first 15 characters, or the whole identifier when it is shorter, so Substring
        // never runs past the end.
        string prefix = bundle.Length >= 15 ? bundle.Substring(0, 15) : bundle;

        // Every switch tests the same prefix against a different case, so at most one assigns
        // companyName; if none matches, it keeps its earlier value.
        switch (prefix)
        {
            case "com.gmpublishin":
                companyName = "Bluefin+Labs";
                break;
            default:
                break;
        }

        switch (prefix)
        {
            case "com.gamemaveric":
                companyName = "Cobalt+Interactive";
                break;
            default:
                break;
        }

        switch (prefix)
        {
            case "com.wildanimals":
                companyName = "Orchid+Soft";
                break;
            default:
                break;
        }

        switch (prefix)
        {
            case "com.blockygames":
                companyName = "Quartz+Play";
                break;
            default:
                break;
        }

        switch (prefix)
        {
            case "com.games3dhere":
                companyName = "Saffron+Works";
                break;
            default:
                break;
        }

        switch (prefix)
        {
            case "com.jackpotgame":
                companyName = "Tundra+Apps";
                break;
            default:
                break;
        }
    }

    public void FreeGamesBtn()
    {
        SetCompanyName();

        if (Debug.isDebugBuild)
        {
            Debug.Log(companyName);
        }

        // If no prefix has ever matched, companyName is null and is joined as an empty string.
        Application.OpenURL("market://search?q=pub:" + companyName);        
    }

    public void RateUs()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log(bundle);
        }

        Application.OpenURL("market://details?id=" + bundle);
    }
}
