/*
 * Tints a UI icon for a missions button: turning IsOn on fades the icon to aColor and then swings
 * it back and forth between bColor and aColor, and turning it off fades it back to the color it
 * had at Start. Each stage is a coroutine that moves the color a little each frame until it is
 * within colorCut of its target, then starts the next stage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;



public class GUIOpenMissionsButton : MonoBehaviour {
    [SerializeField]
    private Image icon;

    private bool isOn = false;

    [SerializeField]
    private Color aColor;
    [SerializeField]
    private Color bColor;
    private Color startColor;

    [SerializeField]
    private float speed = 2f;
    [SerializeField]
    private float colorCut = 0.1f;

    /// <summary>
    /// Saves the icon's color at Start; StopColoring fades back to this color.
    /// </summary>
    private void Start()
    {
        startColor = icon.color;
    }

    public bool IsOn
    {
        get { return isOn; }
        set
        {
            if (value)
            {
                // Stops every coroutine on this component, including any Coloring stages that were
                // chained, so only one chain changes the color.
                this.StopAllCoroutines();
                this.StartCoroutine(StartColoring());
            }
            else
            {
                this.StopAllCoroutines();
                this.StartCoroutine(StopColoring());
            }
                
            isOn = value;
        }
    }

    /// <summary>
    /// Distance between two colors over the r, g, b and a channels, e.g. (1,0,0,1) against
    /// (0,0,0,1) gives 1.
    /// </summary>
    private float ColorRange(Color aColor, Color bColor)
    {
        float r = Mathf.Pow(bColor.r - aColor.r, 2);
        float g = Mathf.Pow(bColor.g - aColor.g, 2);
        float b = Mathf.Pow(bColor.b - aColor.b, 2);
        float a = Mathf.Pow(bColor.a - aColor.a, 2);
        return Mathf.Sqrt(r + g + b + a);
    }

    private IEnumerator StartColoring()
    {
        while (ColorRange(icon.color, aColor) > colorCut)
        {
            yield return null;
            // Each Lerp by speed*deltaTime closes only part of the remaining gap, about 3% per
            // frame at speed 2 and 60 fps, so the color never lands exactly on the target and
            // colorCut ends the loop.
            icon.color = Color.Lerp(icon.color, aColor, speed * Time.deltaTime);
        }
        this.StartCoroutine(Coloring(true));
    }

    private IEnumerator Coloring(bool isToBColor)
    {
        while (ColorRange(icon.color, isToBColor ? bColor : aColor) > colorCut)
        {
            yield return null;
            icon.color = Color.Lerp(icon.color, isToBColor ? bColor : aColor, speed * Time.deltaTime);
        }

        // The swing continues only while IsOn is still true when a stage ends; otherwise the icon
        // fades back to startColor.
        this.StartCoroutine(IsOn ? Coloring(!isToBColor) : StopColoring());
    }

    private IEnumerator StopColoring()
    {
        while (ColorRange(icon.color, startColor) > colorCut)
        {
            yield return null;
            icon.color = Color.Lerp(icon.color, startColor, speed * Time.deltaTime);
        }
    }
}
