/*
 * Three billboard render modes; Normal is 0 and the default value.
 */
using UnityEngine;

public enum RenderBillBoardType
{
    Normal,
    Horizontal,
    Vertical,
}
