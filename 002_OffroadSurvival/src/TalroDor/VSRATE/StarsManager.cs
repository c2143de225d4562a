using UnityEngine;
using UnityEngine.UI;

namespace TalroDor.VSRATE
{
    public class StarsManager : MonoBehaviour
    {
        public GameObject[] stars;

        void Awake()
        {
            for (int i = 0; i < stars.Length; i++)
            {
                SetColorAlpha( stars[i], 0f );
            }
        }

        /// <summary>
        /// starIndex is zero-based. Stars 0..starIndex turn opaque and the rest transparent, so
        /// starIndex 2 lights three stars. starIndex must be below stars.Length, or stars[starIndex]
        /// throws.
        /// </summary>
        public void OnClicked( int starIndex )
        {
            for (int i = 0; i <= starIndex; i++)
            {
                SetColorAlpha( stars[i], 1f );
            }
            for (int i = starIndex + 1; i < stars.Length; i++)
            {
                SetColorAlpha( stars[i], 0f );
            }

            // This null check is needed because the event has no subscribers until some listener
            // attaches.
            if( onNewratingEvent != null ) 
            {
                onNewratingEvent( starIndex );
            }
        }

        void SetColorAlpha( GameObject obj, float alpha )
        {
            // Color is a struct, so edit a copy and assign it back. Each star needs an Image
            // component.
            Color tempCol = obj.GetComponent<Image>().color;
            tempCol.a = alpha;
            obj.GetComponent<Image>().color = tempCol;
        }

        /// <summary>
        /// The event is static, so listeners hear ratings from every StarsManager.
        /// </summary>
        public static event OnNewratingEventHandler onNewratingEvent;

        public delegate void OnNewratingEventHandler( int index );
    }
}
