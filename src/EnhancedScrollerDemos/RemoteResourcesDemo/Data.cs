/*
 * Holds an image URL and the size used to cut and scale its downloaded sprite.
 */
using UnityEngine;

namespace EnhancedScrollerDemos.RemoteResourcesDemo
{
    public class Data
    {
        public Vector2 imageDimensions;
        public string imageUrl;
    }
}
