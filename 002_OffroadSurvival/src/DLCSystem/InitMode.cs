/*
 * Lists three init modes; ON_Enable is 0 and so the default value.
 */
using UnityEngine;

namespace DLCSystem
{
    public enum InitMode
    {
        ON_Enable,
        On_Start,
        Other
    }
}
