/*
 * ScriptableObject asset, created through the RateUsManager/RateUsData menu entry, that holds
 * three strings set in the inspector and exposes each only through its own getter method.
 */
using UnityEngine;

[CreateAssetMenu( fileName = "RateUsData", menuName = "RateUsManager/RateUsData", order = 0 )]
public class RateUsData : ScriptableObject
{
    [SerializeField]
    private string iD_iOS;

    [SerializeField]
    private string Bundle_ID_Android;

    [SerializeField]
    private string E_Mail;

    public string Get_iD_iOS()
    {
        return iD_iOS;
    }

    public string Get_Bundle_ID_Android()
    {
        return Bundle_ID_Android;
    }

    public string Get_E_Mail()
    {
        return E_Mail;
    }
}
