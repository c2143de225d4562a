using UnityEngine;

namespace OffroadSurvival.Config
{
    /// <summary>
    /// A level's scene (in the build or in the DLC bundle dlcName) and its map card.
    /// </summary>
    [System.Serializable]
    public class LevelConfig
    {
        public LevelIds levelId;
        public string sceneName;
        public string dlcName;
        public string locationName;
        public string locationDescription;
        public Sprite sprite;
        public float powerNeeds;
    }
}
