/*
 * Passes the loot generator and effect into the mission search container's Init before turning on
 * the main loot object; all four references are set in the Inspector.
 */
using UnityEngine;
using OffroadSurvival;

public class ActivateLoot : MonoBehaviour
{
    [SerializeField] private GameObject mainLootObject;
    [SerializeField] private LootGenerator lootGenerator;
    [SerializeField] private GameObject effect;
    [SerializeField] private MissionSearchContainer missionSearchContainer;

    public void Activate()
    {
        missionSearchContainer.Init(lootGenerator, effect);
        mainLootObject.SetActive(true);
    }
}
